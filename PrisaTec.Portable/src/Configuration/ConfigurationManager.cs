using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PrisaTec.Portable.HorizontalListView;

namespace PrisaTec.Portable.Configuration
{
    /// <summary>
    /// Reads the app's configuration from configuration.json, embedded in the app.
    /// </summary>
    public class ConfigurationManager
    {
        public static ConfigurationManager Instance { get; } = new ConfigurationManager();

        public async Task<AppConfiguration> GetAsync(CancellationToken cancellationToken)
        {
            using (var stream = typeof(ConfigurationManager).Assembly.GetManifestResourceStream("PrisaTec.Portable.Configuration.configuration.json"))
            using (var reader = new StreamReader(stream))
            {
                string json = await reader.ReadToEndAsync();
                cancellationToken.ThrowIfCancellationRequested();
                return JsonConvert.DeserializeObject<AppConfiguration>(json);
            }
        }
    }

    public class AppConfiguration
    {
        /// <summary>
        /// The horizontal bars' items; each names the page whose bar holds it.
        /// </summary>
        public List<HorizontalItem> Items { get; set; }
    }
}
