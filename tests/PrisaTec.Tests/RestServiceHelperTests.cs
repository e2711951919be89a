/*
 * Each test gets a new instance of this class, so the constructor runs before every test and
 * Dispose after it. All the tests share one running server and the static Constants settings. The
 * "Server" collection runs them one at a time with the other classes in that collection, so each
 * test can change the server's data and those settings safely.
 */
using System;
using System.Collections.Generic;
using PrisaTec.CommonLibrary;
using PRISATEC.CommonLibrary;
using PRISATEC.CommonLibrary.Service;
using PRISATEC.CommonLibrary.Utility;
using PrisaTec.WebServer;
using Xunit;

namespace PrisaTec.Tests
{
    /// <summary>
    /// The library's calls against the server stand-in, each reply parsed by ServiceTools.
    /// </summary>
    [Collection("Server")]
    public class RestServiceHelperTests : IDisposable
    {
        private const string Navigation = "localhost/InTouchWeb/ChartConfigurationApi/v1/navigation";
        private readonly VisualisationServer server;
        private readonly RestServiceHelper helper = new RestServiceHelper();

        public RestServiceHelperTests(ServerFixture fixture)
        {
            server = fixture.Server;
            // Load a new copy of the data for each test, because tests change fields such as
            // Is2020 and AllowAnonymousAccess.
            server.Data = ServerFixture.DefaultData();
            server.Data.Screens = new List<string> { "Overview", "Alarms" };
            // The helper reads these static settings. The last test shows this by changing
            // Password to make the token request fail.
            Constants.IPAddress = "localhost";
            Constants.Website = "InTouchWeb";
            Constants.UserName = "operator";
            Constants.Password = "operator1";
        }

        public void Dispose()
        {
            // Reset the settings the tests change: GetClient turns on UseAIM and IsHttpsValue, and
            // a failed GetToken sets IsAuthenticated to false.
            Constants.IPAddress = Constants.Website = Constants.UserName = Constants.Password = "";
            Constants.IsAuthenticated = true;
            Constants.UseAIM = false;
            Constants.IsHttpsValue = false;
        }

        /// <summary>
        /// Builds the parameter dictionary that the helper calls take, with the single key "id".
        /// </summary>
        private static Dictionary<string, string> Id(string id)
        {
            return new Dictionary<string, string> { { "id", id } };
        }

        [Fact]
        public void GetData_AnswersOnlyTheRightCredentials()
        {
            server.Data.AllowAnonymousAccess = false;

            // Without SetCredential, GetData returns this message as text and does not throw.
            Assert.Equal("Please set credential first", helper.GetData(Navigation, Id("-11"), false));

            helper.SetCredential("operator", "operator1", ".");
            Assert.Equal(new[] { "Overview", "Alarms" }, ServiceTools.GetScreens(new WebResponseUtility(helper.GetData(Navigation, Id("-11"), true))));

            helper.SetCredential("operator", "wrong", ".");
            // A wrong password does not throw either: the 401 error shows up inside the returned
            // text.
            Assert.Contains("(401) Unauthorized", helper.GetData(Navigation, Id("-11"), false));
        }

        [Fact]
        public async System.Threading.Tasks.Task GetDataAsyncAndAnonymous_ReadThe2020AndOlderReplies()
        {
            server.Data.Is2020 = true;
            helper.SetCredential("operator", "operator1", "plant");
            var reply = new WebResponseUtility(await helper.GetDataAsync(Navigation, Id("0"), false));
            // The server's 2020 mode adds @odata.context to credentialed navigation replies.
            Assert.Contains("$metadata", reply.OdataContext);
            Assert.Equal("Plant", ServiceTools.GetRootNodes(reply).RootNodes[0].text);

            server.Data.Is2020 = false;
            Assert.Equal("Overview", ServiceTools.GetSymbol(null, helper.GetDataAnonymous(Navigation, Id("-9"), true))[0].text);

            server.Data.AllowAnonymousAccess = false;
            // Unlike GetData, GetDataAnonymous throws a WebException when the server refuses the
            // call.
            Assert.Throws<System.Net.WebException>(() => helper.GetDataAnonymous(Navigation, Id("-9"), false));
        }

        [Fact]
        public void GetClient_GivesTheAuthSettings()
        {
            // Besides returning the auth settings, GetClient also sets UseAIM and IsHttpsValue,
            // which is why Dispose resets them.
            Assert.Equal("oidcclient.servername", ServiceTools.GetClientId(helper.GetClient()));
            Assert.True(Constants.UseAIM);
            Assert.True(Constants.IsHttpsValue);
        }

        [Fact]
        public void GetToken_OpensTheBearerCallsOnlyForTheRightPassword()
        {
            string token = ServiceTools.GetToken(helper.GetToken());
            Assert.False(string.IsNullOrEmpty(token));

            Assert.Equal("Boiler1", ServiceTools.GetRootNodesUpdated(helper.GetHttsTree(token)).RootNodes[0].items[1].items[0].text);
            Assert.Equal("Alarms", ServiceTools.GetRootNodesUpdated(helper.GetHttpsScreens(token)).RootNodes[1].Name);
            Assert.Equal("Overview", ServiceTools.GetSymbol(null, helper.GetHttsHomeSymbol(token))[0].text);
            // When the token was not issued by the server, the call returns an empty string.
            Assert.Equal("", helper.GetHttsHomeSymbol("forged"));

            Constants.Password = "wrong";
            Assert.Null(ServiceTools.GetToken(helper.GetToken()));
            Assert.False(Constants.IsAuthenticated);
        }
    }
}
