/*
 * Runs when the Android process starts: it stores the application context in a static property,
 * then reads configuration values from the manifest meta-data. Those values are passed to the
 * client initializer, to App Center analytics and crash reporting, and to Syncfusion license
 * registration.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using VellaTec.Client;
using VellaTec.Client.Application.Model;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Syncfusion.Licensing;

namespace VellaTec.AndroidApp
{
    [Application(Debuggable = false)]
    public class MeltevelApp : Application
    {
        public static Context CurrentContext { get; private set; }

        /// <summary>
        /// The Android runtime binding uses this constructor to create the managed peer from a Java
        /// reference; it adds nothing beyond the base.
        /// </summary>
        public MeltevelApp(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();

            // Assigned before Startup, so CurrentContext is already set for anything that
            // initialization reaches.
            CurrentContext = ApplicationContext;

            Startup();
        }

        private void Startup()
        {
            // Meta-data comes from the application's manifest; a missing key makes GetString
            // return null, which is passed on unchanged.
            var bundle = PackageManager.GetApplicationInfo(
                PackageName, PackageInfoFlags.MetaData).MetaData;

            var mapsKey = bundle.GetString("com.google.android.geo.API_KEY");

            var apiUrl = bundle.GetString("com.rentetro.vellatec.apiurl");
            var apiGoogleOauthClientId = bundle.GetString("com.rentetro.vellatec.api.oauth.clientid");
            var appCenterSecret = bundle.GetString("com.rentetro.vellatec.appcentersecret");
            var chartKey = bundle.GetString("com.rentetro.vellatec.chartkey");
            var stvSecret = bundle.GetString("com.rentetro.vellatec.stvsecret");

            VellaTecApplication.Initialize(
                typeof(MeltevelApp).Assembly,
                new VellaTecConfiguration
                {
                    ApiUrl = apiUrl,
                    ApiGoogleOAuthClientId = apiGoogleOauthClientId,
                    StvSecret = stvSecret,
                },
                mapsKey);

            AppCenter.Start(appCenterSecret, typeof(Analytics), typeof(Crashes));

            // Runs after AppCenter.Start, which registers the Analytics module.
            Analytics.SetEnabledAsync(true);

            SyncfusionLicenseProvider.RegisterLicense(chartKey);
        }
    }
}
