/*
 * Implements the Android side of the client's device service: a shared HTTP client, toast messages
 * and a restart that returns to the splash screen. The HTTP client and its handler are built once,
 * in the static constructor, and every instance hands out that same client. Text notifications are
 * shown as they are, while error codes are first turned into localized string resources. The
 * nested handler class supplies the TLS socket factory and host name check that the shared client
 * uses for HTTPS connections.
 */
using System;
using System.Net;
using System.Net.Http;

using Android.App;
using Android.Content;
using Android.Net;
using Android.Runtime;
using Android.Widget;

using Javax.Net.Ssl;

using VellaTec.AndroidApp.Activities;
using VellaTec.AndroidApp.Extensions;
using VellaTec.Client.Application.Model;
using VellaTec.Client.Services;
using Xamarin.Android.Net;

namespace VellaTec.AndroidApp.Services
{
	/// <summary>
	/// Android device service.
	/// </summary>
	public class AndroidDeviceService : IDeviceService
	{
        /// <summary>
        /// Gets the HTTP client.
        /// </summary>
        /// <value>The HTTP client.</value>
        public HttpClient HttpClient => httpClient;

        /// <summary>
        /// Static, so one client is shared by every instance and every caller of HttpClient;
        /// reusing one HttpClient avoids opening a new connection pool for each request.
        /// </summary>
        private static readonly HttpClient httpClient;

        /// <summary>
        /// The runtime runs a static constructor once, before the first use of the type, so the
        /// client exists before HttpClient can be read.
        /// </summary>
        static AndroidDeviceService()
        {
            // With GZip in AutomaticDecompression, responses sent gzip-encoded are inflated by the
            // handler, so callers read the plain body.
            var handler = new MeltevelClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip
            };
            // The client takes ownership of the handler; nothing else keeps a reference to it.
            httpClient = new HttpClient(handler);
        }


        /// <summary>
        /// Notify the specified text.
        /// </summary>
        /// <param name="text">Text.</param>
        public void Notify(string text)
        {
            // The caller's text is shown as given, through the application context, so this works
            // without a current activity; the null-conditional guards the nullable result of the
            // binding's MakeText.
            Toast.MakeText(global::Android.App.Application.Context, text, ToastLength.Long)?.Show();
        }

