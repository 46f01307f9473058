/*
 * Runs PowerShell script text in a runspace that is opened when the manager is constructed and
 * returns each run as a ResultSummary. RunScript reads the machine's execution policy, switches it
 * to Unrestricted for the run and then sets the original value back. The policy query and changes
 * go through Invoker, which uses a new RunspaceInvoke each time instead of the long-lived
 * runspace. The InitialSessionState that built the runspace is kept so module names can be added
 * to it and looked up. The class also lists directory group members and turns PowerShell output
 * into text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Text;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Microsoft.PowerShell;
using Microsoft.PowerShell.Commands;

namespace CMPrepare.Classes
{
    public class PSManager
    {
        /// <summary>
        /// Opened in the constructor and reused by every InvokeAndGetResult call, so variables one
        /// script sets stay visible to later scripts on the same manager; it is closed only in the
        /// finalizer.
        /// </summary>
        private Runspace _lyncRunspace;
        public PSManager()
        {
            // CreateDefault loads the standard cmdlets, and the same object is kept in
            // IniSessionState for ImportModule and IsModuleExist.
            IniSessionState = InitialSessionState.CreateDefault();
            _lyncRunspace = RunspaceFactory.CreateRunspace(IniSessionState);
            _lyncRunspace.Open();  
        }
        ~PSManager() { _lyncRunspace.Close(); }
        private InitialSessionState IniSessionState { get; set; }
        public ResultSummary RunScript(string scriptText)
        {
            var resultStatus = new ResultSummary();
            try
            {
                //get current execution policy
               var executionPolicy = GetCurrentExecutionPolicy();
                // if current execution policy is not 'Unrestricted' change it to 'Unrestricted' and then change it back after running the command 
               if (executionPolicy != ExecutionPolicy.Unrestricted)
               {
                   ChangeExecutionPolicy(ExecutionPolicy.Unrestricted);
                   resultStatus = InvokeAndGetResult(scriptText);
                   // This still runs when the script fails, because InvokeAndGetResult catches its
                   // own exceptions and returns a failed summary; only an exception from the
                   // policy calls themselves skips the restore and goes to the catch below.
                   ChangeExecutionPolicy(executionPolicy); 
               }
               else
               {
                   resultStatus = InvokeAndGetResult(scriptText);
               }
                return resultStatus;
            }
            catch (Exception e)
            {
                // Reached when reading or changing the policy throws; Result is set to an empty
                // collection so callers can enumerate it without a null check.
                resultStatus.IsSuccess = false;
                resultStatus.ErrorMessage = e.Message;
                resultStatus.Result = new Collection<PSObject>();
                return resultStatus;
            }
        }
        public ExecutionPolicy GetCurrentExecutionPolicy()
        {
            var resultof = Invoker(ScriptProvider.GetExecutionPolicyCommand());
            // The cast expects Get-ExecutionPolicy to return an ExecutionPolicy as its base
            // object; an empty result yields the enum's default value, and a failed cast throws to
            // RunScript's catch.
            return resultof.Select(psObject => (ExecutionPolicy) psObject.BaseObject).FirstOrDefault();
        }
        public bool ImportModule(string moduleName)
        {
            // Returns true at once when the name is already listed, so repeated calls add no
            // duplicate entry.
            if (IsModuleExist(moduleName))
                return true;
           
            // The runspace is already open, so the module is imported into it, and the name is
            // listed only when that import succeeds.
            if (RunScript("Import-Module \"" + moduleName + "\"").IsSuccess)
                IniSessionState.ImportPSModule(new [] { moduleName });
            // The lookup compares against the exact string passed in, so a module given as a path,
            // such as the one from GetLyncModule2010Command, must be passed the same way each time
            // to be found.
            return IsModuleExist(moduleName);
        }
        public bool IsModuleExist(string moduleName)
        {
            // C# string equality is ordinal and case-sensitive, so Lync and lync count as
            // different modules.
            return IniSessionState.Modules.Any(c => c.Name == moduleName);
        }
        /// <summary>
        /// By default, powerShell wouldn't run scripts.
        /// first run this method and Set it to Unrestricted
        /// Execution policy helpful link= http://technet.microsoft.com/en-us/library/ee176949.aspx
        /// </summary>
        public void ChangeExecutionPolicy(ExecutionPolicy policy)
        {
            // Each case sends a literal Set-ExecutionPolicy command through Invoker; any value
            // outside the six handled names throws.
            switch (policy)
            {
                case ExecutionPolicy.Unrestricted:
                    Invoker("Set-ExecutionPolicy Unrestricted");
                    break;
                case ExecutionPolicy.RemoteSigned:
                    Invoker("Set-ExecutionPolicy RemoteSigned");
                    break;
                case ExecutionPolicy.AllSigned:
                    Invoker("Set-ExecutionPolicy AllSigned");
                    break;
                case ExecutionPolicy.Restricted:
                    Invoker("Set-ExecutionPolicy Restricted");
                    break;
                case ExecutionPolicy.Bypass:
                    Invoker("Set-ExecutionPolicy Bypass");
                    break;
                case ExecutionPolicy.Undefined:
                    Invoker("Set-ExecutionPolicy Undefined");
                    break;
                default:
                    throw new ArgumentOutOfRangeException("policy");
            }
        }

      
        /// <summary>
        /// Gets all the users listed in a group.
        /// </summary>
        /// <param name="domain">The domain the group is in.</param>
        /// <param name="group">The AD group to list users of.</param>
        /// <returns>IEnumerable of user names that are members of the group.</returns>
        public IEnumerable<string> GetUsersInGroup(string domain, string group)
        {
            //Create the context for domains other than the system's
            var userNames = new List<string>();
            // FindByIdentity on the next line returns null when the domain has no group with that
            // name.
            var userContext = new PrincipalContext(ContextType.Domain, domain);
            GroupPrincipal groupPrincipal = GroupPrincipal.FindByIdentity(userContext, IdentityType.Name, group);

            if (groupPrincipal != null)
            {
                // GetMembers(true) expands nested groups recursively, so users reached through
                // subgroups are included; a member with no user principal name adds a null entry.
                userNames.AddRange(groupPrincipal.GetMembers(true).Select(p => p.UserPrincipalName));

                //clean up
                groupPrincipal.Dispose();
                userContext.Dispose();
            }
            else
            {
                userContext.Dispose();
                Console.WriteLine("\nWe did not find that group in that domain, perhaps the group resides in a different domain?");
            }

            // Never null: the list is empty when the group was not found or has no members.
            return userNames;
        }
        private ResultSummary  InvokeAndGetResult(string scriptText)
        {
            var resultStatus = new ResultSummary();
            try
            {
                // A new pipeline is created on each call because a pipeline can be invoked only
                // once; the runspace underneath is shared, and the pipeline is disposed after it.
                using (var pipeline = _lyncRunspace.CreatePipeline())
                {
                    pipeline.Commands.AddScript(scriptText);
                    var invokeResult = pipeline.Invoke();
                    // Success is set first and cleared if any non-terminating error was written, while
                    // Invoke's output is kept in Result either way, so a failed summary can still
                    // carry objects.
                    resultStatus.IsSuccess = true;
                    while (!pipeline.Error.EndOfPipeline)
                    {
                        resultStatus.IsSuccess = false;
                        resultStatus.ErrorMessage =  pipeline.Error.Read().ToString();
                        LogError(resultStatus.ErrorMessage);
                    }
                    resultStatus.Result = invokeResult;
                    return resultStatus;
                }
            }
            catch (Exception e)
            {
                // Terminating script errors arrive here as exceptions and give an empty Result.
                resultStatus.IsSuccess = false;
                resultStatus.ErrorMessage = e.Message;
                resultStatus.Result = new Collection<PSObject>();
                return resultStatus;
            }
        }
        private Collection<PSObject> Invoker(string exepolicy)
        {
            // RunspaceInvoke creates its own runspace, so policy commands run outside
            // _lyncRunspace, and the using block disposes it after every command.
            using (RunspaceInvoke invoker = new RunspaceInvoke())
            {
                return invoker.Invoke(exepolicy);
            }
        }
        public string ConvertCollectionToString(Collection<PSObject> results)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Each object is rendered with ToString on its own line; an empty collection yields an
            // empty string.
            foreach (PSObject psObject in results)
            {
                stringBuilder.AppendLine(psObject.ToString());
            }
            return stringBuilder.ToString();
        }
        internal void LogError(string error)
        {
            // Writes the error record that the loop in InvokeAndGetResult has just read.
            Console.WriteLine(error);

        }
    }
}
