/*
 * Builds app links by joining a fixed base address with path parts, such as a token appended after
 * "/friendrequest/".
 */
namespace VellaTec.Client
{
    public static class UrlBuilder
    {
        public static string BuildFriendRequestUrl(string token)
        {
            return BuildGetAppUrl() + "/friendrequest/" + token;
        }

        public static string BuildGetAppUrl()
        {
            return "https://app.example";
        }
    }
}
