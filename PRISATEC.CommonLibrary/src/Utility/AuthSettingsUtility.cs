/*
 * Holds the authentication settings that ServiceTools.GetClientId deserializes; that method reads
 * only ClientId, UseAIM and Authority, and the other properties are carried as received.
 */
using Newtonsoft.Json;

namespace PrisaTec.CommonLibrary.Utility
{
    public class AuthSettingsUtility
    {
        public string Authority { get; set; }
        public string ClientId { get; set; }
        public string RedirectUri { get; set; }
        public string SilentRedirectUri { get; set; }
        public string PostLogoutRedirectUri { get; set; }
        public string ResponseType { get; set; }
        public string Scope { get; set; }
        public string SiteNameOffSet { get; set; }
        public string ClientFullNameUrl { get; set; }
        public bool UseAIM { get; set; }
    }
}
