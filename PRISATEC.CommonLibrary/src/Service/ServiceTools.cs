/*
 * Turns query parameters into a URL query string and turns JSON bodies into the library's model
 * types with Newtonsoft.Json. The parsers return null for null or empty input rather than
 * throwing, though malformed JSON still throws from DeserializeObject. Some take a
 * WebResponseUtility, whose Value holds the inner "value" member of the reply, while others take
 * the raw body string. GetToken and GetClientId also write flags into the static Constants class,
 * so the order of parsing affects shared state.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using PRISATEC.CommonLibrary.Utility;
using PrisaTec.CommonLibrary;
using PrisaTec.CommonLibrary.Utility;

namespace PRISATEC.CommonLibrary.Service
{
    public class ServiceTools
    {
        /// <summary>
        /// Values are URL-encoded; e.g. {a:1,b:"x y"} gives "a=1&amp;b=x%20y". An empty dictionary
        /// throws, because Substring gets length -1.
        /// </summary>
        public static string ParametersToString(Dictionary<string, string> parameters)
        {
            string parameterString = string.Empty;
            // Only values are escaped, not keys. Each pair gets a trailing "&", which the
            // Substring below trims.
            foreach (var keyvalue in parameters)
            {
                // A null value makes EscapeDataString throw.
                parameterString += keyvalue.Key + "=" + System.Uri.EscapeDataString(keyvalue.Value);
                parameterString += "&";
            }

            parameterString = parameterString.Substring(0, parameterString.Length - 1);
            return parameterString;
        }

        public static RootNodeUtility GetRootNodes(WebResponseUtility webResponse)
        {
            RootNodeUtility rootNodes = null;
            if (webResponse != null && !string.IsNullOrEmpty(webResponse.Value))
            {
                // Value must be a JSON object shaped like RootNodeUtility; Newtonsoft matches
                // property names case-insensitively by default.
                rootNodes = JsonConvert.DeserializeObject<RootNodeUtility>(webResponse.Value);
            }

            return rootNodes;
        }

        public static List<string> GetScreens(WebResponseUtility webResponse)
        {
            List<string> screenNames = null;
            if (webResponse != null && !string.IsNullOrEmpty(webResponse.Value))
            {
                // Value must be a JSON array of strings, for example ["Main","Alarms"].
                screenNames = JsonConvert.DeserializeObject<List<string>>(webResponse.Value);
            }

            return screenNames;
        }

        /// <summary>
        /// Uses datavalue only when webResponse is null. A non-null webResponse with an empty Value
        /// returns null even when datavalue is set.
        /// </summary>
        public static List<TreeNodeUtility> GetSymbol(WebResponseUtility webResponse, string datavalue = null)
        {
            List<TreeNodeUtility> rootNodes = null;
            var data = "";
            if (webResponse != null) { data = webResponse.Value; }
            else
            {
                data = datavalue;
            }
            if (!string.IsNullOrEmpty(data))
            {
                rootNodes = JsonConvert.DeserializeObject<List<TreeNodeUtility>>(data);
            }

            return rootNodes;
        }

        public static HomeNodeUtility GetSymbolR2(string response)
        {
            HomeNodeUtility homeNode = null;
            if (response != null && !string.IsNullOrEmpty(response))
            {
                homeNode = JsonConvert.DeserializeObject<HomeNodeUtility>(response);
            }

            return homeNode;
        }

        /// <summary>
        /// An empty or null response leaves token null, and no token comes back.
        /// </summary>
        public static string GetToken(string response)
        {
            TokenUtility token = null;
            if (response != null && !string.IsNullOrEmpty(response))
            {
                token = JsonConvert.DeserializeObject<TokenUtility>(response);
            }
            // A non-empty error field clears Constants.IsAuthenticated, and nothing here sets it
            // back to true.
            if (!string.IsNullOrEmpty(token?.error)) { PrisaTec.CommonLibrary.Constants.IsAuthenticated = false; }
            return token?.access_token;
        }

        /// <summary>
        /// Sets UseAIM and IsHttpsValue only to true, never back to false. An empty response gives
        /// no client id.
        /// </summary>
        public static string GetClientId(string response)
        {
            AuthSettingsUtility AuthSettings = null;
            if (response != null && !string.IsNullOrEmpty(response))
            {
                AuthSettings = JsonConvert.DeserializeObject<AuthSettingsUtility>(response);
            }
            if (AuthSettings?.UseAIM == true) { PrisaTec.CommonLibrary.Constants.UseAIM = true; }
            if (AuthSettings?.Authority.Contains("https:") == true) { PrisaTec.CommonLibrary.Constants.IsHttpsValue = true; }
            return AuthSettings?.ClientId;
        }

        public static RootNodeUtility GetRootNodesUpdated(string response)
        {
            // Removes one double quote at the start and one at the end, so a body of "{"a":1}"
            // wrapped in quotes becomes {"a":1}.
            response = System.Text.RegularExpressions.Regex.Replace(response, @"^""|""$", "");
            RootNodeUtility rootNodes = null;
            if (response != null && !string.IsNullOrEmpty(response))
            {
                rootNodes = JsonConvert.DeserializeObject<RootNodeUtility>(response);
            }

            return rootNodes;
        }
    }
}
