/*
 * Fetches text from HTTP endpoints in two styles. The WebRequest-based methods build a URL from a
 * scheme flag, a host path and URL-encoded query parameters. The RestSharp methods target
 * addresses assembled from Constants. The credentialed WebRequest calls need SetCredential first,
 * and the stored credential is shared by every later call on the same instance. The synchronous
 * GetData overloads return an exception's message in place of a body, while GetDataAsync and
 * GetDataAnonymous let exceptions propagate. GetToken posts credentials and client settings from
 * Constants, and the tree, screen and home-symbol methods send a caller-supplied token as a Bearer
 * header.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using PrisaTec.CommonLibrary;
using PRISATEC.CommonLibrary.Interface;
using PRISATEC.CommonLibrary.Service;

namespace PRISATEC.CommonLibrary
{
    public class RestServiceHelper : IServiceHelper
    {
        /// <summary>
        /// Null until SetCredential runs, and replaced on each call; the credentialed request
        /// methods throw before sending while it is null.
        /// </summary>
        private ICredentials currentCredential;

        public void SetCredential(string userName, string password, string domain)
        {
            currentCredential = new NetworkCredential(userName, password, domain);
        }

        public string GetData(string baseUrl, Dictionary<string, string> parameters, bool isHttps)
        {
            string Result = string.Empty;
            try
            {
                string prefix = "http://";

                if (isHttps)
                {
                    prefix = "https://";
                }

                Uri requestUrl = null;
                // An empty dictionary skips the query string, which also avoids ParametersToString
                // failing on empty input; a null dictionary throws here and comes back as the
                // exception message.
                if (parameters.Count > 0)
                {
                    requestUrl = new Uri(string.Format("{0}{1}?{2}", prefix, baseUrl, ServiceTools.ParametersToString(parameters)));
                }
                else
                {
                    requestUrl = new Uri(string.Format("{0}{1}", prefix, baseUrl));
                }

                // The URL is built before the credential check, so a malformed URL is reported
                // before a missing credential.
                HttpWebRequest myRequest = WebRequest.Create(requestUrl) as HttpWebRequest;

                if (currentCredential == null)
                {
                    throw new Exception("Please set credential first");
                }

                myRequest.Credentials = currentCredential;
                // The timeout is in milliseconds, so the wait for the response is 5 seconds.
                myRequest.Timeout = 5000;

                using (var response = myRequest.GetResponse() as HttpWebResponse)
                {
                    // HttpWebRequest throws a WebException on 4xx and 5xx statuses, so no error
                    // body is read; the caller gets the exception message instead.
                    Result = new System.IO.StreamReader(response.GetResponseStream()).ReadToEnd();
                }

                return Result;
            }
            catch (Exception ex)
            {
                // The error text comes back through the same string return as a real body, so
                // callers cannot tell the two apart by type.
                Result = ex.Message;
                return Result;
            }
        }

        /// <summary>
        /// Works the same as the other GetData overload, but sends no query string; baseUrl is used
        /// as given after the prefix.
        /// </summary>
        public string GetData(string baseUrl, bool isHttps)
        {
            string Result = string.Empty;
            try
            {
                string prefix = "http://";

                if (isHttps)
                {
                    prefix = "https://";
                }

                HttpWebRequest myRequest = WebRequest.Create(new Uri(string.Format("{0}{1}", prefix, baseUrl))) as HttpWebRequest;

                if (currentCredential == null)
                {
                    throw new Exception("Please set credential first");
                }

                myRequest.Credentials = currentCredential;
                myRequest.Timeout = 5000;

                using (var response = myRequest.GetResponse() as HttpWebResponse)
                {
                    Result = new System.IO.StreamReader(response.GetResponseStream()).ReadToEnd();
                }

                return Result;
            }
            catch (Exception ex)
            {
                Result = ex.Message;
                return Result;
            }
        }

        /// <summary>
        /// Unlike GetData, this always appends "?" and the encoded parameters, so an empty
        /// dictionary throws from ParametersToString. No Timeout is set. Every exception, including
        /// the missing-credential one, surfaces to the awaiting caller.
        /// </summary>
        public async Task<string> GetDataAsync(string baseUrl, Dictionary<string, string> parameters, bool isHttps)
        {
            string prefix = "http://";

            if (isHttps)
            {
                prefix = "https://";
            }

            string Result = string.Empty;
            HttpWebRequest myRequest = WebRequest.Create(new Uri(string.Format("{0}{1}?{2}", prefix, baseUrl, ServiceTools.ParametersToString(parameters)))) as HttpWebRequest;

            if (currentCredential == null)
            {
                throw new Exception("Please set credential first");
            }

            myRequest.Credentials = currentCredential;

            using (var response = await myRequest.GetResponseAsync() as HttpWebResponse)
            {
                // Only the response is awaited; reading the body is synchronous.
                Result = new System.IO.StreamReader(response.GetResponseStream()).ReadToEnd();
            }

            return Result;
        }

        /// <summary>
        /// Sends no credentials and keeps the default timeout. Like GetDataAsync, it needs a
        /// non-empty dictionary and lets exceptions escape.
        /// </summary>
        public string GetDataAnonymous(string baseUrl, Dictionary<string, string> parameters, bool isHttps)
        {
            string prefix = "http://";

            if (isHttps)
            {
                prefix = "https://";
            }

            string Result = string.Empty;
            HttpWebRequest request = WebRequest.Create(new Uri(string.Format("{0}{1}?{2}", prefix, baseUrl, ServiceTools.ParametersToString(parameters)))) as HttpWebRequest;
            using (var webresponse = request.GetResponse() as HttpWebResponse)
            {
                Result = new System.IO.StreamReader(webresponse.GetResponseStream()).ReadToEnd();
            }

            return Result;
        }
        /// <summary>
        /// Posts a multipart form to the token endpoint, sending the user name and password both as
        /// headers and as form fields. It returns the response body, or an empty string on a 500
        /// status or on an exception.
        /// </summary>
        public string GetToken()
        {
            string json = "";
            try
            {
                var url = "https://" + Constants.IPAddress + Constants.GetToken;
                var client = new RestClient(url);
                // A value of -1 means no time limit, so this call waits until the server answers.
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("username", Constants.UserName);
                request.AddHeader("password", Constants.Password);
                request.AlwaysMultipartFormData = true;
                request.AddParameter("username", Constants.UserName);
                request.AddParameter("password", Constants.Password);
                request.AddParameter("grant_type", Constants.GrantType);
                request.AddParameter("client_id", Constants.ClientId);
                request.AddParameter("client_secret", Constants.ClientSecret);
                IRestResponse response = client.Execute(request);
                json = response.Content;
                // The status is matched by its enum name, so only InternalServerError clears the
                // body; other error statuses still return whatever content came back.
                if (response.StatusCode.ToString().Contains("InternalServerError"))
                { json = ""; }
            }
            catch (Exception ex)
            {
                // The exception is dropped, and json keeps its empty value.
                ex.Message.ToString();
            }
            return json;
        }
        public string GetClient()
        {
            string json = "";
            try
            {
                // Targets the same host under Constants.Website and sends no Authorization header.
                var url = "https://" + Constants.IPAddress + "/" + Constants.Website + Constants.GetAuthSettings;
                var client = new RestClient(url);
                client.Timeout = 10000;
                var request = new RestRequest(Method.GET);
                IRestResponse response = client.Execute(request);
                json = response.Content;
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
            return json;
        }

        /// <summary>
        /// Strips every backslash from the body, so a body such as "{\"a\":1}" becomes "{"a":1}".
        /// Any surrounding quotes remain; GetRootNodesUpdated in ServiceTools removes such quotes.
        /// </summary>
        public string GetHttsTree(string token)
        {
            string json = "";
            try
            {
                var url = "https://" + Constants.IPAddress + "/" + Constants.Website + Constants.GetTrees;
                var client = new RestClient(url);
                client.Timeout = 10000;
                var request = new RestRequest(Method.GET);
                var bearerToken = "Bearer " + token;
                request.AddHeader("Authorization", bearerToken);
                IRestResponse response = client.Execute(request);
                json = response.Content;
                json = json.Replace("\\", "");
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
            return json;
        }

        /// <summary>
        /// Makes the same bearer GET as GetHttsTree but returns the body without removing
        /// backslashes.
        /// </summary>
        public string GetHttpsScreens(string token)
        {
            string json = "";
            try
            {
                // Adds the slash after the site because GetScreens, unlike the other paths, has no
                // leading slash.
                var url = "https://" + Constants.IPAddress + "/" + Constants.Website + "/" + Constants.GetScreens;
                var client = new RestClient(url);
                client.Timeout = 10000;
                var request = new RestRequest(Method.GET);
                var bearerToken = "Bearer " + token;
                request.AddHeader("Authorization", bearerToken);
                IRestResponse response = client.Execute(request);
                json = response.Content;
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
            return json;
        }

        /// <summary>
        /// Makes a bearer GET for the home symbol and returns the body as received.
        /// </summary>
        public string GetHttsHomeSymbol(string token)
        {
            string json = "";
            try
            {
                var url = "https://" + Constants.IPAddress + "/" + Constants.Website + Constants.GetHomeSymbol;
                var client = new RestClient(url);
                client.Timeout = 10000;
                var request = new RestRequest(Method.GET);
                var bearerToken = "Bearer " + token;
                request.AddHeader("Authorization", bearerToken);
                IRestResponse response = client.Execute(request);
                json = response.Content;
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
            return json;
        }
    }
}
