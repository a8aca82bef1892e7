#!/usr/bin/env python3
"""Regenerates VellaTec.AndroidApp/Resources/Resource.designer.cs from the Resources folder, as aapt
would: one const int per resource, sorted, id = 0x7f <type byte> <index>.

Usage: python3 gen_resource.py [path/to/VellaTec.AndroidApp]   (default: the folder of this script)
Scans: drawable*/ mipmap*/ (file names), layout/ menu/ xml/ (file names), @+id/ in every .xml file,
values*/*.xml (string, string-array, color, style, attr, dimen, bool, integer, plurals, <item type=...>).
Afterwards lists every Resource.<Type>.<name> used in src/ that the class lacks (exit code 1 if any).
"""
import os
import re
import sys
import xml.etree.ElementTree as ET

# Fixed order, so a type keeps its byte when other types appear or vanish.
TYPES = [('attr', 'Attribute'), ('drawable', 'Drawable'), ('mipmap', 'Mipmap'), ('layout', 'Layout'),
         ('array', 'Array'), ('color', 'Color'), ('string', 'String'), ('style', 'Style'), ('xml', 'Xml'),
         ('menu', 'Menu'), ('id', 'Id'), ('dimen', 'Dimension'), ('bool', 'Boolean'), ('integer', 'Integer'),
         ('plurals', 'Plurals')]
VALUE_TAGS = {'string': 'string', 'string-array': 'array', 'integer-array': 'array', 'array': 'array',
              'color': 'color', 'style': 'style', 'attr': 'attr', 'dimen': 'dimen', 'bool': 'bool',
              'integer': 'integer', 'plurals': 'plurals'}
ID_RE = re.compile(r'@\+id/([A-Za-z_][A-Za-z0-9_]*)')
USE_RE = re.compile(r'(?:(?<![\w.])|(?<=AndroidApp\.))Resource\.(\w+)\.(\w+)')


def ident(name):
    return re.sub(r'[.\-]', '_', name)


def main():
    here = os.path.dirname(os.path.abspath(__file__))
    app = os.path.abspath(sys.argv[1] if len(sys.argv) > 1 else here)
    res = os.path.join(app, 'Resources')
    found = {t: {} for t, _ in TYPES}  # type -> name -> source file

    def add(t, name, src, unique=True):
        name = ident(name)
        if unique and name in found[t] and found[t][name] != src:
            sys.exit(f'duplicate {t} "{name}" in {found[t][name]} and {src}')
        found[t].setdefault(name, src)

    for folder in sorted(os.listdir(res)):
        path = os.path.join(res, folder)
        if not os.path.isdir(path):
            continue
        kind = folder.split('-')[0]
        for f in sorted(os.listdir(path)):
            full = os.path.join(path, f)
            rel = f'{folder}/{f}'
            if kind in ('drawable', 'mipmap', 'layout', 'menu', 'xml'):
                add(kind, f.split('.')[0], rel, unique=(folder == kind))
            if not f.endswith('.xml'):
                continue
            text = open(full, encoding='utf-8').read()
            for m in ID_RE.finditer(text):
                add('id', m.group(1), rel, unique=False)
            if kind != 'values':
                continue
            for el in ET.fromstring(text):
                tag = el.tag
                t = el.get('type') if tag == 'item' else VALUE_TAGS.get(tag)
                if tag == 'declare-styleable':
                    for a in el.findall('attr'):
                        if ':' not in a.get('name'):
                            add('attr', a.get('name'), rel, unique=False)
                elif t in found and el.get('name'):
                    add(t, el.get('name'), rel, unique=(t != 'id'))

    out = ['// Stands in for the Resource class Xamarin.Android generates; written by gen_resource.py, do not edit.',
           'namespace VellaTec.AndroidApp', '{', '\tpublic partial class Resource', '\t{']
    for i, (t, cls) in enumerate(TYPES):
        names = sorted(found[t])
        if not names:
            continue
        out += [f'\t\tpublic partial class {cls}', '\t\t{']
        out += [f'\t\t\tpublic const int {n} = 0x7f{i + 1:02x}{k:04x};' for k, n in enumerate(names)]
        out.append('\t\t}')
    out += ['\t}', '}', '']
    with open(os.path.join(res, 'Resource.designer.cs'), 'w', encoding='utf-8', newline='\n') as f:
        f.write('\n'.join(out))

    classes = {cls: set(found[t]) for t, cls in TYPES}
    missing = set()
    for dirpath, _, files in os.walk(os.path.join(app, 'src')):
        for f in files:
            if f.endswith('.cs'):
                for m in USE_RE.finditer(open(os.path.join(dirpath, f), encoding='utf-8-sig').read()):
                    if m.group(2) not in classes.get(m.group(1), ()):
                        missing.add(f'Resource.{m.group(1)}.{m.group(2)}')
    for m in sorted(missing):
        print('missing:', m)
    print(f'{sum(len(v) for v in found.values())} resources written; {len(missing)} used in src but missing')
    sys.exit(1 if missing else 0)


if __name__ == '__main__':
    main()
