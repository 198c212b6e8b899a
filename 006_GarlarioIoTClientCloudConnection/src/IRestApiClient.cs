/*
 * Declares REST calls: string-returning GET and POST overloads, a download yielding the raw
 * response, and one asynchronous POST carrying a token and JSON.
 */
namespace Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;

    public interface IRestApiClient
    {
        string HttpGet(Uri uri, Dictionary<string, string> headers);
        /// <summary>
        /// Takes a plain string link, not a Uri, and returns the whole response message.
        /// </summary>
        HttpResponseMessage HttpDownload(string httpLink);
        string HttpPost(Uri uri, string body, Dictionary<string, string> headers);
        string HttpPost(Uri uri, string username, string password);
        string HttpPost(Uri uri, string body, string username, string password, Dictionary<string, string> headers);
        Task<HttpResponseMessage> HttpPostAsync(Uri uri, string token, string jsonContent);
    }
}
