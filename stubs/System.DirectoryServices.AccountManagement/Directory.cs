/*
 * Stand-in for System.DirectoryServices.AccountManagement, which Mono does not have: only the
 * members that PSManager.GetUsersInGroup calls, over a directory data file (StandInData/Directory.xml
 * beside the program, or the file that CMPREPARE_STANDIN_DIRECTORY names) in place of Active
 * Directory: domains, their groups, and each group's users and member groups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace System.DirectoryServices.AccountManagement
{
    /// <summary>
    /// Reads domains, their groups and each group's user and nested-group members from an XML data
    /// file instead of a directory service, so that groups can be found by name and their members
    /// listed, either directly or through nested groups.
    /// </summary>
    public enum ContextType { Machine, Domain, ApplicationDirectory }

    public enum IdentityType { SamAccountName, Name, UserPrincipalName, DistinguishedName, Sid, Guid }

    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType, string name)
        {
            var path = Environment.GetEnvironmentVariable("CMPREPARE_STANDIN_DIRECTORY") ??
                       Path.Combine(Path.GetDirectoryName(new Uri(typeof(PrincipalContext).Assembly.CodeBase).LocalPath), "StandInData", "Directory.xml");
            Domain = XDocument.Load(path).Root.Elements("Domain")
                .FirstOrDefault(d => string.Equals((string)d.Attribute("Name"), name, StringComparison.OrdinalIgnoreCase));
        }
        internal XElement Domain { get; private set; }
        public void Dispose() { }
    }

    public abstract class Principal : IDisposable
    {
        public string Name { get; protected set; }
        public string UserPrincipalName { get; protected set; }
        public void Dispose() { }
    }

    public class UserPrincipal : Principal
    {
        internal UserPrincipal(string userPrincipalName) { UserPrincipalName = userPrincipalName; Name = userPrincipalName.Split('@')[0]; }
    }

    public class GroupPrincipal : Principal
    {
        private readonly XElement _group;
        private GroupPrincipal(XElement group) { _group = group; Name = (string)group.Attribute("Name"); }

        /// <summary>
        /// identityType is ignored here: the group is matched only by its Name attribute,
        /// case-insensitively, whereas the library matches by the kind of identity given.
        /// </summary>
        public static GroupPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            var group = context.Domain == null ? null : FindGroup(context.Domain, identityValue);
            return group == null ? null : new GroupPrincipal(group);
        }

        private static XElement FindGroup(XElement domain, string name)
        {
            return domain.Elements("Group").FirstOrDefault(g => string.Equals((string)g.Attribute("Name"), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The direct members, or with <paramref name="recursive"/> the users reached through nested groups too.</summary>
        public PrincipalSearchResult<Principal> GetMembers(bool recursive)
        {
            var members = new List<Principal>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { Name };
            var groups = new Queue<XElement>(new[] { _group });
            while (groups.Count > 0)
            {
                var group = groups.Dequeue();
                members.AddRange(group.Elements("User").Select(u => new UserPrincipal(u.Value)));
                foreach (var name in group.Elements("Group").Select(g => g.Value).Where(seen.Add))
                {
                    var nested = FindGroup(_group.Parent, name);
                    if (!recursive) members.Add(new GroupPrincipal(nested ?? new XElement("Group", new XAttribute("Name", name))));
                    else if (nested != null) groups.Enqueue(nested);
                }
            }
            return new PrincipalSearchResult<Principal>(members);
        }
    }

    public class PrincipalSearchResult<T> : List<T>, IDisposable
    {
        internal PrincipalSearchResult(IEnumerable<T> items) : base(items) { }
        public void Dispose() { }
    }
}
