// Stand-in for the Auth0 sign-in service: answers POST <prefix>oauth/token (client credentials
// grant, form encoded) for the one client it is started with. The access token is a JWT signed
// (HS256) with the client secret; a wrong client id or secret is refused with 401 access_denied,
// another grant type with 400 unsupported_grant_type, as Auth0 does.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace Auth0StandIn
{
    public class TokenEndpoint : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _clientId;
        private readonly string _clientSecret;

        /// <summary>prefix: e.g. http://127.0.0.1:5080/ (the IAuth0Options domain is 127.0.0.1:5080).</summary>
        public TokenEndpoint(string prefix, string clientId, string clientSecret)
        {
            _clientId = clientId;
            _clientSecret = clientSecret;
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                // listener stopped
                return;
            }

            string form;
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                form = reader.ReadToEnd();
            }

            var parameters = HttpUtility.ParseQueryString(form);
            int status;
            object answer;
            if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != "/oauth/token")
            {
                status = 404;
                answer = new { error = "not_found" };
            }
            else if (parameters["grant_type"] != "client_credentials")
            {
                status = 400;
                answer = new { error = "unsupported_grant_type", error_description = "Grant type not allowed for the client." };
            }
            else if (parameters["client_id"] != _clientId || parameters["client_secret"] != _clientSecret)
            {
                status = 401;
                answer = new { error = "access_denied", error_description = "Unauthorized" };
            }
            else
            {
                status = 200;
                answer = new { access_token = CreateToken(parameters["audience"]), token_type = "Bearer", expires_in = 86400 };
            }

            Console.WriteLine($"{DateTime.Now:T} {context.Request.HttpMethod} {context.Request.Url.AbsolutePath} client {parameters["client_id"]}: {status}");
            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private string CreateToken(string audience)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var header = Base64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { alg = "HS256", typ = "JWT" })));
            var payload = Base64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new
            {
                iss = string.Join(",", _listener.Prefixes),
                sub = _clientId + "@clients",
                aud = audience,
                iat = now,
                exp = now + 86400,
                gty = "client-credentials"
            })));
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(_clientSecret)))
            {
                return header + "." + payload + "." + Base64Url(hmac.ComputeHash(Encoding.ASCII.GetBytes(header + "." + payload)));
            }
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
