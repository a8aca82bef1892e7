/*
 * Lists the four map layers, marking premium ones as locked for non-subscribers. It stores the
 * chosen layer's map type as a string preference. GetLayer reads that preference back, and
 * MapExtensions.ApplyCustomLayer uses it.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Widget;
using VellaTec.AndroidApp.Activities;
using Xamarin.Essentials;

namespace VellaTec.AndroidApp.Dialogs
{
    /// <summary>
    /// Picks the layer every map shows (ApplyCustomLayer). A premium layer stays locked without a
    /// subscription: picking it opens the subscription screen instead.
    /// </summary>
    public class LayerMapDialog : Dialog
    {
        const string PREFERENCE_MAP_LAYER = "PREFERENCE_MAP_LAYER";

        /// <summary>
        /// The order here is the row order, so a clicked row's position indexes this array
        /// directly. Map types must stay distinct, because GetLayer matches on them with Single.
        /// </summary>
        static readonly (int Name, int MapType, bool Premium)[] layers =
        {
            (Resource.String.layer_normal, GoogleMap.MapTypeNormal, false),
            (Resource.String.layer_terrain, GoogleMap.MapTypeTerrain, false),
            (Resource.String.layer_satellite, GoogleMap.MapTypeSatellite, true),
            (Resource.String.layer_hybrid, GoogleMap.MapTypeHybrid, true)
        };

        public LayerMapDialog(Context context, Action setAction, bool isPremium) : base(context)
        {
            SetContentView(Resource.Layout.dialog_list);
            FindViewById<TextView>(Resource.Id.dialogTitle).SetText(Resource.String.layer_title);

            var resources = context.Resources;
            // layer_locked is a format string that takes the layer name as {0}.
            var names = layers.Select(l => l.Premium && !isPremium
                ? string.Format(resources.GetString(Resource.String.layer_locked), resources.GetString(l.Name))
                : resources.GetString(l.Name)).ToList();
            var list = FindViewById<ListView>(Resource.Id.dialogList);
            list.Adapter = new ArrayAdapter<string>(context, Resource.Layout.support_simple_spinner_dropdown_item, names);
            list.ItemClick += (s, e) =>
            {
                var layer = layers[e.Position];
                // A locked layer is never stored, and setAction is not called; the dialog still
                // closes below.
                if (layer.Premium && !isPremium)
                {
                    context.StartActivity(new Intent(context, typeof(SubsriptionActivity)));
                }
                else
                {
                    // The map type number is stored as text, not the row index, so reordering the
                    // array keeps saved choices.
                    Preferences.Set(PREFERENCE_MAP_LAYER, layer.MapType.ToString());
                    // Lets the caller reapply the layer on its map now that the preference has
                    // changed.
                    setAction();
                }
                Dismiss();
            };
        }

        internal static (int Name, int MapType, bool Premium) GetLayer()
        {
            // With nothing stored, the normal map is the default. Text that is not a number makes
            // int.Parse throw, and a number not in layers makes Single throw.
            var mapType = int.Parse(Preferences.Get(PREFERENCE_MAP_LAYER, GoogleMap.MapTypeNormal.ToString()));
            return layers.Single(l => l.MapType == mapType);
        }
    }
}
