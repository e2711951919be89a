/*
 * Calls the ServiceTools parsers directly on hand-written JSON replies, with no phone or server,
 * and checks both their results and the flags they set on the static Constants. Dispose puts
 * IsAuthenticated, UseAIM and IsHttpsValue back to true, false and false after every test, since
 * GetToken and GetClientId change them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PrisaTec.CommonLibrary;
using PRISATEC.CommonLibrary.Service;
using PRISATEC.CommonLibrary.Utility;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrisaTec.Tests
{
    /// <summary>
    /// The library's reply parsers, one group per rule. Constants is static, so what a test sets
    /// is put back.
    /// </summary>
    public class ServiceToolsTests : IDisposable
    {
        public void Dispose()
        {
            Constants.IsAuthenticated = true;
            Constants.UseAIM = false;
            Constants.IsHttpsValue = false;
        }

        [Fact]
        public void ParametersToString_JoinsPairsAndThrowsOnNone()
        {
            var parameters = new Dictionary<string, string> { { "id", "0" }, { "lang", "1033" } };

            // Pairs are joined as key=value with & between them. An empty dictionary throws
            // ArgumentOutOfRangeException rather than giving an empty string.
            Assert.Equal("id=0&lang=1033", ServiceTools.ParametersToString(parameters));
            Assert.Throws<ArgumentOutOfRangeException>(() => ServiceTools.ParametersToString(new Dictionary<string, string>()));
        }

        [Fact]
        public void GetToken_GivesTheAccessTokenOrClearsIsAuthenticated()
        {
            // A reply with access_token gives that token and leaves IsAuthenticated true.
            Assert.Equal("abc", ServiceTools.GetToken("{\"access_token\":\"abc\",\"expires_in\":3600,\"token_type\":\"Bearer\"}"));
            Assert.True(Constants.IsAuthenticated);

            Assert.Null(ServiceTools.GetToken(""));

            // An error reply with no token gives null and sets IsAuthenticated false; the empty
            // reply above also gives null.
            Assert.Null(ServiceTools.GetToken("{\"error\":\"invalid_grant\"}"));
            Assert.False(Constants.IsAuthenticated);
        }

        [Fact]
        public void GetClientId_SetsUseAimAndHttpsFromTheSettings()
        {
            // The scheme of Authority sets IsHttpsValue (http gives false, https true), and UseAIM
            // follows the field of that name. An empty reply gives null.
            Assert.Equal("plain", ServiceTools.GetClientId("{\"Authority\":\"http://host/identitymanager\",\"ClientId\":\"plain\",\"UseAIM\":false}"));
            Assert.False(Constants.UseAIM);
            Assert.False(Constants.IsHttpsValue);

            Assert.Equal("aim", ServiceTools.GetClientId("{\"Authority\":\"https://host/identitymanager\",\"ClientId\":\"aim\",\"UseAIM\":true}"));
            Assert.True(Constants.UseAIM);
            Assert.True(Constants.IsHttpsValue);

            Assert.Null(ServiceTools.GetClientId(""));
        }

        [Fact]
        public void TreeAndScreenReplies_AreParsedFromTheValueField()
        {
            string tree = "{\"RootNodes\":[{\"text\":\"Plant\",\"Name\":\"Plant\",\"Id\":\"1\",\"items\":[{\"text\":\"Pump\",\"Name\":\"Pump\",\"Id\":\"2\"}]}]}";

            // JsonConvert.ToString quotes and escapes the tree, so value carries it as a string
            // that GetRootNodes parses a second time. A reply with no value gives null.
            RootNodeUtility nodes = ServiceTools.GetRootNodes(new WebResponseUtility("{\"value\":" + JsonConvert.ToString(tree) + "}"));
            Assert.Equal("Pump", nodes.RootNodes[0].items[0].text);
            Assert.Null(ServiceTools.GetRootNodes(new WebResponseUtility("{}")));

            // The updated form takes the raw reply: the tree inside bare quotes, not escaped.
            RootNodeUtility quoted = ServiceTools.GetRootNodesUpdated("\"" + tree + "\"");
            Assert.Equal("Plant", quoted.RootNodes[0].Name);

            List<string> screens = ServiceTools.GetScreens(new WebResponseUtility("{\"value\":[\"Overview\",\"Alarms\"]}"));
            Assert.Equal(new[] { "Overview", "Alarms" }, screens);
        }

        [Fact]
        public void GetSymbol_ReadsTheResponseOrElseThePlainValue()
        {
            var fromResponse = ServiceTools.GetSymbol(new WebResponseUtility("{\"@odata.context\":\"ctx\",\"value\":[{\"text\":\"Home\"}]}"));
            Assert.Equal("Home", fromResponse[0].text);

            // With no response object, the plain value is parsed instead.
            var fromValue = ServiceTools.GetSymbol(null, "[{\"text\":\"Start\"}]");
            Assert.Equal("Start", fromValue[0].text);
            // A response without a value wins over the plain value, and gives nothing.
            Assert.Null(ServiceTools.GetSymbol(new WebResponseUtility("{}"), "[{\"text\":\"Start\"}]"));

            // GetSymbolR2 reads a single object: Id 9 as a number, and items as Items with one
            // empty entry.
            var home = ServiceTools.GetSymbolR2("{\"text\":\"Home\",\"Id\":9,\"items\":[{}]}");
            Assert.Equal(9, home.Id);
            Assert.Single(home.Items);
        }

        [Fact]
        public void WebResponseUtility_SplitsContextAndValueAndRejectsNonObjects()
        {
            // OdataContext and Value come from their two fields; the field named other is ignored.
            var response = new WebResponseUtility("{\"@odata.context\":\"http://host/$metadata\",\"value\":\"x\",\"other\":1}");
            Assert.Equal("http://host/$metadata", response.OdataContext);
            Assert.Equal("x", response.Value);

            // A top-level array throws JsonException or a subtype of it, which ThrowsAny accepts.
            Assert.ThrowsAny<JsonException>(() => new WebResponseUtility("[1,2]"));
        }
    }
}
