// Stand-in for the cTrader Open API sign-in: the registered application.
using System;

namespace CTrader.Api.v2.Auth
{
    public class App
    {
        public App(string clientId, string secret, string redirectUri)
        {
            ClientId = clientId;
            Secret = secret;
            RedirectUri = redirectUri;
        }

        public string ClientId { get; }

        public string Secret { get; }

        public string RedirectUri { get; }

        /// <summary>
        /// The browser sign-in address, e.g. https://openapi.ctrader.com/apps/auth?client_id=..&amp;redirect_uri=..&amp;scope=accounts;
        /// the browser comes back to the redirect URI with ?code=.
        /// </summary>
        public Uri GetAuthUri(Scope scope, string authUrl)
        {
            string query = "client_id=" + Uri.EscapeDataString(ClientId ?? string.Empty)
                + "&redirect_uri=" + Uri.EscapeDataString(RedirectUri ?? string.Empty)
                + "&scope=" + scope.ToString().ToLowerInvariant();

            return new Uri(authUrl + "auth?" + query);
        }
    }
}
