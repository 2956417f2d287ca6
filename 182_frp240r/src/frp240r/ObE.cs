/*
 * Calls f().u() and then sends one OFM request. A YdN reply whose s() is false raises an
 * exception; otherwise it leads to command.n().AA().q(). Fo returns null on every path, so the
 * first reply ends the exchange.
 */
using frp240r;
#nullable disable

#region

using System;

#endregion

namespace frp240r
{
    internal sealed class ObE : ObM<YJz>
    {
        protected internal override OFH Fo(YJz command, OFH request, OGr response)
        {
            OFH next;
            if (response is YdN)
            {
                if (!((YdN)response).s())
                {
                    throw new System.Exception("Server declined secure connection");
                }
                command.n().AA().q();
            }
            next = null;
            return next;
        }

        protected internal override OFH Dm(YJz command)
        {
            f().u();
            OFH request = new OFM();
            return request;
        }

        public override string ToString()
        {
            string name = "Handshake with SSL";
            return name;
        }
    }
}
