// Stand-in for Xamarin.Auth: Account, AuthenticatorCompletedEventArgs, OAuth2Authenticator,
// OAuth2Request and Response (the app never signs in through them).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
    public class Account
    {
        public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account)
        {
            Account = account;
        }

        public bool IsAuthenticated
        {
            get { return Account != null; }
        }

        public Account Account { get; }
    }

    /// <summary>
    /// Empty here, with no sign-in page and no Completed event, unlike the Xamarin.Auth
    /// authenticator.
    /// </summary>
    public class OAuth2Authenticator
    {
    }

    public class Response
    {
        readonly string text;

        internal Response(string text)
        {
            this.text = text;
        }

        public string GetResponseText()
        {
            return text;
        }
    }

    // Sends the request with the account's access token.
    public class OAuth2Request
    {
        readonly string method;
        readonly Uri url;
        readonly Account account;

        /// <summary>
        /// parameters are dropped here, unlike Xamarin.Auth's request, which sends them with the
        /// call.
        /// </summary>
        public OAuth2Request(string method, Uri url, IDictionary<string, string> parameters, Account account)
        {
            this.method = method;
            this.url = url;
            this.account = account;
        }

        public async Task<Response> GetResponseAsync()
        {
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (account != null && account.Properties.TryGetValue("access_token", out string token))
                {
                    request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
                }
                var response = await client.SendAsync(request);
                return new Response(await response.Content.ReadAsStringAsync());
            }
        }
    }
}
