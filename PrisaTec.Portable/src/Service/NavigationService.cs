/*
 * Static helpers that query a configured server for navigation data, settings, licence state, a
 * home symbol and language lists, and record what they learn in shared flags on Constants. Most
 * calls split ConfigurePage.userName into domain and user, hand these and ConfigurePage.password
 * to a RestServiceHelper, and send a GET to a URL built from ConfigurePage.serverName and webSite.
 * The others issue an HttpWebRequest directly, with either network credentials or a bearer token.
 * Replies are mostly classified by searching the raw text for substrings, so callers depend on
 * flags set by earlier calls, and failures become an empty list, null, false or 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using PrisaTec.CommonLibrary;
using System.Linq;
using PRISATEC.CommonLibrary.Utility;
using PRISATEC.CommonLibrary;
using PRISATEC.CommonLibrary.Service;
using PrisaTec.CommonLibrary.Utility;
using System.Text.RegularExpressions;

namespace PrisaTec.Portable.Service
{
    public class NavigationService
    {
        public static List<string> GetScreens()
        {
            List<string> screens = new List<string>();

            string userName = string.Empty;
            string domain = string.Empty;
            RestServiceHelper api_Helper = new RestServiceHelper();

            if (!Constants.IsAnonymus)
            {
                GetDomainAndUsername(ConfigurePage.userName, out userName, out domain);
                api_Helper.SetCredential(userName, ConfigurePage.password, domain);
            }

            string url = GenerateApiUrl();
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("id", "-11");
            string serverResult = api_Helper.GetData(url, parameters, false);

            // This method only ever sets Is2020 to true and never clears it, so a single matching
            // reply keeps it set.
            if (serverResult.Contains("@odata.context"))
            {
                Constants.Is2020 = true;
            }

            // Any "401" substring in the text counts. Authentication is first marked false and
            // becomes true again only if ServiceTools turns the helper's client value into a
            // non-empty ClientId; if that call throws, it stays false.
            if (serverResult.Contains("401"))
            {
                Constants.IsAuthenticated = false;
                Constants.ClientId = api_Helper.GetClient();

                try
                {
                    Constants.ClientId = ServiceTools.GetClientId(Constants.ClientId);
                    if (!string.IsNullOrEmpty(Constants.ClientId))
                    {
                        Constants.IsAuthenticated = true;
                    }

                }
                catch (Exception resultFromWebException)
                {
                    resultFromWebException.Message.ToString();
                }
            }
            if (serverResult.Contains("Illegal character in hostname"))
            {
                Constants.InvalidIPAddress = true;
            }

            // On this second pass ServiceTools is called only for a non-empty client value, and no
            // try block surrounds it.
            if (serverResult.Contains("The remote server returned an error: (404) Not Found"))
            {
                serverResult = api_Helper.GetData(url, parameters, true);
                if (serverResult.Contains("401"))
                {
                    Constants.IsAuthenticated = false;
                    Constants.ClientId = api_Helper.GetClient();
                    if (!string.IsNullOrEmpty(Constants.ClientId))
                    {
                        Constants.ClientId = ServiceTools.GetClientId(Constants.ClientId);
                    }
                    if (!string.IsNullOrEmpty(Constants.ClientId))
                    {
                        Constants.IsAuthenticated = true;
                    }
                }
                if (serverResult.Contains("@odata.context"))
                {
                    Constants.Is2020 = true;
                }
            }

            // WebResponseUtility parses the reply; a Value equal to the string "null" means there
            // are no screens.
            try
            {
                WebResponseUtility result = new WebResponseUtility(serverResult);
                if (result.Value == "null")
                {
                    return screens;
                }
                screens = ServiceTools.GetScreens(result);
            }
            catch (Exception)
            {
                return screens;
            }

            return screens;
        }

        /// <summary>
        /// Requests the navigation root (id 0) with credentials always attached and returns its
        /// RootNodes, or null if parsing throws. A reply containing timeout text triggers one retry
        /// with true as GetData's last argument, and IsHttpsValue is set if that retry's text
        /// contains RootNodes. Without a timeout, IsHttpsValue is set only when isHttps was true
        /// and RootNodes appears.
        /// </summary>
        public static TreeNodeUtility[] GetTrees(bool isHttps)
        {

            string userName = string.Empty;
            string domain = string.Empty;
            GetDomainAndUsername(ConfigurePage.userName, out userName, out domain);
            RestServiceHelper api_Helper = new RestServiceHelper();
            api_Helper.SetCredential(userName, ConfigurePage.password, domain);

            string url = GenerateApiUrl();
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("id", "0");
            string serverResult = api_Helper.GetData(url, parameters, isHttps);
            if (serverResult.Contains("operation has timed"))
            {
                serverResult = api_Helper.GetData(url, parameters, true);
                if (serverResult.Contains("RootNodes"))
                {
                    Constants.IsHttpsValue = true;
                }

            }
            else if (serverResult.Contains("RootNodes") && isHttps)
            {
                Constants.IsHttpsValue = true;
            }

            // Any reply without @odata.context, an error text included, turns on the
            // multi-language option. This method sets one flag or the other and never clears
            // either.
            if (serverResult.Contains("@odata.context"))
            {
                Constants.Is2020 = true;
            }
            else
            {
                Constants.ShowMultiLanguageOption = true;
            }

            TreeNodeUtility[] treeNode = null;

            try
            {
                WebResponseUtility result = new WebResponseUtility(serverResult);
                // When the parser finds no Value, the whole raw reply is used as the value so that
                // GetRootNodes can still read it.
                if (result.Value == null)
                {
                    result.Value = serverResult;
                }
                treeNode = ServiceTools.GetRootNodes(result).RootNodes;
            }
            catch (Exception resultFromWebException)
            {
                resultFromWebException.Message.ToString();
            }

            return treeNode;
        }

        /// <summary>
        /// Fetches the settings document over http or https with network credentials and no
        /// caching, and returns AllowAnonymousAccess from it. Any failure, including the 6000 ms
        /// timeout, returns false and leaves the Constants flags as they were, unless the response
        /// text had already been stored.
        /// </summary>
        public static Boolean ReadSettings(bool isHttps)
        {
            Boolean readSettingsResult = false;
            string userName = string.Empty;
            string domain = string.Empty;
            try
            {
                string httpProtocol = isHttps ? "https://" : "http://";
                string responseReader = string.Empty;

                // Sets the process-wide default cache policy for later HttpWebRequests; this
                // request then overrides it with NoCacheNoStore and a no-cache header, so the
                // settings are never served from a cache.
                HttpWebRequest.DefaultCachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.Default);
                HttpWebRequest request = WebRequest.Create(string.Format("{0}{1}/{2}{3}", httpProtocol, ConfigurePage.serverName, ConfigurePage.webSite, Constants.GetReadSettings)) as HttpWebRequest;
                request.Timeout = 6000;
                GetDomainAndUsername(ConfigurePage.userName, out userName, out domain);

                request.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
                request.CookieContainer = new CookieContainer();
                request.Credentials = new NetworkCredential(userName, ConfigurePage.password, domain);
                request.Headers.Add(HttpRequestHeader.CacheControl, "no-cache");

                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    responseReader = new StreamReader(response.GetResponseStream()).ReadToEnd();
                }
                // The raw text is stored before deserializing, so it is kept even when it later
                // fails to parse.
                Constants.ReadSettingsResponse = responseReader;
                ReadSettingsUtility result = JsonConvert.DeserializeObject<ReadSettingsUtility>(responseReader);
                if (result.Message.MobileAccessApiUrl.Contains("https:"))
                {
                    Constants.IsHttpsValue = true;
                }

                if (result.Message.MobileAccessApiUrl.Contains("http:"))
                {
                    Constants.IsHttpsValue = false;
                }

                
                Constants.IsUserhasAuth = result.State;
                

                Constants.AllowAnonymousAccess = result.Message.AllowAnonymousAccess;
                readSettingsResult = result.Message.AllowAnonymousAccess;
            }
            catch (Exception resultFromWebException)
            {
                resultFromWebException.Message.ToString();
            }

            return readSettingsResult;
        }

        /// <summary>
        /// Always fetches the settings over https, authenticating with the given bearer token, and
        /// returns the State field of the reply. It returns 0 if the request, the 5000 ms timeout
        /// or deserialization fails.
        /// </summary>
        public static int ReadSettingsUpdated(bool isHttps, string token)
        {
            int status = 0;
            string responseReader = string.Empty;
            try
            {
                string url = string.Format("{0}//{1}/{2}/" + Constants.GetReadSettings, "Https:", ConfigurePage.serverName, ConfigurePage.webSite);
                string bearer = "Bearer" + " " + token;
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Timeout = 5000;
                request.Headers.Add("Authorization", bearer);

                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    responseReader = new StreamReader(response.GetResponseStream()).ReadToEnd();
                }

                ReadSettingsUtility result = JsonConvert.DeserializeObject<ReadSettingsUtility>(responseReader);
                status = result.State;
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }

            return status;
        }

        /// <summary>
        /// Calls the islicensed endpoint and returns Constants.IsLicensed. This method only ever
        /// sets that flag to true, so false means neither this call nor an earlier one confirmed a
        /// licence. Timeout text increments ServerErrorCount, and host-resolution or
        /// malformed-address texts set InvalidIPAddress.
        /// </summary>
        public static bool Verify(bool isHttps)
        {
            string userName = string.Empty;
            string domain = string.Empty;
            GetDomainAndUsername(ConfigurePage.userName, out userName, out domain);
            RestServiceHelper api_Helper = new RestServiceHelper();
            api_Helper.SetCredential(userName, ConfigurePage.password, domain);

            string apiUrl = string.Format("{0}/{1}/app/islicensed", ConfigurePage.serverName, ConfigurePage.webSite);
            string serverResult = api_Helper.GetData(apiUrl, isHttps);
                   if (serverResult.Contains("The operation has timed out"))
            {
                Constants.ServerErrorCount += 1;
            }
            if (serverResult.Contains("Error: NameResolutionFailure") || serverResult.Contains("Error: ConnectFailure (No route to host)") ||
                serverResult.Contains("Malformed IPv4 address at index 0") || serverResult.Contains("Invalid URI: The hostname could not be parsed") ||
                serverResult.Contains("Illegal character in host name at index 0"))
            {
                Constants.InvalidIPAddress = true;

            }
            // A reply with "Status":200 marks the server available and licensed; any other reply
            // containing Status marks it available only. Both branches set IsHttps when the
            // request used https.
            if (serverResult.Contains("\"Status\":200"))
            {
                Constants.IsSeverAvailable = true;
                Constants.IsLicensed = true;
                if (isHttps)
                {
                    Constants.IsHttps = true;
                }
            }

            if (serverResult.Contains("Status"))
            {
                Constants.IsSeverAvailable = true;
                if (isHttps)
                {
                    Constants.IsHttps = true;
                }

            }

            return Constants.IsLicensed;
        }

        public static List<TreeNodeUtility> GetHomeSymbol(bool isHttps)
        {
            List<TreeNodeUtility> treeList = null;
            
            string userName = string.Empty;
            string domain = string.Empty;
            GetDomainAndUsername(ConfigurePage.userName, out userName, out domain);
            RestServiceHelper api_Helper = new RestServiceHelper();
            api_Helper.SetCredential(userName, ConfigurePage.password, domain);

            string url = GenerateApiUrl();
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("id", "-9");
            string serverResult = api_Helper.GetData(url, parameters, isHttps);

            if (Constants.IsHttps2020)
            {
                 serverResult = api_Helper.GetHttsHomeSymbol(Constants.BearerToken);
            }

            if (serverResult.Contains("@odata.context"))
            {
                Constants.Is2020 = true;
                treeList = ServiceTools.GetSymbol(new WebResponseUtility(serverResult), null);
                if (treeList.Count > 0 && treeList[0] != null)
                {
                    var symbolResult = treeList[0].text;
                }
            }
            else
            {
                try
                {
                    WebResponseUtility result = null;
                    // Parse errors are caught here so the raw text can still be used; result may
                    // then be null, and GetSymbol receives both it and the cleaned text.
                    try
                    {
                        result = new WebResponseUtility(serverResult);
                    }
                    catch (Exception exp)
                    {
                        exp.Message.ToString();
                    }

                    // Strips one double quote at each end and then every backslash, so a quoted,
                    // escaped reply such as "[{\"a\":1}]" becomes [{"a":1}].
                    serverResult = Regex.Replace(serverResult, @"^""|""$", "");
                    serverResult = serverResult.Replace("\\", "");
                    treeList = ServiceTools.GetSymbol(result, serverResult);
                }
                catch (Exception resultFromWebException)
                {
                    resultFromWebException.Message.ToString();
                }
            }

            return treeList;
        }

        /// <summary>
        /// Reads the language list with network credentials. The reply is treated as wrapped in one
        /// character at each end, and these are cut off before deserializing. A reply of two
        /// characters or fewer, or one that fails to parse, gives an empty list.
        /// </summary>
        public static List<LanguagesUtility> GetLanguages(bool isHttps)
        {
            List<LanguagesUtility> languagesList = new List<LanguagesUtility>();

            string userName = string.Empty;
            string domain = string.Empty;
            GetDomainAndUsername(ConfigurePage.userName, out userName, out domain);

            RestServiceHelper api_Helper = new RestServiceHelper();
            api_Helper.SetCredential(userName, ConfigurePage.password, domain);

            string url = string.Format("{0}/{1}/Setting/Languages", ConfigurePage.serverName, ConfigurePage.webSite);
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            string serverResult = api_Helper.GetData(url, parameters, isHttps);
            if (serverResult.Length > 2)
            {
                try
                {
                    // Substring(1, Length - 2) drops the first and last characters; a 10-character
                    // reply keeps characters 1 through 8.
                    serverResult = serverResult.Substring(1, serverResult.Length - 2);
                    languagesList = JsonConvert.DeserializeObject<List<LanguagesUtility>>(serverResult);
                }
                catch (Exception resultFromWebException)
                {
                    resultFromWebException.Message.ToString();
                }

            }

            return languagesList;
        }

        /// <summary>
        /// Fetches the same list over https with Constants.BearerToken and parses the body as it
        /// is, without trimming. It returns an empty list on failure, and null if the body is the
        /// JSON literal null.
        /// </summary>
        public static List<LanguagesUtility> GetLanguagesUpdated(bool isHttps)
        {
            List<LanguagesUtility> languageList = new List<LanguagesUtility>();
            string responseReader = string.Empty;
            try
            {
                string url = string.Format("{0}//{1}/{2}/Setting/Languages", "Https:", ConfigurePage.serverName, ConfigurePage.webSite);
                string bearer = "Bearer" + " " + Constants.BearerToken;
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Timeout = 5000;
                request.Headers.Add("Authorization", bearer);

                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    responseReader = new StreamReader(response.GetResponseStream()).ReadToEnd();
                }

                languageList = JsonConvert.DeserializeObject<List<LanguagesUtility>>(responseReader);
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }

            return languageList;
        }

        /// <summary>
        /// Splits at backslashes: "corp\jo" gives domain corp and user jo, and any segments after
        /// the second are ignored. A value without a backslash gets domain "." with the whole value
        /// as the user. Null or empty input gives two empty strings.
        /// </summary>
        private static void GetDomainAndUsername(string userInfo, out string userName, out string domainName)
        {
            if (string.IsNullOrEmpty(userInfo))
            {
                userName = string.Empty;
                domainName = string.Empty;
                return;
            }
            string[] result = userInfo.Split('\\');
            if (result.Length >= 2)
            {
                domainName = result[0];
                userName = result[1];
            }
            else
            {
                domainName = ".";
                userName = result[0];
            }
        }

        /// <summary>
        /// Has no scheme: serverName "srv" and webSite "app" give
        /// srv/app/ChartConfigurationApi/v1/navigation.
        /// </summary>
        private static string GenerateApiUrl()
        {
            return string.Format("{0}/{1}/ChartConfigurationApi/v1/navigation", ConfigurePage.serverName, ConfigurePage.webSite);
        }

    }
}
