/*
 * Holds process-wide mutable static settings: the logon target and credentials, request paths for
 * the token, navigation and settings calls, token form values, and state flags. RestServiceHelper
 * reads IPAddress, Website, UserName, Password and these paths each time it builds a request, so
 * they must be assigned before its token and navigation calls run.
 */
namespace PrisaTec.CommonLibrary
{
    /// <summary>
    /// Process-wide mutable settings and state flags; every helper call reads these values at call
    /// time.
    /// </summary>
    public static class Constants
    {
        #region Logon

        public static string BaseUrl = "";
        public static string IPAddress = "";
        public static string UserName = "";
        public static string Password = "";
        public static string Website = "";

        #endregion Logon

        #region Https Auth

        /// <summary>
        /// Appended straight after IPAddress with no Website segment, unlike the navigation paths.
        /// </summary>
        public static string GetToken = "/identitymanager/connect/token";
        /// <summary>
        /// Has no leading slash, unlike its siblings; GetHttpsScreens adds it.
        /// </summary>
        public static string GetScreens = "ChartConfigurationApi/v1/navigation?id=0";
        public static string GetTrees = "/ChartConfigurationApi/v1/navigation?id=0";
        public static string GetHomeSymbol = "/ChartConfigurationApi/v1/navigation?id=-9";
        public static string GetAuthSettings = "/Setting/AuthSettings/";
        public static string GetReadSettings = "/Setting/Read/";

        /// <summary>
        /// RestServiceHelper.GetToken sends these three as the grant_type, client_id and
        /// client_secret form fields of its token request.
        /// </summary>
        public static string GrantType = "password";
        public static string ClientId = "";
        public static string ClientSecret = "secret";
        public static string BearerToken = "";

        #endregion Https Auth

        public static bool IsHttps2020 = false;
        public static bool IsHttps = false;
        public static bool Is2020 = false;
        public static bool IsLicensed = false;

        public static bool UseAIM = false;

        public static bool IsSeverAvailable = false;
        public static bool IsAnonymus = false;
        public static int ServerErrorCount = 0;
        /// <summary>
        /// Starts as true and is only set to false, by ServiceTools.GetToken.
        /// </summary>
        public static bool IsAuthenticated = true;
        public static bool InvalidIPAddress = false;
        public static bool ShowMultiLanguageOption = false;
        public static string AllServiceResponse = "";
        public static bool IsHttpsValue = false;
        public static int IsUserhasAuth = 0;
        public static string UserConfiguredLanguage = "English";
        public static string UserConfiguredLangLcid = "1033";
        public static string ReadSettingsResponse = "";
        public static bool AllowAnonymousAccess = false;
    }
}
