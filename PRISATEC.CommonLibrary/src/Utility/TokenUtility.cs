/*
 * Holds a token reply. ServiceTools.GetToken returns access_token and treats a non-empty error as
 * failed authentication.
 */
namespace PrisaTec.CommonLibrary.Utility
{
    public class TokenUtility
    {
        public string access_token { get; set; }
        public int expires_in { get; set; }
        public string token_type { get; set; }
        public string error { get; set; }
        public string error_description { get; set; }

    }
}
