/*
 * MediatR request to update an account, answered with UpdateAccountResponse.
 */
using MediatR;

namespace VellaTec.Client.Application.Model
{
    public class UpdateAccountCommand : IRequest<UpdateAccountResponse>
    { 
        /// <summary>
        /// Parameters come in the order username, twitter, facebook, instagram. Username is fixed
        /// here, while the three social strings stay settable afterwards.
        /// </summary>
        public UpdateAccountCommand(string username, string twitter, string facebook, string instagram)
        {
            Username = username;
            Facebook = facebook;
            Twitter = twitter;
            Instagram = instagram;
        }

        public string Username { get; }
        public string Twitter { get; set; }
        public string Facebook { get; set; }
        public string Instagram { get; set; }
    }
}
