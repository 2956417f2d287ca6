/*
 * Carries one entity's presence: its Jid, show and status text, priority, language, weight and the
 * listener it belongs to.
 */
using System;
using System.Data.Common;

namespace Compression
{
    internal sealed class Presence : AmqpEndpoint
    {
        internal Jid Jid = null;
        internal string Status = "";
        internal string Show = "";
        internal int Priority = 0;
        internal string Language = "";
        internal string Description = "";
        internal int Weight = 0;
        internal string DefaultStatus = "Available.";
        internal StreamListener Listener = null;

        public Presence(StreamListener client)
        {
            Language = "";
            Jid = null;
            Show = "";
            Status = "";
            Priority = 0;

            Listener = client;
        }

        public Presence()
            : this(null)
        {
        }

        /// <summary>
        /// Equality rests only on Jid, which compares bare addresses, so presences for different
        /// resources of one user are equal. A Presence can also equal a Jid directly.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Presence)
            {
                return object.Equals(Jid, ((Presence)obj).Jid);
            }
            else if (obj is Jid)
            {
                return object.Equals(Jid, obj);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return Jid != null ? Jid.GetHashCode() : 0;
        }

        /// <summary>
        /// Memberwise copy, so the clone shares the same Jid and Listener objects.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
