// Stand-in for the visualisation web server that the app signs in to: that server cannot be had
// here. It answers the calls that the common library (RestServiceHelper, ServiceTools, Utility/*)
// and the app (NavigationService, ConfigurePage) make, in the shapes their parsers read, from the
// data file server.json beside it. Its licence answers always refuse.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace PrisaTec.WebServer
{
    public class Program
    {
        /// <summary>
        /// Settings: HttpPort (80), HttpsPort (443) and Data (server.json beside the program), as
        /// <c>--HttpPort 8080</c> on the command line. A port of 0 is not listened on.
        /// </summary>
        public static void Main(string[] args)
        {
            var settings = new ConfigurationBuilder().AddCommandLine(args).Build();
            string dataPath = settings["Data"] ?? Path.Combine(AppContext.BaseDirectory, "server.json");
            var server = new VisualisationServer(ServerData.Load(dataPath));
            var app = server.Build(settings.GetValue("HttpPort", 80), settings.GetValue("HttpsPort", 443));
            app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("listening on " + string.Join(" ", app.Urls)));
            app.Run();
        }
    }

    public class VisualisationServer
    {
        /// <summary>
        /// The certificate's PEM files, beside the program: a self-signed one for localhost.
        /// </summary>
        public static readonly string CertificatePath = Path.Combine(AppContext.BaseDirectory, "localhost.cert.pem");
        public static readonly string KeyPath = Path.Combine(AppContext.BaseDirectory, "localhost.key.pem");

        private const string LicenceRefused = "{\"Status\":403,\"Message\":\"This server holds no licence for mobile access.\"}";

        /// <summary>
        /// Issued access tokens and the user each belongs to.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();

        private bool httpsOn;

        public VisualisationServer(ServerData data)
        {
            Data = data;
        }

        /// <summary>
        /// Read on every call, so it may be replaced while the server runs.
        /// </summary>
        public ServerData Data { get; set; }

        public WebApplication Build(int httpPort, int httpsPort)
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            httpsOn = httpsPort > 0;
            builder.WebHost.ConfigureKestrel(kestrel =>
            {
                if (httpPort > 0)
                {
                    kestrel.ListenLocalhost(httpPort);
                }
                if (httpsOn)
                {
                    var certificate = X509Certificate2.CreateFromPemFile(CertificatePath, KeyPath);
                    kestrel.ListenLocalhost(httpsPort, listen => listen.UseHttps(certificate));
                }
            });
            var app = builder.Build();

            // ReadSettingsUpdated asks for "site//Setting/Read/": repeated slashes count as one.
            app.Use((context, next) =>
            {
                context.Request.Path = new PathString(Regex.Replace(context.Request.Path.Value, "/{2,}", "/"));
                return next(context);
            });
            app.UseRouting();

            app.MapGet("/{site}/app/islicensed", (HttpContext context, string site) =>
                Site(site) ?? Json(LicenceRefused));
            app.MapGet("/{site}/ChartConfigurationApi/v1/navigation", (HttpContext context, string site, string id) =>
                Site(site) ?? Caller(context, out _, out bool bearer) ?? Navigation(context, site, id, bearer));
            app.MapGet("/{site}/Setting/Read", (HttpContext context, string site) =>
                Site(site) ?? Caller(context, out string user, out _) ?? ReadSettings(context, site, user));
            app.MapGet("/{site}/Setting/AuthSettings", (string site) =>
                Site(site) ?? (Data.AuthSettings == null ? Results.NotFound() : Json(Data.AuthSettings.ToJsonString())));
            app.MapGet("/{site}/Setting/Languages", (HttpContext context, string site) =>
                Site(site) ?? Caller(context, out _, out bool bearer)
                    ?? Json(bearer ? Data.Languages.ToJsonString() : "[" + Data.Languages.ToJsonString() + "]"));
            app.MapPost("/identitymanager/connect/token", (HttpContext context) => Token(context.Request.Form));
            return app;
        }

        private IResult Site(string site)
        {
            return Data.Sites.Contains(site, StringComparer.OrdinalIgnoreCase) ? null : Results.NotFound();
        }

        /// <summary>
        /// Null when the call may go on: a user's Basic credentials (a "domain\" part is dropped),
        /// a token this server issued, or no credentials where anonymous access is allowed; the
        /// user's name comes out, empty for an anonymous call. Otherwise 401 with a Basic
        /// challenge.
        /// </summary>
        private IResult Caller(HttpContext context, out string user, out bool bearer)
        {
            user = null;
            string header = context.Request.Headers.Authorization;
            bearer = header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(header))
            {
                user = Data.AllowAnonymousAccess ? "" : null;
            }
            else if (bearer)
            {
                tokens.TryGetValue(header.Substring(7).Trim(), out user);
            }
            else if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                string[] pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(':', 2);
                string name = pair[0].Substring(pair[0].LastIndexOf('\\') + 1);
                user = Data.Users.Any(u => u.Name == name && u.Password == pair.ElementAtOrDefault(1)) ? name : null;
            }

            if (user != null)
            {
                return null;
            }
            context.Response.Headers.WWWAuthenticate = "Basic realm=\"" + context.Request.Host.Host + "\"";
            return Results.Unauthorized();
        }

        private IResult Navigation(HttpContext context, string site, string id, bool bearer)
        {
            JsonNode value;
            switch (id)
            {
                case "0":
                    value = new JsonObject { ["RootNodes"] = Data.Tree.DeepClone(), ["Version"] = "1.0", ["ApplicationName"] = site };
                    break;
                case "-9":
                    value = new JsonArray(new JsonObject { ["Type"] = 1, ["text"] = Data.HomeSymbol, ["Name"] = Data.HomeSymbol });
                    break;
                case "-11":
                    // Screen names are always read from a value field.
                    return Json(Wrap(context, site, new JsonArray(Data.Screens.Select(s => (JsonNode)s).ToArray()), !bearer).ToJsonString());
                default:
                    return Results.NotFound();
            }
            return Json((Data.Is2020 && !bearer ? Wrap(context, site, value, true) : value).ToJsonString());
        }

        /// <summary>
        /// The reply shape that carries a value field, with @odata.context when the server answers
        /// as a 2020 server.
        /// </summary>
        private JsonObject Wrap(HttpContext context, string site, JsonNode value, bool withContext)
        {
            var reply = new JsonObject();
            if (Data.Is2020 && withContext)
            {
                reply["@odata.context"] = Scheme() + "//" + context.Request.Host + "/" + site + "/ChartConfigurationApi/v1/$metadata#navigation";
            }
            reply["value"] = value;
            return reply;
        }

        /// <summary>
        /// State 4 for a user without access to the site; otherwise 3, the licence refused.
        /// </summary>
        private IResult ReadSettings(HttpContext context, string site, string user)
        {
            bool hasAccess = user == "" || Data.Users.Any(u => u.Name == user && u.HasAccess);
            string root = Scheme() + "//" + context.Request.Host + "/" + site;
            var message = new JsonObject
            {
                ["ClientUrl"] = root,
                ["NavigationApiUrl"] = root + "/ChartConfigurationApi/v1",
                ["LocalizationApiUrl"] = root + "/Setting/Languages",
                ["MobileAccessApiUrl"] = root + "/api",
                ["IsReadonly"] = true,
                ["VirtualApplicationName"] = site,
                ["LocaleId"] = 1033,
                ["DefaultLocaleId"] = 1033,
                ["UserId"] = user,
                ["WebsiteTitle"] = site,
                ["AllowAnonymousAccess"] = Data.AllowAnonymousAccess
            };
            return Json(new JsonObject { ["State"] = hasAccess ? 3 : 4, ["Message"] = message }.ToJsonString());
        }

        private IResult Token(IFormCollection form)
        {
            string name = form["username"];
            if (!Data.Users.Any(u => u.Name == name && u.Password == form["password"]))
            {
                return Results.Json(new { error = "invalid_grant", error_description = "The user name or password is incorrect." }, statusCode: 400);
            }
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = name;
            return Results.Json(new { access_token = token, expires_in = 3600, token_type = "Bearer" });
        }

        private string Scheme()
        {
            return httpsOn ? "https:" : "http:";
        }

        private static IResult Json(string json)
        {
            return Results.Text(json, "application/json");
        }
    }
}
