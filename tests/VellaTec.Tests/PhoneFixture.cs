using System;
using System.Linq;
using VellaTec.Client;
using VellaTec.Client.Services;
using VellaTec.Device;
using Xamarin.Essentials;
using Xunit;

// The collections share the app's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VellaTec.Tests
{
    // The phone with the app installed, started once: the app's state is static, as on Android.
    public class PhoneFixture : IDisposable
    {
        public Phone Phone { get; } = new Phone();

        public PhoneFixture()
        {
            // A freshly installed app: no session left by the library's own tests.
            SecureStorage.Remove("SECURE_STORAGE_KEY_ACCOUNT_TOKEN");
            Phone.Start();
        }

        public void Dispose() => Phone.Dispose();
    }

    [CollectionDefinition("Device")]
    public class DeviceCollection : ICollectionFixture<PhoneFixture>
    {
    }

    // A job driven from its start on the device, as a user does.
    [Collection("Device")]
    public abstract class DeviceTestBase
    {
        private static int accounts;
        protected readonly Phone phone;

        protected DeviceTestBase(PhoneFixture fixture)
        {
            phone = fixture.Phone;
            phone.Crashes.Clear();
            // No session left by the previous job.
            VellaTecApplication.Current.Resolve<IAccountTokenService>().RemoveAccountTokenAsync().Wait();
            In("online", "location 48.8566 2.3522");
        }

        // Each line as a user's input; the screen after the last one.
        protected string In(params string[] lines)
        {
            foreach (var line in lines)
            {
                phone.Input(line);
                Assert.True(phone.Idle, "still busy after: " + line);
                Assert.Empty(phone.Crashes);
            }
            return phone.Screen;
        }

        // Signs out whoever is in, then signs in with a new Google account: the main screen.
        protected string SignInNew(string name = "Rider")
        {
            VellaTecApplication.Current.Resolve<IAccountTokenService>().RemoveAccountTokenAsync().Wait();
            var email = name.ToLowerInvariant() + ++accounts + "@example.com";
            In("account " + email + " " + name, "launch");
            Assert.Contains("== LoginActivity", phone.Screen);
            var screen = In("tap signInButton");
            Assert.Contains("== MainActivity", screen);
            return screen;
        }
    }
}
