namespace PrisaTec.CommonLibrary.Utility
{
    using Newtonsoft.Json;

    /// <summary>
    /// Read Settings Utility
    /// </summary>
    public class ReadSettingsUtility
    {
        /// <summary>
        /// State
        /// </summary>
        [JsonProperty("State")]
        public int State { get; set; }

        /// <summary>
        /// Message
        /// </summary>
        [JsonProperty("Message")]
        public Message Message { get; set; }
    }

    /// <summary>
    /// Message Utility
    /// </summary>
    public class Message
    {
        /// <summary>
        /// ClientUrl
        /// </summary>
        [JsonProperty("ClientUrl")]
        public string ClientUrl { get; set; }

        /// <summary>
        /// NavigationApiUrl
        /// </summary>
        [JsonProperty("NavigationApiUrl")]
        public string NavigationApiUrl { get; set; }

        /// <summary>
        /// LocalizationApiUrl
        /// </summary>
        [JsonProperty("LocalizationApiUrl")]
        public string LocalizationApiUrl { get; set; }

        /// <summary>
        /// MobileAccessApiUrl
        /// </summary>
        [JsonProperty("MobileAccessApiUrl")]
        public string MobileAccessApiUrl { get; set; }

        /// <summary>
        /// ClientFullNameUrl
        /// </summary>
        [JsonProperty("ClientFullNameUrl")]
        public string ClientFullNameUrl { get; set; }

        /// <summary>
        /// IsReadonly
        /// </summary>
        [JsonProperty("IsReadonly")]
        public bool IsReadonly { get; set; }

        /// <summary>
        /// RefreshRate
        /// </summary>
        [JsonProperty("RefreshRate")]
        public string RefreshRate { get; set; }

        /// <summary>
        /// AlarmRefreshRate
        /// </summary>
        [JsonProperty("AlarmRefreshRate")]
        public string AlarmRefreshRate { get; set; }

        /// <summary>
        /// VirtualApplicationName
        /// </summary>
        [JsonProperty("VirtualApplicationName")]
        public string VirtualApplicationName { get; set; }

        /// <summary>
        /// IsMenu
        /// </summary>
        [JsonProperty("IsMenu")]
        public bool IsMenu { get; set; }

        /// <summary>
        /// LocaleId
        /// </summary>
        [JsonProperty("LocaleId")]
        public int LocaleId { get; set; }

        /// <summary>
        /// DefaultLocaleId
        /// </summary>
        [JsonProperty("DefaultLocaleId")]
        public int DefaultLocaleId { get; set; }

        /// <summary>
        /// UserId
        /// </summary>
        [JsonProperty("UserId")]
        public string UserId { get; set; }

        /// <summary>
        /// ShowHeader
        /// </summary>
        [JsonProperty("ShowHeader")]
        public bool ShowHeader { get; set; }

        /// <summary>
        /// HeadConfigsString
        /// </summary>
        [JsonProperty("HeadConfigsString")]
        public string HeadConfigsString { get; set; }

        /// <summary>
        /// WebsiteTitle
        /// </summary>
        [JsonProperty("WebsiteTitle")]
        public string WebsiteTitle { get; set; }

        /// <summary>
        /// UserToken
        /// </summary>
        [JsonProperty("UserToken")]
        public string UserToken { get; set; }

        /// <summary>
        /// SourceMachine
        /// </summary>
        [JsonProperty("SourceMachine")]
        public object SourceMachine { get; set; }

        /// <summary>
        /// WindowViewerProcessCheckPeriod
        /// </summary>
        [JsonProperty("WindowViewerProcessCheckPeriod")]
        public string WindowViewerProcessCheckPeriod { get; set; }

        /// <summary>
        /// ProductCode
        /// </summary>
        [JsonProperty("ProductCode")]
        public string ProductCode { get; set; }

        /// <summary>
        /// AllowAnonymousAccess
        /// </summary>
        [JsonProperty("AllowAnonymousAccess")]
        public bool AllowAnonymousAccess { get; set; }

    }
}
