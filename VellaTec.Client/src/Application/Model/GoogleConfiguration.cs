/*
 * Configuration holder with a single Google ApiKey string.
 */
namespace VellaTec.Client.Application.Model
{
    public class GoogleConfiguration
    {
        public string ApiKey { get; set; }
    }
}
