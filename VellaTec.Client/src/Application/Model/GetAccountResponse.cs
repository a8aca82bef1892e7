/*
 * Account result: the username and the Twitter, Facebook and Instagram strings, with ResponseBase
 * status.
 */
namespace VellaTec.Client.Application.Model
{
    public class GetAccountResponse : ResponseBase
    {
        public string Username { get; set; }
        public string Twitter { get; set; }
        public string Facebook { get; set; }
        public string Instagram { get; set; }
    }
}
