/*
 * Holds a mail value and a password as plain settable strings, with no checks of their own.
 */
namespace VellaTec.Client.Application.Model
{
    public class AccountCredentials
    {
        public string Mail { get; set; }

        public string Password { get; set; }
    }
}
