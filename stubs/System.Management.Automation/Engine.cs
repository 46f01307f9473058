/*
 * Stand-in for Windows PowerShell's System.Management.Automation, which Mono does not have: only
 * the members that PSManager and PowerShell365Service call. It interprets no PowerShell itself:
 * each opened Runspace keeps one real PowerShell process (pwsh) running ../bridge.ps1, and every
 * Invoke sends its script text there and reads back the output objects and error records, so
 * variables and connections stay from one call to the next as in a real runspace.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Web.Script.Serialization;
using Microsoft.PowerShell;
using Microsoft.PowerShell.Commands;

namespace Microsoft.PowerShell
{
    /// <summary>
    /// Runs PowerShell through a separate pwsh process, one for each opened runspace. Commands and
    /// pipelines are turned into script text and sent as one base64 line per call. The reply line
    /// is parsed into output objects, non-terminating error records and an optional terminating
    /// failure. Runspace.Open must run before any Invoke, because it creates the bridge that every
    /// call goes through.
    /// </summary>
    public enum ExecutionPolicy { Unrestricted = 0, RemoteSigned = 1, AllSigned = 2, Restricted = 3, Default = 3, Bypass = 4, Undefined = 5 }
}

namespace Microsoft.PowerShell.Commands
{
    public class ModuleSpecification
    {
        public ModuleSpecification(string moduleName) { Name = moduleName; }
        public string Name { get; private set; }
    }
}

namespace System.Management.Automation
{
    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }

    public class ErrorRecord
    {
        public ErrorRecord(string message) { Exception = new RuntimeException(message); }
        public Exception Exception { get; private set; }
        public override string ToString() { return Exception.Message; }
    }

    public class PSPropertyInfo
    {
        public string Name { get; internal set; }
        public object Value { get; internal set; }
    }

    public class PSMemberInfoCollection<T> : IEnumerable<T> where T : PSPropertyInfo
    {
        private readonly List<T> _members = new List<T>();
        internal void Add(T member) { _members.Add(member); }
        public T this[string name]
        {
            get { return _members.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
        public IEnumerator<T> GetEnumerator() { return _members.GetEnumerator(); }
        Collections.IEnumerator Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>One output object as the bridge describes it: its type, its text and its properties.</summary>
    public class PSObject
    {
        private readonly string _typeName;
        private readonly string _text;
        private readonly object _value;

        internal PSObject(Dictionary<string, object> item)
        {
            _typeName = (string)item["type"];
            _text = (string)item["text"];
            _value = item["value"];
            Properties = new PSMemberInfoCollection<PSPropertyInfo>();
            foreach (var property in (Dictionary<string, object>)item["props"])
                Properties.Add(new PSPropertyInfo { Name = property.Key, Value = property.Value });
        }
        public PSMemberInfoCollection<PSPropertyInfo> Properties { get; private set; }
        public object BaseObject
        {
            get
            {
                // Only an ExecutionPolicy comes back as its enum. Any other object gives the plain
                // JSON value the bridge sent, or this PSObject when that value is null, whereas
                // the library gives the live .NET object.
                if (_typeName == typeof(ExecutionPolicy).FullName)
                    return Enum.Parse(typeof(ExecutionPolicy), _text);
                return _value ?? this;
            }
        }
        public override string ToString() { return _text; }
    }

    public sealed class PSCredential
    {
        private readonly SecureString _password;
        public PSCredential(string userName, SecureString password) { UserName = userName; _password = password; }
        public string UserName { get; private set; }

        internal string ToScript()
        {
            var pointer = Marshal.SecureStringToGlobalAllocUnicode(_password);
            try
            {
                return "(New-Object System.Management.Automation.PSCredential " + Bridge.Quote(UserName) +
                       ", (ConvertTo-SecureString " + Bridge.Quote(Marshal.PtrToStringUni(pointer)) + " -AsPlainText -Force))";
            }
            finally { Marshal.ZeroFreeGlobalAllocUnicode(pointer); }
        }
    }

    public class PSDataCollection<T> : List<T>
    {
        public Collection<T> ReadAll()
        {
            var all = new Collection<T>(this.ToList());
            Clear();
            return all;
        }
    }

    public class PSDataStreams
    {
        internal PSDataStreams() { Error = new PSDataCollection<ErrorRecord>(); }
        public PSDataCollection<ErrorRecord> Error { get; private set; }
    }

    public class PSCommand
    {
        internal readonly List<Command> Commands = new List<Command>();
        public PSCommand AddCommand(Command command) { Commands.Add(command); return this; }
        public void Clear() { Commands.Clear(); }
    }

    public sealed class PowerShell : IDisposable
    {
        private PowerShell() { Commands = new PSCommand(); Streams = new PSDataStreams(); }
        public static PowerShell Create() { return new PowerShell(); }
        public Runspace Runspace { get; set; }
        public PSCommand Commands { get; private set; }
        public PSDataStreams Streams { get; private set; }

        /// <summary>Runs the commands as one pipeline; a command that does not exist throws, as in PowerShell.</summary>
        public Collection<PSObject> Invoke()
        {
            var script = new StringBuilder();
            foreach (var command in Commands.Commands)
                script.AppendLine("$null = Get-Command " + Bridge.Quote(command.CommandText) + " -ErrorAction Stop");
            script.Append(string.Join(" | ", Commands.Commands.Select(c => c.ToScript())));
            // Runspace must be set and opened first, because this stub uses Runspace.Bridge
            // directly. In the library, a PowerShell with no runspace opens one of its own.
            return Runspace.Bridge.Invoke(script.ToString(), Streams.Error);
        }

        /// <summary>Holds nothing of its own: the runspace it was given stays open.</summary>
        public void Dispose() { }
    }

    /// <summary>Runs a command in a runspace of its own, opened here and closed on Dispose.</summary>
    public class RunspaceInvoke : IDisposable
    {
        private readonly Runspace _runspace = RunspaceFactory.CreateRunspace(InitialSessionState.CreateDefault());
        public RunspaceInvoke() { _runspace.Open(); }
        public Collection<PSObject> Invoke(string script)
        {
            var pipeline = _runspace.CreatePipeline();
            pipeline.Commands.AddScript(script);
            return pipeline.Invoke();
        }
        public void Dispose() { _runspace.Close(); }
    }

    /// <summary>The PowerShell process behind one open runspace.</summary>
    internal class Bridge
    {
        private const string ReplyMark = "@@cmp@@";
        private readonly Process _process;
        private readonly StringBuilder _standardError = new StringBuilder();

        internal Bridge()
        {
            var folder = Path.GetDirectoryName(new Uri(typeof(Bridge).Assembly.CodeBase).LocalPath);
            var start = new ProcessStartInfo(FindPwsh(), "-NoLogo -NoProfile -NonInteractive -File \"" + Path.Combine(folder, "bridge.ps1") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = new UTF8Encoding(false)
            };
            _process = Process.Start(start);
            _process.ErrorDataReceived += (sender, e) => { lock (_standardError) _standardError.AppendLine(e.Data); };
            _process.BeginErrorReadLine();
        }

        internal static string Quote(string value) { return "'" + (value ?? string.Empty).Replace("'", "''") + "'"; }

        private static string FindPwsh()
        {
            var tools = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dotnet", "tools");
            var folders = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator).Concat(new[] { tools });
            return folders.Select(f => Path.Combine(f, "pwsh")).FirstOrDefault(File.Exists) ?? "pwsh";
        }

        /// <summary>Sends a script; non-terminating errors go to <paramref name="errors"/>, a terminating one throws.</summary>
        internal Collection<PSObject> Invoke(string script, ICollection<ErrorRecord> errors)
        {
            _process.StandardInput.WriteLine(Convert.ToBase64String(Encoding.UTF8.GetBytes(script)));
            _process.StandardInput.Flush();
            string line;
            do
            {
                line = _process.StandardOutput.ReadLine();
                if (line == null)
                {
                    _process.WaitForExit();
                    lock (_standardError) throw new RuntimeException("The PowerShell process has ended: " + _standardError);
                }
            } while (!line.StartsWith(ReplyMark));
            var reply = (Dictionary<string, object>)new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.DeserializeObject(line.Substring(ReplyMark.Length));
            foreach (string error in (object[])reply["err"]) errors.Add(new ErrorRecord(error));
            if (reply["fail"] != null) throw new RuntimeException((string)reply["fail"]);
            return new Collection<PSObject>(((object[])reply["out"]).Select(o => new PSObject((Dictionary<string, object>)o)).ToList());
        }

        internal void Close()
        {
            try { _process.StandardInput.Close(); _process.WaitForExit(5000); } catch (Exception) { }
        }
    }
}

namespace System.Management.Automation.Runspaces
{
    public class InitialSessionState
    {
        private readonly List<ModuleSpecification> _modules = new List<ModuleSpecification>();
        public static InitialSessionState CreateDefault() { return new InitialSessionState(); }
        public ReadOnlyCollection<ModuleSpecification> Modules { get { return _modules.AsReadOnly(); } }
        public void ImportPSModule(string[] name) { _modules.AddRange(name.Select(n => new ModuleSpecification(n))); }
    }

    public enum RunspaceState { BeforeOpen, Opening, Opened, Closed, Closing, Broken }

    public class RunspaceStateInfo
    {
        internal RunspaceStateInfo(RunspaceState state) { State = state; }
        public RunspaceState State { get; private set; }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(InitialSessionState initialSessionState) { return new Runspace(initialSessionState); }
    }

    public class Runspace
    {
        private readonly InitialSessionState _initialSessionState;
        internal Bridge Bridge { get; private set; }

        internal Runspace(InitialSessionState initialSessionState)
        {
            _initialSessionState = initialSessionState;
            RunspaceStateInfo = new RunspaceStateInfo(RunspaceState.BeforeOpen);
        }
        public RunspaceStateInfo RunspaceStateInfo { get; private set; }

        /// <summary>Starts the PowerShell process and imports the session's modules; a missing module throws.</summary>
        public void Open()
        {
            Bridge = new Bridge();
            var imports = _initialSessionState.Modules.Select(m => "Import-Module " + Bridge.Quote(m.Name) + " -ErrorAction Stop");
            try { Bridge.Invoke(string.Join(Environment.NewLine, imports), new List<ErrorRecord>()); }
            catch (Exception) { Close(); throw; }
            RunspaceStateInfo = new RunspaceStateInfo(RunspaceState.Opened);
        }

        public void Close()
        {
            if (Bridge != null) Bridge.Close();
            RunspaceStateInfo = new RunspaceStateInfo(RunspaceState.Closed);
        }

        public Pipeline CreatePipeline() { return new Pipeline(this); }
    }

    public class Command
    {
        public Command(string command) { CommandText = command; Parameters = new CommandParameterCollection(); }
        public string CommandText { get; private set; }
        public CommandParameterCollection Parameters { get; private set; }
        internal bool IsScript { get; set; }

        internal string ToScript()
        {
            if (IsScript) return CommandText;
            return "& " + Bridge.Quote(CommandText) + string.Concat(Parameters.Select(p => " -" + p.Key + ":" + ToScript(p.Value)));
        }

        private static string ToScript(object value)
        {
            if (value is PSCredential) return ((PSCredential)value).ToScript();
            if (value is bool) return (bool)value ? "$true" : "$false";
            // Other values are sent as quoted text, so the command receives a string, whereas the
            // library passes the object itself.
            return Bridge.Quote(Convert.ToString(value));
        }
    }

    public class CommandParameterCollection : List<KeyValuePair<string, object>>
    {
        public void Add(string name, object value) { Add(new KeyValuePair<string, object>(name, value)); }
    }

    public class CommandCollection : List<Command>
    {
        public void AddScript(string scriptContents) { Add(new Command(scriptContents) { IsScript = true }); }
    }

    public class PipelineReader<T>
    {
        private readonly Queue<T> _items = new Queue<T>();
        internal void Write(T item) { _items.Enqueue(item); }
        public bool EndOfPipeline { get { return _items.Count == 0; } }
        public T Read() { return _items.Count == 0 ? default(T) : _items.Dequeue(); }
    }

    public class Pipeline : IDisposable
    {
        private readonly Runspace _runspace;
        internal Pipeline(Runspace runspace)
        {
            _runspace = runspace;
            Commands = new CommandCollection();
            Error = new PipelineReader<object>();
        }
        public CommandCollection Commands { get; private set; }
        public PipelineReader<object> Error { get; private set; }

        /// <summary>Runs the commands as one script; non-terminating errors are read from Error, a terminating one throws.</summary>
        public Collection<PSObject> Invoke()
        {
            var errors = new List<ErrorRecord>();
            try { return _runspace.Bridge.Invoke(string.Join(Environment.NewLine, Commands.Select(c => c.ToScript())), errors); }
            finally { errors.ForEach(Error.Write); }
        }

        /// <summary>Holds nothing of its own: the runspace underneath stays open.</summary>
        public void Dispose() { }
    }
}
