/*
 * Holds an exchange code and its type, plus the access and refresh tokens obtained for it and
 * their expiry in Unix seconds.
 */
using System;

namespace VellaTec.Client.Application.Model
{
    public class TokenExchange
    {
        public TokenExchange()
        {
        }

        public TokenExchange(string code, TokenExchangeType type)
        {
            this.Code = code;
            this.Type = type;
        }

        public string Code { get; set; }
        public TokenExchangeType Type { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public long Expires { get; set; }

        public bool IsExpired
        {
            // An Expires value left at 0 counts as expired, so a newly constructed exchange
            // reports expired until Expires is set.
            get => this.Expires != default ? DateTimeOffset.FromUnixTimeSeconds(this.Expires).ToUniversalTime() < DateTimeOffset.Now.ToUniversalTime() : true;
        }
    }
}
