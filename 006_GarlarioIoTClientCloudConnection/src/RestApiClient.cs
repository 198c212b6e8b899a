/*
 * CreateRequest builds every request except the download, attaching a UTF-8 JSON body when one is
 * given and adding any extra headers. The synchronous methods then block in Send until the
 * response text is read. All traffic goes through one static HttpClient, so no client is created
 * per call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Garlario.IoT.Client.CloudConnection.RestApiClient
{
    using Contracts;

    /// <summary>
    /// Calls the cloud REST services over one shared HttpClient. The string-returning methods throw
    /// HttpRequestException on a non-success status; HttpDownload and HttpPostAsync hand the
    /// response back as it is.
    /// </summary>
    internal class RestApiClient : IRestApiClient
    {
        private const string JSON_MEDIA_TYPE = "application/json";
        /// <summary>
        /// Static, so all instances and calls share one client for the life of the process.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        public string HttpGet(Uri uri, Dictionary<string, string> headers)
        {
            // A GET passes a null body, so it carries no content.
            return Send(CreateRequest(HttpMethod.Get, uri, null, headers));
        }

        public HttpResponseMessage HttpDownload(string httpLink)
        {
            // Does not use CreateRequest, so no headers are added and the status is not checked;
            // the caller receives the undisposed response.
            return Client.GetAsync(httpLink).GetAwaiter().GetResult();
        }

        public string HttpPost(Uri uri, string body, Dictionary<string, string> headers)
        {
            return Send(CreateRequest(HttpMethod.Post, uri, body, headers));
        }

        public string HttpPost(Uri uri, string username, string password)
        {
            // Passes an empty string, not null, so an empty JSON content is still attached.
            return HttpPost(uri, string.Empty, username, password, null);
        }

        public string HttpPost(Uri uri, string body, string username, string password, Dictionary<string, string> headers)
        {
            var request = CreateRequest(HttpMethod.Post, uri, body, headers);
            // The credentials are "username:password" in UTF-8, Base64-encoded; e.g. "a:b" becomes
            // "YTpi".
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password)));
            return Send(request);
        }

        public Task<HttpResponseMessage> HttpPostAsync(Uri uri, string token, string jsonContent)
        {
            var request = CreateRequest(HttpMethod.Post, uri, jsonContent, null);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // Not awaited here; the task yields the response whatever its status.
            return Client.SendAsync(request);
        }

        private static HttpRequestMessage CreateRequest(HttpMethod method, Uri uri, string body, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(method, uri);
            // Only null skips the content; an empty string still gets a JSON content header.
            if (body != null)
            {
                request.Content = new StringContent(body, Encoding.UTF8, JSON_MEDIA_TYPE);
            }

            if (headers != null)
            {
                foreach (var header in headers)
                {
                    // Headers go on the request header collection without format checks; the
                    // boolean result is ignored, so a header that collection refuses is dropped
                    // silently.
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            return request;
        }

        private static string Send(HttpRequestMessage request)
        {
            // The using disposes the response once its body has been read.
            using (var response = Client.SendAsync(request).GetAwaiter().GetResult())
            {
                var responseBody = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                // On a failure status this throws HttpRequestException, and the body read above is
                // not returned.
                response.EnsureSuccessStatusCode();
                return responseBody;
            }
        }
    }
}
