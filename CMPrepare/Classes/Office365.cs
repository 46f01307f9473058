/*
 * Connects to Office 365 with an administrator's credentials, runs Get-MsolDomain and turns every
 * returned domain into a DomainOnline entry that carries the user id and the Utility.Encrypt
 * result of the password. A failure to connect or to execute sets IsSuccess to false, copies the
 * service's error text into ErrorMessage and shows a stop message box before returning.
 */
using System.Collections.Generic;
using System.Linq;
using Serialize;
using System.Management.Automation;
using System.Windows.Forms;
using Office365PowerShell;

namespace CMPrepare.Classes
{
    public class Office365
    {
        /// <summary>
        /// Static, so every GetDomains call shares this one service object and its connection
        /// state.
        /// </summary>
        public static PowerShell365Service Office365Service = new PowerShell365Service();
        public static ListDomain GetDomains(string userId, string password)
         {
            // Starts out successful; only the connect and execute failure branches clear the flag.
            var allOnlineDomains = new ListDomain { IsSuccess = true };
            Office365Service.Connect(userId, password);
            if (Office365Service.IsConnected)
            {
                var domains = Office365Service.Execute("Get-MsolDomain");
                if (Office365Service.IsExecuted)
                {
                    // An account with no domains still returns IsSuccess true, with an empty list,
                    // after a warning box.
                    if (domains.Count > 0)
                    {
                        // Utility.Encrypt runs once here, and its result is copied into every
                        // entry, so all domains share the same stored password value.
                        var onlineDomainInfo = new DomainOnline()
                                                   {
                                                       UserId = userId,
                                                       Password = Utility.Encrypt(password)
                                                   };
                        allOnlineDomains.ListOnlineDomains.AddRange(from domain in domains
                                                                    select new DomainOnline()
                                                                               {
                                                                                   // Each result is expected to carry a Name property,
                                                                                   // and its value's string becomes DomainName.
                                                                                   DomainName =  domain.Properties["Name"].Value.ToString(),
                                                                                   UserId = onlineDomainInfo.UserId,
                                                                                   Password =  onlineDomainInfo.Password
                                                                               });

                    }
                    else
                    {
                        MessageBox.Show("There is no domain on this account", "Contacts Manager Online", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    allOnlineDomains.IsSuccess = false;
                    MessageBox.Show("System can't load domains", "Contacts Manager Online", MessageBoxButtons.OK,
                                    MessageBoxIcon.Stop);
                    allOnlineDomains.ErrorMessage = Office365Service.CommandError;
                }
            }
            else
            {
                allOnlineDomains.IsSuccess = false;
                MessageBox.Show(
                    "You can't connect to office365.This happened to one of the following reasons\n" +
                    "1- Check your credentials.\n" +
                    "2- You have to be in administrators group.\n" +
                    "3- You are not connected to the Internet. ", "Contacts Manager Online", MessageBoxButtons.OK,
                    MessageBoxIcon.Stop);
                allOnlineDomains.ErrorMessage = Office365Service.ConnectError;
            }
            return allOnlineDomains;
        }
    }
}
