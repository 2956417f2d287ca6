/*
 * Splits an address of the form user@server/resource into its parts. It rebuilds the bare form
 * (user@server) and the full form (bare/resource), filling in defaults for a missing server or
 * resource. Equality and hashing use only the bare form.
 */
using System;

namespace Compression
{
    internal sealed class Jid
    {
        internal string Bare = "";
        internal string Full = "";
        internal string User = "";
        internal string Server = "";
        internal string Resource = "";

        internal Jid(string jid)
            : this(jid, "", "")
        {
        }

        internal Jid(string jid, string defaultServer)
            : this(jid, defaultServer, "")
        {
        }

        internal Jid(string jid, string defaultServer, string defaultResource)
        {
            Parse(jid, defaultServer, defaultResource);
        }

        public void Reset()
        {
            Bare = Full = User = Server = Resource = "";
        }

        /// <summary>
        /// Splits on the first slash, then on the first @ in what precedes it: "u@h/r/x" gives User
        /// "u", Server "h", Resource "r/x". A null jid throws at IndexOf.
        /// </summary>
        public void Parse(string jid, string defaultServer, string defaultResource)
        {
            int index;

            Reset();

            index = jid.IndexOf("/", StringComparison.Ordinal);
            if (index >= 0)
            {
                Resource = ArrayUtilities.Vk(jid, index + 1);
                User = ArrayUtilities.k(jid, 0, index);
            }
            else
            {
                Resource = defaultResource;
                User = jid;
            }

            index = User.IndexOf("@", StringComparison.Ordinal);
            if (index >= 0)
            {
                Server = ArrayUtilities.Vk(User, index + 1);
                User = ArrayUtilities.k(User, 0, index);
            }
            else
            {
                Server = defaultServer;
            }

            // Empty parts are left out along with their separator. "h" alone with no defaults
            // gives Bare "h", and an empty resource makes Full equal Bare.
            if (User.Length == 0)
            {
                Bare = Server;
            }
            else if (Server.Length == 0)
            {
                Bare = User;
            }
            else
            {
                Bare = User + "@" + Server;
            }

            if (Resource.Length == 0)
            {
                Full = Bare;
            }
            else
            {
                Full = Bare + "/" + Resource;
            }
        }

        /// <summary>
        /// A Jid equals another Jid or a plain string when VQ matches the bare forms, so resources
        /// are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Jid)
            {
                return ArrayUtilities.VQ(Bare, ((Jid)obj).Bare);
            }
            else if (obj is string)
            {
                return ArrayUtilities.VQ(Bare, (string)obj);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Bare);
        }
    }
}
