/*
 * Runs the Lync preparation scripts from ScriptProvider through PSManager and checks their output,
 * success flags, error text and the files they write. xUnit builds a new instance for each test,
 * so every test starts from its own state folder from StandIn.NewState. Tests that create
 * something first check that it is absent and then that it is found afterwards.
 */
using System.IO;
using System.Linq;
using CMPrepare.Classes;
using Xunit;

namespace CMPrepare.Tests
{
    public class LyncTests
    {
        private readonly PSManager _manager;
        private readonly string _state;

        public LyncTests()
        {
            _state = StandIn.NewState();
            _manager = new PSManager();
        }

        /// <summary>
        /// Fails the test with the script's own error message when it does not succeed, then
        /// returns the output as one trimmed string.
        /// </summary>
        private string Text(string script)
        {
            var result = _manager.RunScript(script);
            Assert.True(result.IsSuccess, result.ErrorMessage);
            return _manager.ConvertCollectionToString(result.Result).Trim();
        }

        [Fact]
        public void TopologyTypesPoolsAndNamesVersion()
        {
            // Keyed by PoolName, so two pools with the same name would make ToDictionary throw.
            var pools = _manager.RunScript(ScriptProvider.GetTopologyScript()).Result.ToDictionary(p => p.Properties["PoolName"].Value);
            Assert.Equal("Standard", pools["std.ad.fabrikam.com"].Properties["type"].Value);
            Assert.Equal("Enterprise", pools["ee.ad.fabrikam.com"].Properties["type"].Value);
            Assert.Equal("Lync Server 2010", pools["ee.ad.fabrikam.com"].Properties["version"].Value);
            Assert.Equal("fabrikam.com", pools["ee.ad.fabrikam.com"].Properties["SipDomainDefault"].Value);
            // Machines comes back as an object array, so it is compared item by item with object
            // values.
            Assert.Equal(new object[] { "a.ad.fabrikam.com", "b.ad.fabrikam.com" }, pools["ee.ad.fabrikam.com"].Properties["Machines"].Value);
        }

        [Fact]
        public void TrustedApplicationPoolAndApplicationAreCreatedThenFound()
        {
            // Before any pool exists, looking up the trusted application computer fails.
            Assert.False(_manager.RunScript(ScriptProvider.GetCsTrustedApplicationComputerCommand()).IsSuccess);
            var unknown = _manager.RunScript(ScriptProvider.CreateCsTrustedApplicationPoolCommand("nowhere.ad.fabrikam.com"));
            Assert.False(unknown.IsSuccess);
            // A failed run still carries the script's output, here the single value "False".
            Assert.Equal("False", unknown.Result.Single().ToString());

            Assert.Equal("True", Text(ScriptProvider.CreateCsTrustedApplicationPoolCommand("ee.ad.fabrikam.com")));
            var fqdn = Text(ScriptProvider.GetComputerFqdn());
            // The new pool is the local computer's FQDN, the same text the script for the computer
            // name prints.
            Assert.Equal(fqdn, _manager.RunScript(ScriptProvider.GetCsTrustedApplicationComputerCommand()).Result.Single().Properties["Pool"].Value);

            Assert.Empty(_manager.RunScript(ScriptProvider.GetCsTrustedApplicationCommand("cm")).Result);
            Assert.True(_manager.RunScript(ScriptProvider.CreateCsTrustedApplication("cm")).IsSuccess);
            var application = _manager.RunScript(ScriptProvider.GetCsTrustedApplicationCommand("cm")).Result.Single();
            Assert.Equal(fqdn + "/urn:application:cm51817", application.Properties["Identity"].Value);
            Assert.Equal(ScriptProvider.ApplicationPort, application.Properties["Port"].Value);
            Assert.StartsWith("sip:" + fqdn + "@fabrikam.com;gruu", (string)application.Properties["ServiceGruu"].Value);

            // A second application on the same port fails, and its error names that port.
            var samePort = _manager.RunScript(ScriptProvider.CreateCsTrustedApplication("other"));
            Assert.Contains("Port " + ScriptProvider.ApplicationPort, samePort.ErrorMessage);
        }

