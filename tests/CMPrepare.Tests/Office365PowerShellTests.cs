/*
 * Exercises PowerShell365Service against data prepared by StandIn.NewState. Each test connects
 * with a user name and password, then runs a cmdlet either with or without a parameter dictionary,
 * and reads each result's values through its Properties. Success and failure come back as flags
 * and text, not exceptions: Connect sets IsConnected and ConnectError, and Execute sets IsExecuted
 * and CommandError. So each assertion checks the flag right after the call that set it.
 */
using System.Collections.Generic;
using System.Linq;
using Office365PowerShell;
using Xunit;

namespace CMPrepare.Tests
{
    public class Office365PowerShellTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts with reset environment
        /// variables and its own empty state folder.
        /// </summary>
        public Office365PowerShellTests() { StandIn.NewState(); }

        [Fact]
        public void ConnectsAndRunsCommandsWithAndWithoutParameters()
        {
            var service = new PowerShell365Service();
            service.Connect("it@fabrikam.onmicrosoft.com", "Fab-2025");
            Assert.True(service.IsConnected, service.ConnectError);

            var all = service.Execute("Get-MsolDomain");
            Assert.True(service.IsExecuted, service.CommandError);
            Assert.Equal(new[] { "fabrikam.com", "fabrikam.net" }, all.Select(d => d.Properties["Name"].Value));

            var one = service.Execute("Get-MsolDomain", new Dictionary<string, string> { { "DomainName", "fabrikam.net" } });
            Assert.Equal("fabrikam.net", Assert.Single(one).Properties["Name"].Value);

            // A domain name that the tenant data lacks makes Execute fail, and the requested name
            // is included in CommandError.
            service.Execute("Get-MsolDomain", new Dictionary<string, string> { { "DomainName", "contoso.com" } });
            Assert.False(service.IsExecuted);
            Assert.Contains("contoso.com", service.CommandError);

            service.Execute("Get-MsolNothing");
            Assert.False(service.IsExecuted);
            Assert.Contains("The term 'Get-MsolNothing' is not recognized", service.CommandError);
        }

        [Fact]
        public void WrongPasswordLeavesServiceUnconnected()
        {
            var service = new PowerShell365Service();
            service.Connect("it@fabrikam.onmicrosoft.com", "wrong");
            Assert.False(service.IsConnected);
            Assert.Contains("Bad username or password", service.ConnectError);

            // After a failed Connect, Execute returns an empty collection and leaves IsExecuted
            // false instead of throwing.
            Assert.Empty(service.Execute("Get-MsolDomain"));
            Assert.False(service.IsExecuted);
        }

        [Fact]
        public void MissingModuleFailsToConnect()
        {
            // This constructor overload takes the module names to load, and an unknown name makes
            // Connect fail with that name in ConnectError.
            var service = new PowerShell365Service(new[] { "NoSuchModule" });
            service.Connect("it@fabrikam.onmicrosoft.com", "Fab-2025");
            Assert.False(service.IsConnected);
            Assert.Contains("NoSuchModule", service.ConnectError);
        }
    }
}
