/*
 * Sealed WPS subclass that hands its parent to the base with a null first argument and overrides
 * ZZ.
 */
using System.Data.Common;
using System.Data.SqlTypes;
using System.Net.Sockets;
using MSS = Microsoft.SqlServer.Server;
using COM = System.Runtime.InteropServices.ComTypes;

namespace dto230v {
    internal sealed class OOn : dto230v.WPS {
        public OOn(object parent) : base(null, parent) {}
        protected internal override WQt ZZ() {
            // Each call creates a new Oth tied to this instance, passing false.
            WQt moveToParent = (WQt) new Oth(false, this);
            return moveToParent;
        }
    }
}
