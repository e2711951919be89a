using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using PrisaTec.PhoneHost;
using PrisaTec.WebServer;
using Xunit;

namespace PrisaTec.Tests
{
    /// <summary>
    /// Starts the server stand-in on this machine's ports 80 and 443 once for every test that
    /// needs it, and stops it at the end; the phone's trust piece lets https reach it.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        private readonly WebApplication app;

        public ServerFixture()
        {
            DeviceTrust.Install();
            Server = new VisualisationServer(DefaultData());
            app = Server.Build(80, 443);
            app.StartAsync().GetAwaiter().GetResult();
        }

        public VisualisationServer Server { get; }

        /// <summary>
        /// A fresh copy of the data file that the server stand-in ships with.
        /// </summary>
        public static ServerData DefaultData()
        {
            return ServerData.Load(Path.Combine(AppContext.BaseDirectory, "server.json"));
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
