/*
 * Reads the temperature and distance unit preferences from storage. When a value is missing or
 * cannot be parsed, it chooses a default from the device's current region and stores it, so later
 * reads find a value. InitializePreferenceAsync calls both getters to seed them and sets the theme
 * to "Green" when none is stored.
 */
using VellaTec.Client.Application.Model;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace VellaTec.Client.Services
{
    public class PreferenceService : IPreferenceService
    {
        private readonly IStorageService storageService;
        public PreferenceService(IStorageService storageService)
        {
            this.storageService = storageService;
        }

        public async Task InitializePreferenceAsync()
        {
            // The results are discarded; these calls exist so that each getter stores its default
            // when no value is set yet.
            await this.GetTemperatureUnitAsync();
            await this.GetDistanceUnitAsync();
            var theme = await storageService.GetStringPreferenceAsync("PREFERENCE_THEME");
            if (string.IsNullOrEmpty(theme))
            {
                await storageService.SetPreferenceAsync("PREFERENCE_THEME", "Green");
            }
        }

        public async Task<TemperatureUnit> GetTemperatureUnitAsync()
        {
            var pref = await storageService.GetStringPreferenceAsync("PREFERENCE_TEMPERATURE");
            // A stored value is parsed ignoring case, so "fahrenheit" works. An empty or
            // unparsable value falls through to the region default, which then overwrites it.
            if (string.IsNullOrEmpty(pref) == false)
            {
                if (Enum.TryParse(pref, true, out TemperatureUnit value))
                {
                    return value;
                }
            }
            // Only these three region codes get Fahrenheit; every other region gets Celsius.
            var regionCode = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName.ToUpper();
            switch(regionCode)
            {
                case "US":
                case "LR":
                case "MM":
                    await storageService.SetPreferenceAsync("PREFERENCE_TEMPERATURE", TemperatureUnit.Fahrenheit.ToString());
                    return TemperatureUnit.Fahrenheit;
            }
            await storageService.SetPreferenceAsync("PREFERENCE_TEMPERATURE", TemperatureUnit.Celsius.ToString());
            return TemperatureUnit.Celsius;
        }

        public async Task<DistanceUnit> GetDistanceUnitAsync()
        {
            var pref = await storageService.GetStringPreferenceAsync("PREFERENCE_DISTANCE");
            if(string.IsNullOrEmpty(pref) == false)
            {
                if (Enum.TryParse(pref, true, out DistanceUnit value))
                {
                    return value;
                }
            }

            // The same check as for temperature, with GB added: these four regions get miles and
            // every other region gets kilometres. A device set to GB stores "Mile".
            var regionCode = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName.ToUpper();
            switch (regionCode)
            {
                case "US":
                case "LR":
                case "MM":
                case "GB":
                    await storageService.SetPreferenceAsync("PREFERENCE_DISTANCE", DistanceUnit.Mile.ToString());
                    return DistanceUnit.Mile;
            }
            await storageService.SetPreferenceAsync("PREFERENCE_DISTANCE", DistanceUnit.Kilometer.ToString());
            return DistanceUnit.Kilometer;
        }
    }
}
