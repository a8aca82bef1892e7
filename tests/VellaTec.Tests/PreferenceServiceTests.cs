/*
 * Checks how `PreferenceService` picks temperature and distance units. When nothing is stored, it
 * uses the current culture's region, then writes that default back to storage. When a value is
 * stored, that value wins. Tests change `CultureInfo.CurrentCulture` and the real storage
 * preferences directly, and `Dispose` puts back the culture captured at construction.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;
using Xunit;

namespace VellaTec.Tests
{
    [Collection("VellaTec")]
    public class PreferenceServiceTests : IDisposable
    {
        /// <summary>
        /// Real storage, shared with the rest of the process, so each test first sets or removes
        /// the keys it reads.
        /// </summary>
        private readonly XamarinEssentialsStorageService storage = new XamarinEssentialsStorageService();
        /// <summary>
        /// Captured when the instance is built, which xUnit does once for each test, so `Dispose`
        /// can restore it.
        /// </summary>
        private readonly CultureInfo culture = CultureInfo.CurrentCulture;

        public void Dispose() => SetRegion(culture.Name);

        private void SetRegion(string culture)
        {
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            // Clears cached culture data so that region-dependent values come from the new
            // culture.
            CultureInfo.CurrentCulture.ClearCachedData();
        }

        [Theory]
        [InlineData("en-US", TemperatureUnit.Fahrenheit, DistanceUnit.Mile)]
        [InlineData("fr-FR", TemperatureUnit.Celsius, DistanceUnit.Kilometer)]
        public async Task NothingStoredGivesTheRegionDefaultAndStoresIt(string culture, TemperatureUnit temperature, DistanceUnit distance)
        {
            SetRegion(culture);
            storage.RemovePreference("PREFERENCE_TEMPERATURE");
            storage.RemovePreference("PREFERENCE_DISTANCE");
            // Both keys were just removed, so the service can only use the region's default.
            var service = new PreferenceService(storage);

            Assert.Equal(temperature, await service.GetTemperatureUnitAsync());
            Assert.Equal(distance, await service.GetDistanceUnitAsync());
            // The default is written back as the enum name; the distance is checked by parsing it
            // back into `DistanceUnit`.
            Assert.Equal(temperature.ToString(), await storage.GetStringPreferenceAsync("PREFERENCE_TEMPERATURE"));
            Assert.Equal(distance, Enum.Parse<DistanceUnit>(await storage.GetStringPreferenceAsync("PREFERENCE_DISTANCE")));
        }

        [Fact]
        public async Task StoredValueWinsOverTheRegion()
        {
            SetRegion("en-US");
            await storage.SetPreferenceAsync("PREFERENCE_TEMPERATURE", "celsius");
            // Stored forms that differ from the enum names ("celsius", "Km") must still read as
            // Celsius and Kilometer, even under the en-US region whose default is the other unit.
            await storage.SetPreferenceAsync("PREFERENCE_DISTANCE", "Km");
            var service = new PreferenceService(storage);

            Assert.Equal(TemperatureUnit.Celsius, await service.GetTemperatureUnitAsync());
            Assert.Equal(DistanceUnit.Kilometer, await service.GetDistanceUnitAsync());
        }
    }
}
