// Stand-in for the cTrader Open API sign-in: the tokens a sign-in gives.
using System;

namespace CTrader.Api.v2.Auth
{
    public class Token
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        /// <summary>
        /// The moment the access token expires.
        /// </summary>
        public DateTimeOffset ExpiresIn { get; set; }

        /// <summary>
        /// Null on success.
        /// </summary>
        public string ErrorCode { get; set; }
    }
}