        /// <summary>
        /// Notifies the error.
        /// </summary>
        /// <param name="errorCode">Error code.</param>
        public void NotifyError(ErrorCode errorCode)
        {
            // Starts from the generic error message, so any code without its own case, or one
            // added to ErrorCode later, still shows a message.
            int messageRessourceId = Resource.String.webservice_errorCode_exceptionOcurred;
            // Each case only swaps the resource id; for example ErrorCode.PlateRentalExpired
            // selects webservice_errorCode_plateRentalExpired, and the toast below resolves it.
            switch (errorCode)
            {
                case ErrorCode.UserNotFound:
                    messageRessourceId = Resource.String.webservice_errorCode_thisEmailOrPasswordIsIncorrect;
                break;
                case ErrorCode.UserPasswordNotMatch:
                    messageRessourceId = Resource.String.webservice_errorCode_authentificationFaild;
                break;
                case ErrorCode.AccountNotConfirmed:
                    messageRessourceId = Resource.String.webservice_errorCode_thisAccountIsNotConfirmed;
                break;
                case ErrorCode.WayNotFound:                    
                    messageRessourceId = Resource.String.webservice_errorCode_thisWayNotFound;
                break;
                case ErrorCode.WayNotInTimeFrameRange:
                    messageRessourceId = Resource.String.webservice_errorCode_forecastForricidingWayIsntPossible;
                break;
                case ErrorCode.NotAuthorizedForWayToDelete:
                    messageRessourceId = Resource.String.webservice_errorCode_youAreNotAutorizedToDeleteThisWay;
                break;
                case ErrorCode.NotAuthorizedForOccurrenceToDelete:
                    messageRessourceId = Resource.String.webservice_errorCode_youAreNotAutorizedToDeleteThisOccurrence;
                break;
                case ErrorCode.NotAuthorizedForOccurrenceToUpdate: 
                    messageRessourceId = Resource.String.webservice_errorCode_youAreNotAutorizedToUpdateThisOccurrence;
                break;
                case ErrorCode.ConfirmationKeyNotFound:                    
                    messageRessourceId = Resource.String.webservice_errorCode_thisConfirmationKeyIsNotExistOrExpired;
                break;
                case ErrorCode.ForgotPasswordKeyNotFound:
                    messageRessourceId = Resource.String.webservice_errorCode_thisForgotPasswordKeyIsNotExist;
                break;
                case ErrorCode.AccountNotFound:                    
                    messageRessourceId = Resource.String.webservice_errorCode_accountNotFound;
                break;
                case ErrorCode.WayNotFoundForAccount:                    
                    messageRessourceId = Resource.String.webservice_errorCode_accountNotFoundForAccount;
                break;
                case ErrorCode.StartDateMustBeInFuture:                    
                    messageRessourceId = Resource.String.webservice_errorCode_startDateMustBeInFuture;
                break;
                case ErrorCode.AccountNotDeVisible:                    
                    messageRessourceId = Resource.String.webservice_errorCode_thisAccountIsMakeAsDevisible;
                break;
                case ErrorCode.RefreshTokenNotFound:                    
                    messageRessourceId = Resource.String.webservice_errorCode_refreshTokenExpired;
                break;
                case ErrorCode.UserAlreadyExistSocialProvider:                    
                    messageRessourceId = Resource.String.webservice_errorCode_anAccountAlreadyExistForThisEmail;
                break;
                case ErrorCode.NotAuthorizedForOccurrenceIdsToDelete:                    
                    messageRessourceId = Resource.String.webservice_errorCode_youAreNotAutorizedToDeleteOneOrMoreThisOccurrence;
                break;
                case ErrorCode.AccountTypeToUpgradeIncompatible:                    
                    messageRessourceId = Resource.String.webservice_errorCode_accountTypeToUpgradeIncompatible;
                break;
                case ErrorCode.PlateRentalAlreadyUsed:                    
                    messageRessourceId = Resource.String.webservice_errorCode_plateRentalAlreadyUsed;
                break;
                case ErrorCode.PlateRentalExpired:                    
                    messageRessourceId = Resource.String.webservice_errorCode_plateRentalExpired;
                break;
                case ErrorCode.PlateRentalWrongPlate:                    
                    messageRessourceId = Resource.String.webservice_errorCode_plateRentalWrongPlate;
                break;
                case ErrorCode.UserAlreadyExist:                    
                    messageRessourceId = Resource.String.webservice_errorCode_UserAlreadyExist;                    
                break;

                case ErrorCode.AccountTypeNotAllowedToMakeWayPublic:
                    messageRessourceId = Resource.String.webservice_errorCode_AccountTypeNotAllowed_MakeWayPublic;
                    break;

                case ErrorCode.AccountTypeNotAllowedToCreateWay:
                    messageRessourceId = Resource.String.webservice_errorCode_AccountTypeNotAllowed_CreatedWays;
                    break;

                case ErrorCode.AccountTypeNotAllowed_AddSocialPartenership:
                    messageRessourceId = Resource.String.webservice_errorCode_AccountTypeNotAllowed_AddSocialPartenership;
                    break;

                case ErrorCode.MonthlyQuotaForUpdateExceeded:
                    messageRessourceId = Resource.String.webservice_errorCode_MonthlyQuotaForUpdateExceeded;
                    break;

                case ErrorCode.AccountTypeNotAllowedToCreateRecurrentWay:
                    messageRessourceId = Resource.String.webservice_errorCode_AccountTypeNotAllowed_CreatedRecurrentWays;
                    break;

                case ErrorCode.SubscriptionNotFound:
                    messageRessourceId = Resource.String.webservice_errorCode_SubscriptionNotFound;
                    break;

                case ErrorCode.PushSubscriptionNotFound:
                    messageRessourceId = Resource.String.webservice_errorCode_PushSubscriptionNotFound;
                    break;

                // ExceptionOcurred shares the default path and keeps the generic message set
                // before the switch.
                case ErrorCode.ExceptionOcurred:
                default:
                break;                
            }

            // Unlike Notify, this passes a resource id, so the text is looked up through the
            // context returned by SetLanguageContext, which decides the language of the message.
            Toast.MakeText(global::Android.App.Application.Context.SetLanguageContext(), messageRessourceId, ToastLength.Long)?.Show();
        }

        /// <summary>
        /// Redirects to splash screen.
        /// </summary>
        public void RedirectToSplashScreen()
		{
			// An intent built on the application context, because this service may be called
			// outside any activity.
			var intent = new Intent(global::Android.App.Application.Context, typeof(SplashScreenActivity));
            // Android requires NewTask when an activity is started from a non-activity context;
            // ClearTask with it removes the existing activities, so Back cannot return to screens
            // from before the restart.
            intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(intent);
		}		
	}

    /// <summary>
    /// Client handler used by the shared HttpClient; it overrides only how the TLS socket and the
    /// host name check are chosen for each HTTPS connection.
    /// </summary>
    internal class MeltevelClientHandler : AndroidClientHandler
    {
        protected override SSLSocketFactory ConfigureCustomSSLSocketFactory(HttpsURLConnection connection)
        {
            // SSLCertificateSocketFactory.GetDefault takes a handshake timeout in milliseconds and
            // a session cache; here that is a 1000 ms handshake limit and no session cache, so
            // sessions are not stored across connections.
            return SSLCertificateSocketFactory.GetDefault(1000, null);
        }

        /// <summary>
        /// Returns the platform's default host name verifier for every connection, so the
        /// certificate's host must match the requested host as usual.
        /// </summary>
        protected override IHostnameVerifier GetSSLHostnameVerifier(HttpsURLConnection connection)
             => HttpsURLConnection.DefaultHostnameVerifier;

    }
}
