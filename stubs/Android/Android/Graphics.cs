// Stand-in for Android.Graphics: plain sized bitmaps, colors, and a canvas that records what is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb) { ToArgb = argb; }
        public Color(byte r, byte g, byte b, byte a = 255) { ToArgb = a << 24 | r << 16 | g << 8 | b; }

        public int ToArgb { get; }
        public byte A => (byte)(ToArgb >> 24);
        public byte R => (byte)(ToArgb >> 16);
        public byte G => (byte)(ToArgb >> 8);
        public byte B => (byte)ToArgb;

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static Color BlueViolet => new Color(unchecked((int)0xFF8A2BE2));
        public static Color DarkBlue => new Color(unchecked((int)0xFF00008B));
        public static Color DarkRed => new Color(unchecked((int)0xFF8B0000));
        public static Color DarkSeaGreen => new Color(unchecked((int)0xFF8FBC8B));
        public static Color Gray => new Color(unchecked((int)0xFF808080));
        public static Color GreenYellow => new Color(unchecked((int)0xFFADFF2F));
        public static Color LightBlue => new Color(unchecked((int)0xFFADD8E6));
        public static Color LightSalmon => new Color(unchecked((int)0xFFFFA07A));
        public static Color Magenta => new Color(unchecked((int)0xFFFF00FF));
        public static Color OrangeRed => new Color(unchecked((int)0xFFFF4500));
        public static Color Pink => new Color(unchecked((int)0xFFFFC0CB));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Transparent => new Color(0);
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Yellow => new Color(unchecked((int)0xFFFFFF00));

        // #RRGGBB or #AARRGGBB.
        public static Color ParseColor(string colorString)
        {
            var hex = colorString.TrimStart('#');
            var value = uint.Parse(hex, NumberStyles.HexNumber);
            return new Color(unchecked((int)(hex.Length == 6 ? value | 0xFF000000 : value)));
        }

        public static implicit operator int(Color c) => c.ToArgb;

        public override string ToString() => "#" + ToArgb.ToString("X8");
    }

    public class Bitmap : Java.Lang.Object
    {
        Bitmap(int width, int height, Config config) { Width = width; Height = height; BitmapConfig = config; }

        public int Width { get; }
        public int Height { get; }
        public Config BitmapConfig { get; }
        // Names of the drawables and texts drawn into it, in order.
        public List<string> Drawn { get; } = new List<string>();

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, config);

        /// <summary>
        /// The offset, matrix and filter are ignored, so a rotated copy keeps the given width and
        /// height, whereas Android applies the matrix and sizes the result to the transformed area.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var bitmap = new Bitmap(width, height, source.BitmapConfig);
            bitmap.Drawn.AddRange(source.Drawn);
            return bitmap;
        }

        /// <summary>
        /// The config and mutability arguments are ignored; the copy keeps the source config.
        /// </summary>
        public Bitmap Copy(Config config, bool isMutable) => CreateBitmap(this, 0, 0, Width, Height, null, false);

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var bitmap = new Bitmap(dstWidth, dstHeight, src.BitmapConfig);
            bitmap.Drawn.AddRange(src.Drawn);
            return bitmap;
        }

        // Writes a blank (transparent) PNG of the bitmap's size: nothing is rendered.
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, Width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), Height);
            header[8] = 8;
            header[9] = 6;
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true)) z.Write(new byte[Height * (1 + Width * 4)]);
            stream.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            Chunk(stream, "IHDR", header);
            Chunk(stream, "IDAT", pixels.ToArray());
            Chunk(stream, "IEND", new byte[0]);
            return true;
        }

        static void Chunk(Stream stream, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            data.CopyTo(body, 4);
            var crc = 0xFFFFFFFFu;
            foreach (var b in body)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ crc >> 1 : crc >> 1;
            }
            var word = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(word, data.Length);
            stream.Write(word);
            stream.Write(body);
            BinaryPrimitives.WriteUInt32BigEndian(word, ~crc);
            stream.Write(word);
        }

        // Reads the size from a PNG header; anything else gives null, as an undecodable image does.
        internal static Bitmap FromPng(byte[] data, int offset, int length)
        {
            if (length < 24 || data[offset + 1] != 'P' || data[offset + 2] != 'N' || data[offset + 3] != 'G') return null;
            return new Bitmap(BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(offset + 16)), BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(offset + 20)), Config.Argb8888);
        }

        public sealed class Config : Java.Lang.Object
        {
            public static Config Argb8888 { get; } = new Config();
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            public static CompressFormat Png { get; } = new CompressFormat();
            }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => Bitmap.FromPng(data, offset, length);

        // A drawable's file must exist; the bitmap is sized 96x96.
        public static Bitmap DecodeResource(Content.Res.Resources res, int id)
        {
            // Android sizes the bitmap from the image file and screen density; here only the
            // file's existence is checked.
            Content.Res.Resources.FileOf(id);
            var bitmap = Bitmap.CreateBitmap(96, 96, Bitmap.Config.Argb8888);
            bitmap.Drawn.Add(res.GetResourceEntryName(id));
            return bitmap;
        }
    }

    public class Canvas : Java.Lang.Object
    {
        readonly Bitmap bitmap;
        public Canvas(Bitmap bitmap) { this.bitmap = bitmap; }

        public void DrawText(string text, float x, float y, Paint paint) => bitmap.Drawn.Add(text);
        /// <summary>
        /// Nothing is recorded for a rectangle, so it leaves no trace in the bitmap's drawn list.
        /// </summary>
        public void DrawRect(float left, float top, float right, float bottom, Paint paint) { }
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) => this.bitmap.Drawn.AddRange(bitmap.Drawn);
        internal void Draw(string name) => bitmap?.Drawn.Add(name);
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
        public float TextSize { get; set; } = 12;
        public Align TextAlign { get; set; }
        public Typeface Typeface { get; private set; }

        /// <summary>
        /// The style is discarded and not kept on the paint.
        /// </summary>
        public void SetStyle(Style style) { }
        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;
        /// <summary>
        /// An estimate from character count and text size only, whereas Android measures the actual
        /// glyphs of the typeface.
        /// </summary>
        public float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.55f;

        /// <summary>
        /// Fixed ratios of the text size, whatever the typeface; Android takes these metrics from
        /// the font.
        /// </summary>
        public float GetFontMetrics(FontMetrics metrics)
        {
            if (metrics != null) { metrics.Top = -TextSize * 1.06f; metrics.Bottom = TextSize * 0.27f; }
            return TextSize * 1.17f;
        }

        public sealed class Align : Java.Lang.Object
        {
            public static Align Center { get; } = new Align();
        }

        public sealed class Style : Java.Lang.Object
        {
            public static Style Fill { get; } = new Style();
            public static Style FillAndStroke { get; } = new Style();
        }

        public class FontMetrics : Java.Lang.Object
        {
            public float Top { get; set; }
            public float Bottom { get; set; }
        }
    }

    public class Typeface : Java.Lang.Object
    {
        public static Typeface Default { get; } = new Typeface();
        public static Typeface DefaultBold { get; } = new Typeface();
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Matrix : Java.Lang.Object
    {
        /// <summary>
        /// Reports success without storing any rotation, whereas Android updates the matrix.
        /// </summary>
        public bool PostRotate(float degrees, float px, float py) => true;
    }

    public class RectF : Java.Lang.Object
    {
        public RectF() { }
        public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        /// <summary>
        /// The bounds are not stored, so drawing ignores them.
        /// </summary>
        public void SetBounds(int left, int top, int right, int bottom) { }
        public abstract void Draw(Canvas canvas);
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }

        public Bitmap Bitmap { get; }
        public override void Draw(Canvas canvas) => canvas.DrawBitmap(Bitmap, 0, 0, null);
    }

    // A drawable read from Resources/drawable or mipmap.
    internal class ResourceDrawable : Drawable
    {
        readonly string name;
        public ResourceDrawable(int id)
        {
            Content.Res.Resources.FileOf(id);
            name = Content.Res.Resources.Lookup(id).name;
        }

        public override void Draw(Canvas canvas) => canvas.Draw(name);
    }
}
