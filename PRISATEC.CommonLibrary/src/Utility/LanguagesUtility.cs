/*
 * Maps a JSON language entry with lowercase "id" and "value" keys to a number and its text.
 */
namespace PrisaTec.CommonLibrary.Utility
{
    using Newtonsoft.Json;

    public class LanguagesUtility
    {
        [JsonProperty("id")]
        public int id { get; set; }

        [JsonProperty("value")]
        public string value { get; set; }
    }
}
