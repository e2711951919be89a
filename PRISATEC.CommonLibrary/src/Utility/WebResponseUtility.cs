/*
 * Parses a JSON object reply and keeps only its "@odata.context" and "value" members, as strings;
 * every other key is ignored.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace PRISATEC.CommonLibrary.Utility
{
    public class WebResponseUtility
    {
        public string OdataContext;

        public string Value;

        public WebResponseUtility(string response)
        {
            // Input that is not a JSON object throws here. A JSON null gives null, which leaves
            // both fields null.
            JObject joResponse = JsonConvert.DeserializeObject<JObject>(response);
            if (joResponse != null)
            {
                foreach (KeyValuePair<string, JToken> keyValue in joResponse)
                {
                    switch (keyValue.Key)
                    {
                        case "@odata.context":
                            this.OdataContext = keyValue.Value == null ? null : keyValue.Value.ToString();
                            break;
                        case "value":
                            // JToken.ToString renders arrays and objects as JSON text that
                            // ServiceTools can deserialize again, while a string token yields its
                            // bare text without quotes.
                            this.Value = keyValue.Value == null ? null : keyValue.Value.ToString();
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }
}
