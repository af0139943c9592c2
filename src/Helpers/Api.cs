/*
 * Sends HTTP requests to one configured API server, building a fresh HttpClient for each attempt
 * over a single shared handler. Each public method wraps a private worker in a RetryHandler,
 * creating a new one when none is passed. The worker builds the client and its headers, resolves
 * the endpoint with GetApiUri, sends the request and reads the body. GetGenericAsync adds
 * generated Access_Token and Refresh_Token headers, throws on a non-success status and converts
 * the body to the type its TdcApi value names. The other verbs return the status code paired with
 * the body rewritten as JSON text, whatever the status.
 */
using Analitico.Constants;
using Analitico.Extensions;
using Analitico.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Analitico.Helpers
{
    /// <summary>
    /// Gives every request its own HttpClient, with the master client's settings and one shared
    /// handler, so calls running at once on the same instance never see each other's headers.
    /// </summary>
    public class Api
    {
        #region private properties

        /// <summary>
        /// Read on every request for the server address, path prefixes, timeouts, token lifetime
        /// and product id.
        /// </summary>
        readonly ApiConfig apiConfig;
        /// <summary>
        /// Holds only the timeout and base address that NewHttpClient copies; no request in this
        /// class is sent through it, so its headers stay empty.
        /// </summary>
        readonly HttpClient masterHttpClient;
        /// <summary>
        /// One handler behind every client; clients are built with disposeHandler false, so
        /// disposing any one of them leaves the handler open for the rest.
        /// </summary>
        readonly HttpMessageHandler httpHandler = new HttpClientHandler();

        #endregion

        #region constructors

        public Api(ApiConfig apiConfig)
        {
            this.apiConfig = apiConfig;
            this.masterHttpClient = new HttpClient(this.httpHandler, false);
            // The timeout, copied to each request's client, applies to every request, including
            // each retry attempt.
            this.masterHttpClient.Timeout = TimeSpan.FromSeconds(this.apiConfig.timeOutInSeconds);
            // Must be absolute, otherwise the constructor throws; the relative URIs from GetApiUri
            // are resolved against it.
            this.masterHttpClient.BaseAddress = new Uri(this.apiConfig.apiServer, UriKind.Absolute);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Adds a leading slash when one is missing and appends the result to apiEndpoint; for
        /// example, apiEndpoint "api" and endpoint "users" give "api/users". A null endpoint falls
        /// back to functionEndpoint, while an empty one yields apiEndpoint alone.
        /// </summary>
        private Uri GetApiUri(string endpoint)
        {
            if (!string.IsNullOrEmpty(endpoint) && !endpoint.StartsWith("/"))
                endpoint = "/" + endpoint;
            return new Uri(this.apiConfig.apiEndpoint + (endpoint ?? apiConfig.functionEndpoint), UriKind.Relative);
        }

        /// <summary>
        /// A new client for one request, with no headers yet, so no values from another request
        /// reach it.
        /// </summary>
        private HttpClient NewHttpClient() =>
            new(this.httpHandler, false) { Timeout = this.masterHttpClient.Timeout, BaseAddress = this.masterHttpClient.BaseAddress };

        /// <summary>
        /// Expiry stamp for the tokens: the current Argentinian time plus tokenTimeOutInMinutes,
        /// formatted by ToTokenString, so a 30-minute setting at 10:00 gives a 10:30 stamp.
        /// </summary>
        private string GenerateTokenTimeout() =>
            Extensions.DateTime.ToTokenString(DateTimeConstants.currentArgentinianDateTime().AddMinutes(this.apiConfig.tokenTimeOutInMinutes));

        /// <summary>
        /// Builds the client for GetGeneric. Both token texts embed the same timeout string, so it
        /// is computed once. The refresh token is produced with the access token as its key, so the
        /// access token has to be built first.
        /// </summary>
        private HttpClient GetGenericHttpClient(string connectionString, TdcApi TDC, string executingString, Dictionary<string, string> headers)
        {
            string tokenTimeout = GenerateTokenTimeout();
            string tokenText = $"{tokenTimeout}<#SPLIT-STREAM#>{connectionString}";
            string executionText = $"{executingString}<#SPLIT-STREAM#>{tokenTimeout}";
            // The key joins the two enum numbers as text, so TDC 3 with PData 7 gives "37".
            string accessToken = Encription.XE(tokenText, $"{(int)TDC}{(int)this.apiConfig.PData}");
            string refreshToken = Encription.XE(executionText, accessToken);

            HttpClient httpClient = NewHttpClient();

            httpClient.DefaultRequestHeaders.Add("Access_Token", accessToken);
            httpClient.DefaultRequestHeaders.Add("Refresh_Token", refreshToken);
            httpClient.DefaultRequestHeaders.Add("TDC", $"{(int)TDC}");
            httpClient.DefaultRequestHeaders.Add("Product_Id", $"{(int)this.apiConfig.PData}");
            httpClient.DefaultRequestHeaders.Add("Origin", "iCheck");            

            // Caller headers override the defaults above. Remove comes first because
            // DefaultRequestHeaders.Add appends rather than replaces. Pairs with an empty key or
            // value are skipped, so they cannot clear a default.
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    var key = header.Key;
                    var value = header.Value;
                    if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
                    {
                        httpClient.DefaultRequestHeaders.Remove(key);
                        httpClient.DefaultRequestHeaders.Add(key, value);
                    }
                }
            }

            return httpClient;
        }

        /// <summary>
        /// Client for Get, Post, Put and Delete: it carries no tokens and no TDC header, only
        /// Product_Id, Origin and the caller's headers.
        /// </summary>
        private HttpClient GetHttpClient(Dictionary<string, string> headers)
        {
            HttpClient httpClient = NewHttpClient();

            httpClient.DefaultRequestHeaders.Add("Product_Id", $"{(int)this.apiConfig.PData}");
            httpClient.DefaultRequestHeaders.Add("Origin", "iCheck");

            // Same override rule as in GetGenericHttpClient, including the Remove before Add.
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    var key = header.Key;
                    var value = header.Value;
                    if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
                    {
                        httpClient.DefaultRequestHeaders.Remove(key);
                        httpClient.DefaultRequestHeaders.Add(key, value);
                    }
                }
            }
            return httpClient;
        }

        /// <summary>
        /// Form-encodes the pairs; a null dictionary gives an empty text body rather than no
        /// content.
        /// </summary>
        private HttpContent GetHttpContent(Dictionary<string, string> parameters)
        {
            HttpContent ret = new StringContent(string.Empty);
            if (parameters != null)
                ret = new FormUrlEncodedContent(parameters);
            return ret;
        }

        /// <summary>
        /// Serializes the body as UTF-8 JSON with an application/json content type; a null body
        /// gives an empty plain-text body, so Post and Put still send content.
        /// </summary>
        private HttpContent GetHttpContent(object body)
        {
            HttpContent ret = new StringContent(string.Empty);
            
            if(body != null)
            {
                var json = JsonConvert.SerializeObject(body);
                if(!string.IsNullOrEmpty(json))
                    ret = new StringContent(json, Encoding.UTF8, "application/json");
            }

            return ret;
        }

        /// <summary>
        /// Converts the body to the type TDC names. An empty body gives an empty DataSet or
        /// DataTable, 0, or an empty string. Any other body is parsed with JToken, which throws on
        /// malformed JSON, and rewritten before conversion.
        /// </summary>
        private async Task<dynamic> GetConvertedResponse(HttpResponseMessage response, TdcApi TDC)
        {
            var responseString = await response.Content.ReadAsStringAsync();

            if(responseString == null || string.IsNullOrEmpty(responseString))
            {
                switch (TDC)
                {
                    case TdcApi.DataSet:
                        return new DataSet();
                    case TdcApi.DataTable:
                        return new DataTable();
                    case TdcApi.Int:
                        return 0;                    
                    case TdcApi.String:
                    default:
                        return string.Empty;
                }
            }

            var cleanResponse = string.IsNullOrEmpty(responseString) ? "" : JToken.Parse(responseString).ToString();

            switch (TDC)
            {
                case TdcApi.DataSet:
                    return JsonConvert.DeserializeObject<DataSet>(cleanResponse);
                case TdcApi.DataTable:
                    return JsonConvert.DeserializeObject<DataTable>(cleanResponse);
                case TdcApi.Int:
                    // A body of 42 becomes the long 42; a non-integer value such as 4.2 or an
                    // object makes long.Parse throw.
                    return long.Parse(cleanResponse);
                case TdcApi.String:
                    return cleanResponse;
                // A TdcApi value not listed above yields an empty string even when the body has
                // content.
                default:                    
                    return string.Empty;
            }
        }

        /// <summary>
        /// Parses the body as JSON and writes it back out, so the verbs return normalized text. An
        /// empty body gives "", and a non-JSON body, such as a plain-text error page, throws here
        /// instead of returning its status.
        /// </summary>
        private async Task<string> GetCleanedResponse(HttpResponseMessage response)
        {
            var responseString = await response.Content.ReadAsStringAsync();
            return string.IsNullOrEmpty(responseString) ? "" : JToken.Parse(responseString).ToString();
        }

        #endregion

        #region public methods
        internal async Task<dynamic> GetGenericAsync(string connectionString, TdcApi TDC, string executingString, Dictionary<string, string> headers, CancellationToken cancellationToken, string endpoint = null, RetryHandler retryHandler = null)
        {
            if (retryHandler == null)
                retryHandler = new RetryHandler();
            // The lambda calls GetGeneric again each time the handler runs it, so every run builds
            // a fresh client with a new token timeout.
            return await retryHandler.ExecuteTask(() => GetGeneric(connectionString, TDC, executingString, headers, cancellationToken, endpoint));
        }
        private async Task<dynamic> GetGeneric(string connectionString, TdcApi TDC, string executingString, Dictionary<string, string> headers, CancellationToken cancellationToken, string endpoint = null)
        {
            var response = await this.GetGenericHttpClient(connectionString, TDC, executingString, headers).GetAsync(GetApiUri(endpoint), cancellationToken);
            // Unlike the other verbs, a non-success status throws HttpRequestException here
            // instead of being returned.
            response.EnsureSuccessStatusCode();
            return await this.GetConvertedResponse(response, TDC);
        }

        internal async Task<KeyValuePair<HttpStatusCode, string>?> GetAsync(string endpoint, Dictionary<string, string> headers, CancellationToken cancellationToken, RetryHandler retryHandler = null)
        {
            if (retryHandler == null)
                retryHandler = new RetryHandler();
            return await retryHandler.ExecuteTask(() => Get(endpoint, headers, cancellationToken));
        }
        private async Task<KeyValuePair<HttpStatusCode, string>?> Get(string endpoint, Dictionary<string, string> headers, CancellationToken cancellationToken)
        {
            // The status is not checked, so callers must inspect the key of the returned pair.
            var response = await this.GetHttpClient(headers).GetAsync(GetApiUri(endpoint), cancellationToken);
            var cleanResponse = await this.GetCleanedResponse(response);
            return new KeyValuePair<HttpStatusCode, string>(response.StatusCode, cleanResponse);
        }

        internal async Task<KeyValuePair<HttpStatusCode, string>?> PostAsync(string endpoint, Dictionary<string, string> headers, object body, CancellationToken cancellationToken, RetryHandler retryHandler = null)
        {
            if (retryHandler == null)
                retryHandler = new RetryHandler();
            return await retryHandler.ExecuteTask(() => Post(endpoint, headers, body, cancellationToken));
        }
        private async Task<KeyValuePair<HttpStatusCode, string>?> Post(string endpoint, Dictionary<string, string> headers, object body, CancellationToken cancellationToken)
        {
            // The body goes through the object overload of GetHttpContent, so even a dictionary
            // typed as object is sent as JSON.
            var response = await this.GetHttpClient(headers).PostAsync(GetApiUri(endpoint), this.GetHttpContent(body), cancellationToken);
            var cleanResponse = await this.GetCleanedResponse(response);
            return new KeyValuePair<HttpStatusCode, string>(response.StatusCode, cleanResponse);
        }

        internal async Task<KeyValuePair<HttpStatusCode, string>?> PutAsync(string endpoint, Dictionary<string, string> headers, object body, CancellationToken cancellationToken, RetryHandler retryHandler = null)
        {
            if (retryHandler == null)
                retryHandler = new RetryHandler();
            return await retryHandler.ExecuteTask(() => Put(endpoint,headers, body, cancellationToken));
        }
        private async Task<KeyValuePair<HttpStatusCode, string>?> Put(string endpoint, Dictionary<string, string> headers, object body, CancellationToken cancellationToken)
        {
            var response = await this.GetHttpClient(headers).PutAsync(GetApiUri(endpoint), this.GetHttpContent(body), cancellationToken);            
            var cleanResponse = await this.GetCleanedResponse(response);
            return new KeyValuePair<HttpStatusCode, string>(response.StatusCode, cleanResponse);
        }

        internal async Task<KeyValuePair<HttpStatusCode, string>?> DeleteAsync(string endpoint, Dictionary<string, string> headers, CancellationToken cancellationToken, RetryHandler retryHandler = null)
        {
            if (retryHandler == null)
                retryHandler = new RetryHandler();
            var ret = await retryHandler.ExecuteTask(() => Delete(endpoint, headers, cancellationToken));
            return ret;
        }
        private async Task<KeyValuePair<HttpStatusCode, string>> Delete(string endpoint, Dictionary<string, string> headers, CancellationToken cancellationToken)
        {            
            try
            {
                var response = await this.GetHttpClient(headers).DeleteAsync(GetApiUri(endpoint), cancellationToken);
                var cleanResponse = await this.GetCleanedResponse(response);
                return new KeyValuePair<HttpStatusCode, string>(response.StatusCode, cleanResponse);
            }
            catch (Exception ex)
            {
                // Logs the message, then uses a bare throw to keep the stack trace and let the
                // exception reach the retry handler.
                Log.WriteLog("Delete: '" + ex.Message + "'", true, true);
                throw;
            }
        }
        #endregion        
    }
}
