/*
 * Runs Office 365 cmdlets through a PowerShell runspace that imports the requested modules, which
 * is MSOnline unless others are given. Connect builds a credential from the user name and
 * password, runs Connect-MsolService, and marks the service connected only when that run raises no
 * error records. Execute then hands a command name and its string parameters to an
 * Office365Command, which reuses the same PowerShell instance and runspace. Errors never reach the
 * caller as exceptions: they become text in ConnectError or CommandError, a false flag, and an
 * empty result collection. Execute returns nothing useful until a Connect call has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace Office365PowerShell
{
    public class PowerShell365Service
    {
        private Office365Command _command;

        private InitialSessionState _iss;
        private Runspace _runSpace;
        private PowerShell _powershell;                
        
        private string _connectError;
        private string _commandError;
        private bool _isConnected;
        private bool _isExecuted;

        private string _userName;
        private string _password;

        private Collection<PSObject> _results = null;
        private Collection<ErrorRecord> _errors = null;

        public PowerShell365Service()
        {
            this.Initialize(new string[] { "MSOnline" });
        }
        public PowerShell365Service(string[] modulesName)
        {
            this.Initialize(modulesName);
        }
        /// <summary>
        /// The runspace is created here but not opened; Connect opens it before its first invoke.
        /// </summary>
        private void Initialize(string[] modulesName)
        {
            _command = new Office365Command();

            _iss = InitialSessionState.CreateDefault();
        
            _iss.ImportPSModule(modulesName);

            _runSpace = RunspaceFactory.CreateRunspace(_iss);
        }
        public string ConnectError
        {
            get { return this._connectError; }
        }
        public string CommandError
        {
            get { return this._commandError; }
        }
        public bool IsConnected
        {
            get 
            { 
                return this._isConnected;
            }           
        }
        public bool IsExecuted
        {
            get { return this._isExecuted; }
        }
        /// <summary>
        /// When already connected this only clears the pipeline, so repeated calls keep the first
        /// session and ignore the new credentials.
        /// </summary>
        public void Connect(string userId, string password)
        {
            try
            {
                if (!IsConnected)
                {
                    // A failed earlier attempt leaves its PowerShell instance behind, so it is
                    // disposed before a new one is bound to the same runspace.
                    if (_powershell != null)
                        _powershell.Dispose();
                    _powershell = PowerShell.Create();

                    _powershell.Runspace = _runSpace;

                    Command powershell365Connect = new Command("Connect-MsolService");

                    // PSCredential takes a SecureString, so the plain password is copied into one
                    // character by character.
                    SecureString secureStringPassword = new SecureString();
                    foreach (char c in password)
                    {
                        secureStringPassword.AppendChar(c);
                    }

                    powershell365Connect.Parameters.Add("Credential", new PSCredential(userId, secureStringPassword));

                    _powershell.Commands.AddCommand(powershell365Connect);

                    // After a failed attempt the runspace is already open, and this check keeps
                    // the next attempt from opening it again.
                    if (_runSpace.RunspaceStateInfo.State != RunspaceState.Opened)
                        _runSpace.Open();

                    _results = _powershell.Invoke();

                    // Non-terminating errors do not throw; they land in the error stream, and
                    // their messages are joined with no separator, so errors "A" and "B" give
                    // "AB".
                    _errors = _powershell.Streams.Error.ReadAll();
                    if (_errors.Count > 0)
                    {
                        StringBuilder errorMessage = new StringBuilder();

                        foreach (var e in _errors)
                        {
                            errorMessage.Append(e.Exception.Message);
                        }

                        _connectError = errorMessage.ToString();
                        _isConnected = false;
                    }
                    else
                    {
                        _isConnected = true;
                        _userName = userId;
                        _password = password;
                    }
                }
                // Clearing here leaves an empty pipeline for the next command, although
                // Office365Command clears it again anyway.
                _powershell.Commands.Clear();
            }
            catch (Exception exception)
            {
                // Exceptions from Invoke or runspace opening end up here, and only their message
                // is kept.
                _isConnected = false;
                this._connectError = exception.Message;
            }            
        }

        public Collection<PSObject> Execute(string commandName)
        {
            return ExecuteCommand(commandName, new Dictionary<string, string>());
        }
        public Collection<PSObject> Execute(string commandName, Dictionary<string, string> parameters)
        {
            return ExecuteCommand(commandName, parameters);
        }

        /// <summary>
        /// When not connected, CommandError keeps whatever the previous call left in it. The catch
        /// below stores the full exception text rather than just the message.
        /// </summary>
        private Collection<PSObject> ExecuteCommand(string commandName, Dictionary<string, string> parameters)
        {
            try
            {
                if (IsConnected)
                {
                    // The one shared Office365Command gets a new dictionary on every call, so
                    // parameters never carry over from a previous command.
                    this._command.Parameters = parameters;
                    this._results = this._command.Execute(this._powershell, commandName);
                    this._commandError = this._command.CommandError;
                    this._isExecuted = this._command.IsExecuted;

                    // Any error record makes the result empty, even when Invoke also returned
                    // objects.
                    if (!this._isExecuted)                    
                        return new Collection<PSObject>();
                    else
                        return this._results;
                }
                else
                {
                    _isExecuted = false;
                    return new Collection<PSObject>();
                }

            }
            catch(Exception exception)
            {
               this._commandError = exception.ToString();
               this._isExecuted = false;
               return new Collection<PSObject>();
            }
        }
    }

    /// <summary>
    /// Runs a single named command on a PowerShell instance supplied by the caller; it neither
    /// opens the runspace nor checks for a connection.
    /// </summary>
    internal class Office365Command
    {
        private bool _isExecuted;
        private string _commandError;
        private Dictionary<string, string> _parameters;
        public Office365Command()
        {
            // Starts with an empty dictionary so the Count check in Execute works before any
            // caller sets Parameters.
            Parameters = new Dictionary<string, string>();
        }
        public string CommandError
        {
            get { return this._commandError; }
        }
        public bool IsExecuted
        {
            get { return this._isExecuted; }
        }
        public Dictionary<string, string> Parameters
        {
            get { return this._parameters; }
            set { this._parameters = value; }
        }

        public Collection<PSObject> Execute(PowerShell powershell, string commandName)
        {
            Collection<PSObject> results = null;
            Collection<ErrorRecord> errors = null;
            try
            {
                // The instance is shared with Connect and earlier commands, so any command still
                // queued would otherwise run in the same pipeline.
                powershell.Commands.Clear();
                
                Command command = new Command(commandName);
                if (Parameters.Count > 0)
                {
                    foreach (var parameter in Parameters)
                    {
                       // Every value is passed as a string; a duplicate key cannot occur because
                       // the source is a dictionary.
                       command.Parameters.Add(parameter.Key, parameter.Value);
                    }
                }

                powershell.Commands.AddCommand(command);

                results = powershell.Invoke();

                errors = powershell.Streams.Error.ReadAll();
                if (errors.Count > 0)
                {
                    StringBuilder errorMessage = new StringBuilder();

                    foreach (var e in errors)
                    {
                        errorMessage.Append(e.Exception.Message);
                    }

                    this._commandError = errorMessage.ToString();
                    this._isExecuted = false;
                }
                else
                {
                    // Success resets the error to null, so a message from an earlier failure is
                    // not reported again.
                    this._commandError = null;
                    this._isExecuted = true;
                }

                return results;
            }
            catch (Exception exception)
            {
                // A command name or parameter name that does not resolve makes Invoke throw, and
                // the message gets a fixed explanatory header naming the command.
                StringBuilder errorMessage = new StringBuilder();
                errorMessage.Append("The term '" + commandName + "' is not recognized for one of these reasons:\r\n");
                errorMessage.Append("1- The term '" + commandName + "' is not Valid  \r\n");
                errorMessage.Append("2- The Parameter(s) Name is Not Valid  \r\n");
                errorMessage.Append(exception.Message);

                this._commandError = errorMessage.ToString();
                this._isExecuted = false;

                // An empty collection is returned rather than null, so callers can enumerate the
                // result without checking it.
                return new Collection<PSObject>();
            }            
        } 
    }
}
