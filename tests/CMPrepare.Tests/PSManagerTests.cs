/*
 * Checks PSManager against state reset in the constructor. Script runs return an object carrying
 * IsSuccess, ErrorMessage and Result. The same manager keeps PowerShell variables and imported
 * modules from one run to the next. One test also takes the ListDomain from Office365.GetDomains
 * and writes it to a file and reads it back through the Serialize helpers. It checks that the
 * contacts manager type and the passwords come back.
 */
using System.IO;
using CMPrepare.Classes;
using Microsoft.PowerShell;
using Serialize;
using Xunit;

namespace CMPrepare.Tests
{
    public class PSManagerTests
    {
        private readonly PSManager _manager;

        public PSManagerTests()
        {
            StandIn.NewState();
            _manager = new PSManager();
        }

        [Fact]
        public void RunScriptSwitchesPolicyForTheRunAndRestoresIt()
        {
            // The policy is RemoteSigned before the run, Get-ExecutionPolicy inside the script
            // reports Unrestricted, and RemoteSigned holds again afterwards, so RunScript changes
            // the policy only for the run.
            Assert.Equal(ExecutionPolicy.RemoteSigned, _manager.GetCurrentExecutionPolicy());
            var result = _manager.RunScript("$answer = 40 + 2; 'during'; Get-ExecutionPolicy");
            Assert.True(result.IsSuccess, result.ErrorMessage);
            // ConvertCollectionToString puts each output item on its own line, and carriage
            // returns are stripped so the check doesn't depend on the line ending.
            Assert.Equal("during\nUnrestricted\n", _manager.ConvertCollectionToString(result.Result).Replace("\r", ""));
            Assert.Equal(ExecutionPolicy.RemoteSigned, _manager.GetCurrentExecutionPolicy());
            // $answer was set by the earlier script and still evaluates to 42 (40 + 2) as an int
            // in BaseObject, so runs share one session.
            Assert.Equal(42, _manager.RunScript("$answer").Result[0].BaseObject);
        }

        [Fact]
        public void RunScriptReportsErrors()
        {
            // Write-Error doesn't stop the script, so output written before it stays in Result
            // while its text becomes ErrorMessage and IsSuccess turns false.
            var failed = _manager.RunScript("'partial'; Write-Error 'pool is gone'");
            Assert.False(failed.IsSuccess);
            Assert.Equal("pool is gone", failed.ErrorMessage);
            Assert.Equal("partial", failed.Result[0].ToString());

            // A throw ends the script with nothing in Result, the thrown text becomes the message,
            // and the policy is still restored after the failure.
            var thrown = _manager.RunScript("throw 'stopped'");
            Assert.False(thrown.IsSuccess);
            Assert.Equal("stopped", thrown.ErrorMessage);
            Assert.Empty(thrown.Result);
            Assert.Equal(ExecutionPolicy.RemoteSigned, _manager.GetCurrentExecutionPolicy());
        }

        [Fact]
        public void ImportModuleLoadsAndRecordsEachNameOnce()
        {
            Assert.False(_manager.IsModuleExist(ScriptProvider.GetLyncModule2013Command()));
            // Importing a module that is already loaded still returns true.
            Assert.True(_manager.ImportModule(ScriptProvider.GetLyncModule2013Command()));
            Assert.True(_manager.ImportModule(ScriptProvider.GetLyncModule2013Command()));
            Assert.True(_manager.IsModuleExist(ScriptProvider.GetLyncModule2013Command()));
            Assert.Equal("Lync", _manager.RunScript("(Get-Module Lync).Name").Result[0].ToString());
            // The lower-case name "lync" is not reported even though the loaded module's Name is
            // "Lync".
            Assert.False(_manager.IsModuleExist("lync"));
            // A module that can't be loaded gives false and is not recorded.
            Assert.False(_manager.ImportModule("NoSuchModule"));
            Assert.False(_manager.IsModuleExist("NoSuchModule"));
        }

        [Fact]
        public void GetUsersInGroupExpandsNestedGroups()
        {
            // Members reached through nested groups appear in the flat list of addresses.
            Assert.Equal(new[] { "ann@fabrikam.com", "bob@fabrikam.com", "cid@fabrikam.com" },
                         _manager.GetUsersInGroup("fabrikam", "RTCUniversalServerAdmins"));
            // An unknown group or domain gives an empty list rather than an error.
            Assert.Empty(_manager.GetUsersInGroup("FABRIKAM", "NoSuchGroup"));
            Assert.Empty(_manager.GetUsersInGroup("CONTOSO", "RTCUniversalServerAdmins"));
        }

        [Fact]
        public void Office365DomainsAreLoadedAndSavedWithTheirType()
        {
            var domains = Office365.GetDomains("it@fabrikam.onmicrosoft.com", "Fab-2025");
            Assert.True(domains.IsSuccess, domains.ErrorMessage);
            // CmType is set after loading so that the saved file has to carry it.
            domains.CmType = ContactsManagerType.OnlineOnly;
            string error;
            var path = Path.GetTempFileName();
            Assert.True(Serialize.Serialize.SerializeObjectToXml(path, domains, out error), error);

            var read = (ListDomain)Serialize.Serialize.DeserializeXmlToObject(path, typeof(ListDomain), out error);
            Assert.Equal(ContactsManagerType.OnlineOnly, read.CmType);
            Assert.Equal(new[] { "fabrikam.com", "fabrikam.net" }, read.ListOnlineDomains.ConvertAll(d => d.DomainName));
            // Password holds text that Utility.Decrypt turns back into the password used for
            // GetDomains, so it survives the XML round trip.
            Assert.Equal("Fab-2025", Utility.Decrypt(read.ListOnlineDomains[1].Password));
        }
    }
}
