/*
 * Example of the Office365PowerShell library: connects with the user and password given on the
 * command line, then lists Get-MsolDomain without and with -DomainName.
 * Usage: Office365Example.exe <user> <password> [domain]
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Office365PowerShell;

namespace Office365Example
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: Office365Example.exe <user> <password> [domain]");
                return 2;
            }
            var service = new PowerShell365Service();
            service.Connect(args[0], args[1]);
            if (!service.IsConnected)
            {
                Console.WriteLine("Connect failed: " + service.ConnectError);
                return 1;
            }
            var domains = service.Execute("Get-MsolDomain");
            Console.WriteLine("Domains: " + string.Join(", ", domains.Select(d => d.Properties["Name"].Value)));
            var name = args.Length > 2 ? args[2] : domains.Select(d => d.Properties["Name"].Value.ToString()).FirstOrDefault();
            var one = service.Execute("Get-MsolDomain", new Dictionary<string, string> { { "DomainName", name } });
            Console.WriteLine(service.IsExecuted ? "Domain " + name + ": " + string.Join(", ", one.Select(d => d.Properties["Status"].Value)) : "Failed: " + service.CommandError);
            return service.IsExecuted ? 0 : 1;
        }
    }
}
