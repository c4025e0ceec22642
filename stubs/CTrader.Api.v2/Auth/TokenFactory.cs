// Stand-in for the cTrader Open API sign-in: exchanges a code for tokens without any web call.
using System;
using System.Threading.Tasks;

namespace CTrader.Api.v2.Auth
{
    public static class TokenFactory
    {
        /// <summary>
        /// Lifetime of an access token, in seconds (about a month).
        /// </summary>
        internal const long ExpiresInSeconds = 2628000;

        /// <summary>
        /// Issues new tokens for a non-empty code; an empty code gives a Token with ErrorCode set.
        /// </summary>
        public static Task<Token> GetToken(string authCode, App app, string authUri)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }

            if (string.IsNullOrEmpty(authCode))
            {
                return Task.FromResult(new Token { ErrorCode = "INVALID_AUTH_CODE" });
            }

            return Task.FromResult(new Token
            {
                AccessToken = NewToken(),
                RefreshToken = NewToken(),
                ExpiresIn = DateTimeOffset.UtcNow.AddSeconds(ExpiresInSeconds)
            });
        }

        internal static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
