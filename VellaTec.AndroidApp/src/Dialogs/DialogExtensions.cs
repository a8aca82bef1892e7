/*
 * Fills a spinner in a dialog's layout with string items and preselects one; the other dialogs use
 * it.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;

namespace VellaTec.AndroidApp.Dialogs
{
    static class DialogExtensions
    {
        internal static Spinner FillSpinner(this Dialog dialog, Context context, int spinnerId, IList<string> items, int selection)
        {
            var spinner = dialog.FindViewById<Spinner>(spinnerId);
            spinner.Adapter = new ArrayAdapter<string>(context, Resource.Layout.spinner_item, items);
            // selection is a position in items, not one of the item values.
            spinner.SetSelection(selection);
            return spinner;
        }
    }
}
