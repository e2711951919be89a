// Part of the stand-in for the visualisation web server (see Program.cs): its data file's shape.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PrisaTec.WebServer
{
    /// <summary>
    /// What the server stand-in serves, read from its JSON data file (server.json).
    /// </summary>
    public class ServerData
    {
        public List<string> Sites { get; set; } = new List<string>();

        public List<ServerUser> Users { get; set; } = new List<ServerUser>();

        public bool AllowAnonymousAccess { get; set; }

        /// <summary>
        /// Answers as a 2020 server: the navigation replies to credentialed calls carry
        /// <c>@odata.context</c>.
        /// </summary>
        public bool Is2020 { get; set; }

        public string HomeSymbol { get; set; }

        public List<string> Screens { get; set; } = new List<string>();

        public JsonArray Languages { get; set; } = new JsonArray();

        /// <summary>
        /// Authority, ClientId and UseAIM; without it the server has no auth settings (404).
        /// </summary>
        public JsonObject AuthSettings { get; set; }

        /// <summary>
        /// The navigation tree: nodes with text, Name, Id and nested items.
        /// </summary>
        public JsonArray Tree { get; set; } = new JsonArray();

        public static ServerData Load(string path)
        {
            return JsonSerializer.Deserialize<ServerData>(File.ReadAllText(path));
        }
    }

    public class ServerUser
    {
        public string Name { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Whether the user may use the sites; Setting/Read answers State 4 when not.
        /// </summary>
        public bool HasAccess { get; set; }
    }
}
