/*
 * Configuration strings: the API URL, the Google OAuth client id and StvSecret.
 */
namespace VellaTec.Client.Application.Model
{
    public class VellaTecConfiguration
    {
        public string ApiUrl { get; set; }
        public string ApiGoogleOAuthClientId { get; set; }
        public string StvSecret { get; set; }
    }
}
