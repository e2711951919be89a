/*
 * Models one home-symbol node that ServiceTools.GetSymbolR2 deserializes, with JsonProperty
 * pinning each key, including lowercase "text" and "items". Unlike TreeNodeUtility, the numeric
 * fields are long, and Icon and Reference are loose objects.
 */
using System;

namespace PrisaTec.CommonLibrary.Utility
{
    using Newtonsoft.Json;


    public class HomeNodeUtility
    {
        [JsonProperty("Type")]
        public long Type { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("Id")]
        public long Id { get; set; }

        [JsonProperty("Desc")]
        public string Desc { get; set; }

        [JsonProperty("Icon")]
        public object Icon { get; set; }

        [JsonProperty("Priority")]
        public long Priority { get; set; }

        [JsonProperty("ParentId")]
        public long ParentId { get; set; }

        [JsonProperty("UniqueKeyId")]
        public long UniqueKeyId { get; set; }

        [JsonProperty("Reference")]
        public object Reference { get; set; }

        /// <summary>
        /// Children stay untyped, so Newtonsoft fills them with JObject values rather than
        /// HomeNodeUtility instances.
        /// </summary>
        [JsonProperty("items")]
        public object[] Items { get; set; }
    }
}
