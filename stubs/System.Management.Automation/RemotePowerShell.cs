// Stand-in for System.Management.Automation (remote PowerShell), not served here for .NET Framework:
// only the types the program calls to list mailboxes through a remote Exchange shell. No such shell
// can be reached from here, so Runspace.Open throws and a pipeline never runs.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security;

namespace System.Management.Automation
{
    public sealed class PSCredential
    {
        public PSCredential(string userName, SecureString password)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; }
        public SecureString Password { get; }
    }

    public sealed class PSMemberInfo
    {
        internal PSMemberInfo(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public sealed class PSMemberInfoCollection
    {
        readonly Dictionary<string, PSMemberInfo> members = new Dictionary<string, PSMemberInfo>();

        public PSMemberInfo this[string name]
        {
            get
            {
                PSMemberInfo member;
                members.TryGetValue(name, out member);
                return member;
            }
        }
    }

    public class PSObject
    {
        /// <summary>
        /// Starts and stays empty in this stub, so every member lookup by name gives null. A real
        /// PSObject exposes the members of the object it wraps.
        /// </summary>
        public PSMemberInfoCollection Members { get; } = new PSMemberInfoCollection();
    }
}

namespace System.Management.Automation.Runspaces
{
    public enum AuthenticationMechanism
    {
        Basic,
        Kerberos
    }

    public sealed class WSManConnectionInfo
    {
        public WSManConnectionInfo(Uri uri, string shellUri, PSCredential credential)
        {
            ConnectionUri = uri ?? throw new ArgumentNullException(nameof(uri));
            ShellUri = shellUri;
            Credential = credential;
        }

        public Uri ConnectionUri { get; }
        public string ShellUri { get; }
        public PSCredential Credential { get; }
        public AuthenticationMechanism AuthenticationMechanism { get; set; }
        public bool SkipCACheck { get; set; }
        public bool SkipCNCheck { get; set; }
        public bool SkipRevocationCheck { get; set; }
        public int MaximumConnectionRedirectionCount { get; set; }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(WSManConnectionInfo connectionInfo)
        {
            return new Runspace(connectionInfo ?? throw new ArgumentNullException(nameof(connectionInfo)));
        }
    }

    public sealed class Runspace : IDisposable
    {
        internal Runspace(WSManConnectionInfo connectionInfo)
        {
            ConnectionInfo = connectionInfo;
        }

        public WSManConnectionInfo ConnectionInfo { get; }

        /// <summary>
        /// Always throws in this stub, whatever the connection settings. The real Open connects to
        /// the remote endpoint given by ConnectionInfo.
        /// </summary>
        public void Open()
        {
            throw new InvalidOperationException("Connecting to remote server " + ConnectionInfo.ConnectionUri.Host
                + " failed: no remote Exchange PowerShell can be reached from here.");
        }

        public Pipeline CreatePipeline()
        {
            return new Pipeline(this);
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }

    public sealed class Command
    {
        public Command(string command)
        {
            CommandText = command;
        }

        public string CommandText { get; }
        public CommandParameterCollection Parameters { get; } = new CommandParameterCollection();
    }

    public sealed class CommandParameterCollection : Collection<KeyValuePair<string, object>>
    {
        public void Add(string name, object value)
        {
            Add(new KeyValuePair<string, object>(name, value));
        }
    }

    public sealed class CommandCollection : Collection<Command>
    {
    }

    public sealed class Pipeline : IDisposable
    {
        internal Pipeline(Runspace runspace)
        {
            Runspace = runspace;
        }

        public Runspace Runspace { get; }
        public CommandCollection Commands { get; } = new CommandCollection();

        /// <summary>
        /// Always throws here. The real Invoke runs Commands in the runspace and returns their
        /// output objects.
        /// </summary>
        public Collection<PSObject> Invoke()
        {
            throw new InvalidOperationException("The pipeline cannot run: its runspace is not open.");
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
        }
    }
}