        [Fact]
        public void CertificateIsRequestedFromEachAuthorityAndThenFound()
        {
            // Carriage returns are removed so the comparison holds with either line ending.
            Assert.Equal("ca.ad.fabrikam.com\\Fab CA\nhold.ad.fabrikam.com\\Hold CA", Text(ScriptProvider.GetCertificateAuthorities()).Replace("\r", ""));
            Assert.Equal("", Text(ScriptProvider.GetCertificates()));
            Assert.Equal("with request id [1] is Pending,", Text(ScriptProvider.RequestCertificate("hold.ad.fabrikam.com\\Hold CA")));
            // An authority name that the listing above does not show fails the request.
            Assert.False(_manager.RunScript(ScriptProvider.RequestCertificate("ca.ad.fabrikam.com\\Other CA")).IsSuccess);
            Assert.Equal("True", Text(ScriptProvider.RequestCertificate("ca.ad.fabrikam.com\\Fab CA")));
            var certificate = _manager.RunScript(ScriptProvider.GetCertificates()).Result.Single();
            Assert.Equal(Text(ScriptProvider.GetComputerFqdn()) + " Pool", certificate.Properties["FriendlyName"].Value);
        }

        [Fact]
        public void FilesAndRegistryFlagsAreWritten()
        {
            var folder = Directory.CreateDirectory(Path.Combine(_state, "out")).FullName;
            Text(ScriptProvider.SaveConfigurationFileCommand("app.ad.fabrikam.com", "sip:gruu", "app Pool", "ee.ad.fabrikam.com",
                "app/urn:application:cm51817", "app.ad.fabrikam.com", Path.Combine(folder, "config")));
            // Each add element becomes a key and value pair, and a repeated key would throw.
            var settings = System.Xml.Linq.XDocument.Load(Path.Combine(folder, "config")).Descendants("add")
                .ToDictionary(a => (string)a.Attribute("key"), a => (string)a.Attribute("value"));
            Assert.Equal("app.ad.fabrikam.com", settings["TrustedAppComputerFQDN"]);
            Assert.Equal("sip:gruu", settings["TrustedAppComputerGRUU"]);
            Assert.Equal("app Pool", settings["CertificateFriendlyName"]);
            Assert.Equal("ee.ad.fabrikam.com", settings["RegistrarFQDN"]);
            Assert.Equal("app/urn:application:cm51817", settings["TrustedApplicationIdentity"]);

            Text(ScriptProvider.SavePoolsCommand(Path.Combine(folder, "pools")));
            Assert.Equal(new[] { "std.ad.fabrikam.com", "ee.ad.fabrikam.com" }, File.ReadAllLines(Path.Combine(folder, "pools")));
            Text(ScriptProvider.SaveFrontEndsMachineCommand("ee.ad.fabrikam.com", Path.Combine(folder, "machines")));
            Assert.Equal(new[] { "a.ad.fabrikam.com", "b.ad.fabrikam.com" }, File.ReadAllLines(Path.Combine(folder, "machines")));
            Text(ScriptProvider.SaveFrontEndsDataCommand(Path.Combine(folder, "frontends")));
            Assert.Matches(@"b\.ad\.fabrikam\.com\s+ee\.ad\.fabrikam\.com", File.ReadAllText(Path.Combine(folder, "frontends")));
            // A pool that is not in the topology makes the machine export fail.
            Assert.False(_manager.RunScript(ScriptProvider.SaveFrontEndsMachineCommand("gone.ad.fabrikam.com", Path.Combine(folder, "none"))).IsSuccess);

            Text(ScriptProvider.SetSuccessRegistry());
            Text(ScriptProvider.SetIsOnlineOnlyRegistry(true));
            var registry = File.ReadAllText(Path.Combine(_state, "Registry.json"));
            // Either order of the two flags is accepted, with an optional comma between them,
            // since the order of properties in the JSON file is not fixed.
            Assert.Matches("\"PrepareSuccess\": \"1\",?\\s+\"IsOnlineOnly\": \"1\"|\"IsOnlineOnly\": \"1\",?\\s+\"PrepareSuccess\": \"1\"", registry);
        }
    }
}
