/*
 * Builds a place-weather screen in two layers: OnCreateView inflates the shared
 * fragment_weather_place shell, nests the subclass layout into its placeContent container and
 * wires up the search box and the position button. Both controls change the place through an
 * application command and then call InitializePlace. InitializePlace fetches the place and then
 * its weather, stores them in the place and weatherPlace fields and hands over to the subclass
 * through PlaceLoaded. InitializePlace is protected, so the subclass starts the first load itself.
 */
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using VellaTec.AndroidApp.Adapters;
using VellaTec.Client;
using VellaTec.Client.Application.Model;

namespace VellaTec.AndroidApp.Fragments
{
    /// <summary>
    /// Weather of one place: the stored place preference, or the device's position. Above the
    /// subclass's layout, a search picks another place and a button goes back to the position.
    /// </summary>
    public abstract class WeatherPlaceFragmentBase : FragmentBase
    {
        /// <summary>
        /// Set in OnCreateView, so it is only valid after the view has been created.
        /// </summary>
        protected bool isPremium;
        /// <summary>
        /// place and weatherPlace stay null until InitializePlace first gets a place; weatherPlace
        /// may then hold a failed reply.
        /// </summary>
        protected PlaceSummary place;
        protected WeatherPlace weatherPlace;
        // Chart series labels.
        protected string precipitationProbAbbreviation;
        protected string temperatureAbbreviation;
        protected string cloudAbbreviation;
        protected string precipitationIntensityAbbreviation;
        AutoCompleteTextView placeAutoComplete;
        PlaceAdapter placeAdapter;

        /// <summary>
        /// Layout resource inflated into the placeContent container of the shared shell.
        /// </summary>
        protected abstract int ViewResourceId { get; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_weather_place, container, false);
            // attachToRoot is true, so the subclass layout becomes a child of placeContent instead
            // of being returned.
            inflater.Inflate(ViewResourceId, view.FindViewById<ViewGroup>(Resource.Id.placeContent), true);

            // Blocks on the task so the premium flag is known before the view is returned.
            isPremium = VellaTecApplication.Current.IsPremiumAsync().Result;

            precipitationProbAbbreviation = Resources.GetString(Resource.String.abbreviation_precipitation_probability);
            temperatureAbbreviation = Resources.GetString(Resource.String.abbreviation_temperature);
            cloudAbbreviation = Resources.GetString(Resource.String.abbreviation_clouds);
            precipitationIntensityAbbreviation = Resources.GetString(Resource.String.abbreviation_precipitation_intensity);

            placeAdapter = new PlaceAdapter(Activity);
            placeAutoComplete = view.FindViewById<AutoCompleteTextView>(Resource.Id.place_autocomplete);
            // Suggestions appear from the first typed character.
            placeAutoComplete.Threshold = 1;
            placeAutoComplete.Adapter = placeAdapter;
            placeAutoComplete.ItemClick += PlaceAutoComplete_ItemClick;
            view.FindViewById<ImageView>(Resource.Id.btnMyPosition).Click += MyPosition_Click;

            return view;
        }

        /// <summary>
        /// Keeps the picked place as the preference, then loads it.
        /// </summary>
        async void PlaceAutoComplete_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            placeAutoComplete.Text = string.Empty;
            // WindowToken is null when the box is not attached to a window, and then there is no
            // keyboard to hide.
            if (placeAutoComplete.WindowToken != null)
            {
                var imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(placeAutoComplete.WindowToken, HideSoftInputFlags.NotAlways);
            }
            placeAutoComplete.ClearFocus();

            var address = placeAdapter.GetItem(e.Position);
            var response = await VellaTecApplication.Current.ExecuteCommandAsync(new SetPlacePreferenceCommand(address.Longitude, address.Latitude));
            if (!response.Success)
            {
                // On failure the reload is skipped, so the screen keeps the previous place.
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
                return;
            }
            InitializePlace();
        }

        /// <summary>
        /// Without a preference the place follows the device's position again.
        /// </summary>
        async void MyPosition_Click(object sender, System.EventArgs e)
        {
            var response = await VellaTecApplication.Current.ExecuteCommandAsync(new ResetPlacePreferenceCommand());
            if (!response.Success)
            {
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
                return;
            }
            InitializePlace();
        }

        /// <summary>
        /// Loads the place, then its weather, then lets the subclass draw. A place that fails to
        /// load leaves the screen as it was.
        /// </summary>
        protected async void InitializePlace()
        {
            // The ?. skips the busy indicator when MeltevelActivityBase is null; every exit path
            // below hides it again.
            MeltevelActivityBase?.ShowBusyIndicator();
            var response = await VellaTecApplication.Current.ExecuteCommandAsync(new GetPlaceCommand());
            if (!response.Success)
            {
                MeltevelActivityBase?.HideBusyIndicator();
                VellaTecApplication.Current.NotifyError(response.ErrorCode);
                return;
            }

            // place is replaced before the weather request, so it changes even when the weather
            // request fails.
            place = response.Place;
            weatherPlace = await VellaTecApplication.Current.ExecuteCommandAsync(new RequestWeatherCommand(place));
            MeltevelActivityBase?.HideBusyIndicator();
            if (!weatherPlace.Success)
            {
                VellaTecApplication.Current.NotifyError(weatherPlace.ErrorCode);
            }

            // Runs after a failed weather reply too, as long as the place itself loaded.
            await PlaceLoaded();
        }

        protected abstract Task PlaceLoaded();
    }
}
