/*
 * Builds the PowerShell script text that PSManager runs against the Lync management shell. This
 * covers pool, certificate and certificate-authority queries, creation of the trusted application
 * pool and application, file exports and registry flags. Every method only returns a string,
 * except CreateCsTrustedApplication, which probes local TCP listeners to choose a port. That port
 * is kept in static state and SaveConfigurationFileCommand later writes it into the configuration
 * file, so the two agree only when CreateCsTrustedApplication is built first. Values from callers
 * are embedded through QuoteArgument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace CMPrepare.Classes
{
    class ScriptProvider
    {
        /// <summary>
        /// Static and shared across calls; it holds the port CreateCsTrustedApplication last chose
        /// and starts at 61817.
        /// </summary>
        public static int ApplicationPort
        {
            get { return _applicationPort; }
            set { _applicationPort = value; }
        }
        static int _applicationPort = 61817;
        private static string QuoteArgument(string value)
        {
            // Makes a single-quoted PowerShell literal, where nothing is expanded and only a
            // doubled quote has meaning: O'Neil becomes 'O''Neil', and null becomes ''.
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }
        internal static string GetExecutionPolicyCommand()
        {
            return "Get-ExecutionPolicy";
        }
        internal static string GetLyncModuleCommand()
        {
            return "Lync";
        }
        internal static string GetLyncModule2010Command()
        {
            return @"${Env:ProgramFiles}\common files\Microsoft Lync Server 2010\Modules\Lync";
        }
        internal static string GetLyncModule2013Command()
        {
            return @"${Env:ProgramFiles}\common files\Microsoft Lync Server 2013\Modules\Lync";
        }
        internal static string GetPoolsCommand()
        {
            return "Get-CsService | Where-Object {$_.Role -eq \"Registrar\"}";
        }

        internal static string GetCertificates()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("$ComputerFqdn =[System.Net.Dns]::GetHostByName(($env:computerName)).HostName;");
            sb.Append("$store = New-Object System.Security.Cryptography.X509Certificates.X509Store(\"My\",\"LocalMachine\");");
            sb.Append("$store.Open(\"ReadOnly\");");
            // The friendly name is the host FQDN followed by " Pool", the same name
            // RequestCertificate gives new certificates, so a certificate requested there is found
            // here.
            sb.Append("$store.Certificates | Where-Object {$_.Friendlyname -eq \"$ComputerFqdn Pool\"} ;");
            return sb.ToString();
        }
        internal static string GetCertificateAuthorities()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(" $domain = ([System.DirectoryServices.ActiveDirectory.Domain]::GetCurrentDomain()).Name;");
            // Turns the DNS domain into an LDAP suffix, so corp.example.com becomes DC=corp,
            // DC=example, DC=com; the C# escape leaves \. so the regex matches literal dots.
            sb.Append("$domain = \"DC=\" + $domain -replace '\\.', \", DC=\";");
            sb.Append("$CA = [ADSI]\"LDAP://CN=Enrollment Services, CN=Public Key Services, CN=Services, CN=Configuration, $domain\";");
            // Each child of the Enrollment Services container yields one string of the form
            // host\name, for example ca01.corp.example.com\Issuing, built from its DNSHostName and
            // Name.
            sb.Append("$CAs = $CA.psBase.Children | %{ ");
            sb.Append("$current = \"\" | Select CAName, Computer ;");
            sb.Append("$aa =  $_ | %{$_.DNSHostName} ;");
            sb.Append("$aa += \"\\\" ;");
            sb.Append("$aa += $_ | %{$_.Name} ;");
            sb.Append("$aa");
            sb.Append("};");
            sb.Append("$CAs ");
            return sb.ToString();
        }
        internal static string GetComputerFqdn()
        {
            return "[System.Net.Dns]::GetHostByName(($env:computerName)).HostName";
        }
        internal static string GetCsTrustedApplicationComputerCommand()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("$ComputerFqdn =[System.Net.Dns]::GetHostByName(($env:computerName)).HostName;");
            sb.Append("Get-CsTrustedApplicationComputer -Identity $ComputerFqdn");
            return sb.ToString();
        }
        internal static string GetCsTrustedApplicationCommand(string applicationId)
        {

            // Adding an int to a string concatenates, so an applicationId of cm gives cm51817;
            // CreateCsTrustedApplication builds the same suffix, so this query finds the
            // application created there.
            var trustedApplicationId = applicationId + 51817;
            var sb = new StringBuilder();
            sb.Append("$ComputerFqdn =[System.Net.Dns]::GetHostByName(($env:computerName)).HostName;");
            sb.Append("$TrustedApplicationIdentity = \"$ComputerFqdn/urn:application:\" + " + QuoteArgument(trustedApplicationId) + " ;");
            sb.Append("Get-CSTrustedApplication -Identity $TrustedApplicationIdentity");
            return sb.ToString();
        }
        internal static string CreateCsTrustedApplicationPoolCommand(string registrar)
        {
            var sb = new StringBuilder();
            sb.Append("$ComputerFqdn =[System.Net.Dns]::GetHostByName(($env:computerName)).HostName;");
            sb.Append("$NewPoolIdentity=$ComputerFqdn;");
            // The registrar pool's Site name is resolved to its SiteId, so the new pool is placed
            // in the same site as the chosen registrar.
            sb.Append(@"$SiteName= (get-cspool -Identity " + QuoteArgument(registrar) + ").Site;");
            sb.Append(@"$Site= (get-cssite -Identity $SiteName).SiteId;");
            sb.Append(@"$TrustedApplicationComputer = New-CsTrustedApplicationPool -Identity $NewPoolIdentity -Registrar " + QuoteArgument(registrar) + " -RequiresReplication $false -Site $Site -ComputerFqdn $ComputerFqdn ;");
            // Enable-CsTopology publishes the change, and the script outputs True only when the
            // returned pool's PoolFqdn equals the local FQDN.
            sb.Append(@"Enable-CsTopology;");
            sb.Append("if($TrustedApplicationComputer.PoolFqdn -eq $NewPoolIdentity)");
            sb.Append("{$result =$true;}");
            sb.Append("else{$result = $false}");
            sb.Append("$result");
            return sb.ToString();
        }
        internal static string CreateCsTrustedApplication(string applicationId)
        {
            ApplicationPort = 61817;
                while (true)
                {
                    // Only local TCP listeners count as busy. When 61817 is taken, a random port
                    // from 55678 to 65429 is drawn (Next excludes its upper bound), and the draw
                    // repeats until a free port is found.
                    if (PortInUse(ApplicationPort))
                    {
                        var random = new Random();
                        ApplicationPort = random.Next(55678, 65430);
                    }
                    else { break; }

                }
            var trustedApplicationId = applicationId + 51817;
            var sb = new StringBuilder();
            sb.Append("$ComputerFqdn =[System.Net.Dns]::GetHostByName(($env:computerName)).HostName;");
            sb.Append("$NewPoolIdentity=$ComputerFqdn;");
            // The pool FQDN is the local host's FQDN, which matches the pool that
            // CreateCsTrustedApplicationPoolCommand creates; the port is written as a bare number.
            sb.Append("New-CSTrustedApplication –ApplicationId "+QuoteArgument(trustedApplicationId)+" -TrustedApplicationPoolFqdn $NewPoolIdentity -Port "+ ApplicationPort + ";");
            return sb.ToString();
        }

        internal static string RequestCertificate(string certificateAuthority)
        {
            var sb = new StringBuilder();
            sb.AppendLine(@"$ComputerFqdn =[System.Net.Dns]::GetHostByName(($env:computerName)).HostName;");
            // The script outputs True for an issued certificate, a text containing the request id
            // when the CA leaves the request pending, and False otherwise.
            sb.AppendLine(@"$Cert=Request-CsCertificate -New -Type default -FriendlyName ""$ComputerFqdn Pool"" -CA "+ QuoteArgument(certificateAuthority) + @" -ComputerFQDN $ComputerFqdn");
            sb.AppendLine("if($Cert.RequestStatus -eq \"Pending\")");
            sb.AppendLine("{$requestId = $Cert.RequestId;");
            sb.AppendLine("$result =\"with request id [$requestId] is Pending,\";}");
            sb.AppendLine("elseif($Cert.Subject -ne $null)");
            sb.AppendLine("{$result =\"True\";}");
            sb.AppendLine("else{$result =\"False\";}");
            sb.AppendLine("$result");
            return sb.ToString();
        }
        internal static string SaveConfigurationFileCommand(string computerFqdn, string gruu, string  certificateName, string pool,string trustedApplicationIdentity,string trustedApplicationPoolIdentity,string filePath)
        {
            var configurationFileBuilder = new StringBuilder();
            configurationFileBuilder.AppendLine(@"<?xml version=""1.0"" encoding=""utf-8""?>");
             // A zero port falls back to 51817; otherwise RegistrarPort gets whatever
             // ApplicationPort last held, which is 61817 by default.
             if (_applicationPort == 0)
            {
                _applicationPort = 51817;
            }
            configurationFileBuilder.AppendLine("<configuration>");
            configurationFileBuilder.AppendLine("<appSettings>");
            configurationFileBuilder.AppendLine(@"<add key=""TrustedAppComputerFQDN"" value="""+ computerFqdn +@""" />");
            // TrustedAppPort is always written as 51817, whatever port was chosen.
            configurationFileBuilder.AppendLine(@"<add key=""TrustedAppPort"" value=""51817"" />");
            configurationFileBuilder.AppendLine(@"<add key=""TrustedAppComputerGRUU"" value=""" + gruu + @""" />");
            configurationFileBuilder.AppendLine(@"<add key=""CertificateFriendlyName"" value=""" + certificateName + @""" />");
            configurationFileBuilder.AppendLine(@"<add key=""RegistrarFQDN"" value=""" + pool + @""" />");
            configurationFileBuilder.AppendLine(@"<add key=""RegistrarPort"" value=""" + _applicationPort + @""" />");
            configurationFileBuilder.AppendLine(@"<add key=""TrustedApplicationIdentity"" value=""" + trustedApplicationIdentity + @""" />");
            configurationFileBuilder.AppendLine(@"<add key=""TrustedApplicationEndPointIdentity"" value=""" + trustedApplicationPoolIdentity + @""" />");
          
            configurationFileBuilder.AppendLine("</appSettings>");
            configurationFileBuilder.AppendLine("</configuration>");

            var command = new StringBuilder();
            // The XML is placed in a single-quoted string, so its double quotes and angle brackets
            // need no escaping, and redirecting the string writes its text to the file.
            command.AppendLine("$result = " + QuoteArgument(configurationFileBuilder.ToString()) + ";");
            command.AppendLine("$result >" + QuoteArgument(filePath));
            return command.ToString();
        }
        internal static string SavePoolsCommand(string filePath)
        {
            var sb = new StringBuilder();
            // Writes the PoolFqdn of every registrar service to the file, one per line.
            sb.Append("$AllPools = (Get-CsService | Where-Object {$_.Role -eq \"Registrar\"}).PoolFqdn;");
            sb.Append("$AllPools >" + QuoteArgument(filePath));
            return sb.ToString();
        }
        internal static string SaveFrontEndsDataCommand(string filePath)
        {
            var sb = new StringBuilder();
            // Runs Get-CsComputer for each registrar pool and writes the whole formatted computer
            // objects, not just their names.
            sb.Append(@"$AllLyncPoolsData=((Get-CsService | Where-Object {$_.Role -eq ""Registrar""}).PoolFqdn) |ForEach-Object {(Get-CsComputer -Pool $_) };");
            sb.Append("$AllLyncPoolsData >" + QuoteArgument(filePath));
            return sb.ToString();
        }
        internal static string SaveFrontEndsMachineCommand(string pool, string filePath)
        {
            var sb = new StringBuilder();
            sb.Append("$AllFrontEnds = (Get-CsComputer -Pool " + QuoteArgument(pool) + ").Fqdn;");
            sb.Append("$AllFrontEnds >" + QuoteArgument(filePath));
            return sb.ToString();
        }
        internal static string SetSuccessRegistry()
        {
            // Stores the string 1 under PrepareSuccess in the product's key in the 32-bit registry
            // view; Set-ItemProperty needs that key to exist already.
            return "set-itemproperty -Path \"HKLM:SOFTWARE\\Wow6432Node\\Obmevel\\CM Configuration\" -Name \"PrepareSuccess\" -value \"1\"";
        }
        internal static string SetIsOnlineOnlyRegistry(bool isOnlineOnly)
        {
            return isOnlineOnly ? "set-itemproperty -Path \"HKLM:SOFTWARE\\Wow6432Node\\Obmevel\\CM Configuration\" -Name \"IsOnlineOnly\" -value \"1\"" : "set-itemproperty -Path \"HKLM:SOFTWARE\\Wow6432Node\\Obmevel\\CM Configuration\" -Name \"IsOnlineOnly\" -value \"0\"";
        }
        internal static string GetTopologyScript()
        {
            var sb = new StringBuilder();

            sb.Append("$AllFinalResult = @();");
            sb.Append("$lyncVersion = Get-CsServerVersion;");
            // The version is matched by substring, so any text that contains neither Lync Server
            // 2013 nor Lync Server 2010 is labelled OCS.
            sb.Append("if($lyncVersion.contains(\"Lync Server 2013\")){$version = \"Lync Server 2013\";}");
            sb.Append("elseif($lyncVersion.contains(\"Lync Server 2010\")){$version = \"Lync Server 2010\";}");
            sb.Append("else{$version = \"OCS\";}");
            sb.Append("$SipDomainDefault = Get-CsSipDomain | Where-Object {$_.IsDefault -eq $True};");
            sb.Append("$UserServices = Get-CsService -UserServer;");
            sb.Append("ForEach ($Service in $UserServices){");
            sb.Append("$Pool = Get-CsPool -Identity $Service.PoolFqdn;");
            sb.Append("$AllPoolFrontEndMachine = $Pool.Computers;");
            sb.Append("$testUserDataBase =  $Service.UserDatabase; ");
            // Only services whose UserDatabase contains a colon are reported. A pool is typed
            // Standard when the part after the colon in its identity matches that part of its
            // database, as with UserServer:fe01.corp and UserDatabase:fe01.corp, and Enterprise
            // otherwise.
            sb.Append("if($testUserDataBase -like '*:*'){");
            sb.Append("If ($Service.Identity.Split(\":\")[1] -like $Service.UserDatabase.Split(\":\")[1] )");
            sb.Append("{ $type = \"Standard\" }");
            sb.Append("else { $type = \"Enterprise\" }");
            // Each reported pool becomes one object with PoolName, type, version, SipDomainDefault
            // and Machines, and the script outputs them together after the loop.
            sb.Append("$FinalResult = new-object PSObject;");
            sb.Append("$FinalResult | add-member NoteProperty -Name PoolName $Service.Identity.Split(\":\")[1];");
            sb.Append(" $FinalResult | add-member NoteProperty -Name type $type;");
            sb.Append("$FinalResult | add-member NoteProperty -Name version $version;");
            sb.Append("$FinalResult | add-member NoteProperty -Name SipDomainDefault $SipDomainDefault.Identity;");
            sb.Append("$FinalResult | add-member NoteProperty -Name Machines $AllPoolFrontEndMachine;");
            sb.Append(" $AllFinalResult += $FinalResult;}}");
          
            sb.Append("$AllFinalResult");
            return sb.ToString();
        }
        internal static string SaveTopologyLogCommand(List<string> topologyLog, string filePath)
        {
            var logString = new StringBuilder();
            foreach (var log in topologyLog)
            {
                logString.AppendLine(log);
            }
            var sb = new StringBuilder();
            // Joins the entries one per line and writes them through a script block so their
            // quotes need no escaping.
            sb.Append(@"$AllLog ={" + logString + "};");
            sb.Append("$AllLog >" + QuoteArgument(filePath));
            return sb.ToString();
        }
        /// <summary>
        /// Checks rather the  machine's port it busy or not.
        /// </summary>
        /// <param name="port">The port to check.</param>
        /// <returns>True if the port is in use, False otherwise.</returns>
        public static bool PortInUse(int port)
        {
            bool inUse = false;

            // Only TCP listeners are checked, so a port in use by UDP alone counts as free.
            IPGlobalProperties ipProperties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] ipEndPoints = ipProperties.GetActiveTcpListeners();

            foreach (IPEndPoint endPoint in ipEndPoints)
            {
                if (endPoint.Port == port)
                {
                    inUse = true;
                    break;
                }
            }

            return inUse;
        }
    }
}
