/*
 * Holds an account token value with its flags and times. IsExpired reads Expires as Unix seconds
 * and is true once that instant has passed.
 */
using System;

namespace VellaTec.Client.Application.Model
{
	public class AccountToken
	{
		public string Value { get; set; }
        public long Expires { get; set; }
        public bool IsPremium { get; set; }
        public long CreationDate { get; set; }

        public bool IsExpired
        {
            get => DateTimeOffset.FromUnixTimeSeconds(this.Expires).ToUniversalTime() < DateTimeOffset.Now.ToUniversalTime();
        }
	}
}
