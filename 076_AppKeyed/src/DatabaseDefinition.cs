/*
 * Describes one database by name, charset and collation and keeps a list of per-user privilege
 * levels. Privileges are added and looked up by user name. Clone builds new entries into the
 * copy's own list, so adding to one list leaves the other unchanged.
 */
using System;

namespace App.Keyed
{
    internal class DatabaseDefinition
    {
        private sealed class PrivilegeEntry
        {
            public readonly string Name;
            public int Level;

            public PrivilegeEntry(string name, int level)
            {
                Name = name;
                this.Level = level;
            }
        }

        public readonly string Name;
        public readonly string Charset;
        public readonly string Collation;

        private readonly ParameterList<DatabaseDefinition.PrivilegeEntry> privileges;

        public DatabaseDefinition(string name, string charset, string collation)
        {
            Name = name;
            Charset = charset;
            Collation = collation;
            privileges = new ParameterList<DatabaseDefinition.PrivilegeEntry>();
        }

        public void AddPrivilege(string user, int level)
        {
            privileges.Add(new DatabaseDefinition.PrivilegeEntry(user, level));
        }

        /// <summary>
        /// Returns the level of the first entry whose name matches user case-insensitively. The
        /// user "%" matches the first non-null entry whatever its name. Returns 0 when nothing
        /// matches.
        /// </summary>
        public int GetPrivilegeLevel(string user)
        {
            for (int i = 0; i < privileges.GetCount(); i++)
            {
                DatabaseDefinition.PrivilegeEntry entry = privileges.GetAt(i);
                if (entry != null && (TextComparer.EqualsIgnoreCase(user, entry.Name) || user.Equals("%")))
                {
                    return entry.Level;
                }
            }
            return 0;
        }

        /// <summary>
        /// The enumerator is disposed in finally even when copying an entry fails.
        /// </summary>
        public DatabaseDefinition Clone()
        {
            DatabaseDefinition copy = new DatabaseDefinition(Name, Charset, Collation);
            ItemEnumerator<DatabaseDefinition.PrivilegeEntry> entries = privileges.GetItems();
            try
            {
                while (entries.MoveNext())
                {
                    DatabaseDefinition.PrivilegeEntry entry = entries.Current;
                    copy.privileges.Add(new DatabaseDefinition.PrivilegeEntry(entry.Name, entry.Level));
                }
            }
            finally
            {
                if (entries != null)
                {
                    ((IDisposable) entries).Dispose();
                }
            }
            return copy;
        }
    }
}
