/*
 * Handles the extended query flow on top of Obi for a YTu command. Tp chains requests behind each
 * queued request in one of two orders, chosen by command.n().ew(). Fo adds follow-up requests from
 * replies: one OFb after a C reply is followed by a b reply when ew() holds, and one OFz(true,
 * I()) on the first b when I() is set. Te sets the suspended flag on an o reply under the
 * conditions shown, and the next DS call reads and clears it to send OFS instead of a new OFG.
 */
using frp240r;
#nullable disable

#region


#endregion

namespace frp240r
{
    internal class ObN : Obi<YTu>
    {
        /// <summary>
        /// Reads and resets in one call: the finally clears suspended after its value is returned,
        /// so a second call yields false.
        /// </summary>
        protected internal bool u()
        {
            try
            {
                return suspended;
            }
            finally
            {
                suspended = false;
            }
        }

        protected internal override OFH Dm(YTu command)
        {
            // Set on every Dm, before base.Dm, so Fo knows a closing OFz for I() is still due.
            // portalName is filled only when YTc.K holds, which is the only case in which ToString
            // shows the portal form.
            hasPortal = !cJ.vm(command.I());
            if (YTc.K)
            {
                portalName = command.I();
            }
            OFH request = base.Dm(command);
            return request;
        }

        protected internal override OFH DS(YTu command)
        {
            OFH request;
            // Obi.Dm calls this only when no message is pending. After a suspension an OFS for I()
            // is sent; otherwise a new OFG is built from k(), h() and O().
            if (!u())
            {
                request = new OFG(command.k(), command.h(), command.O());
            }
            else
            {
                request = new OFS(command.I());
            }
            return request;
        }

        protected internal override OFH Fo(YTu command, OFH request, OGr response)
        {
            if (command.n().ew())
            {
                // When ew() holds, a C reply arms parsed and the next b reply disarms it and
                // returns one OFb, so each C yields at most one extra OFb.
                if (response.AK().W(BackendMessageType.C))
                {
                    parsed = true;
                }
                else if (response.AK().W(BackendMessageType.b) && parsed)
                {
                    parsed = false;
                    return new OFb(command.I(), command.O(), command.h());
                }
            }
            // On the first b reply with I() set and no suspension, one OFz(true, I()) is returned.
            // hasPortal is cleared so the OFz is not repeated.
            if (response.AK().W(BackendMessageType.b) && hasPortal && !suspended)
            {
                hasPortal = false;
                return new OFz(true, command.I());
            }
            // C, m, o and U replies return OFH.R, a non-null value that keeps ObM.O reading. Every
            // other reply type goes to Obi.Fo.
            bool handled = response.AK().W(BackendMessageType.C) || response.AK().W(BackendMessageType.m) || response.AK().W(BackendMessageType.o) || response.AK().W(BackendMessageType.U);
            return handled ? OFH.R : base.Fo(command, request, response);
        }

        /// <summary>
        /// Each test maps the type of the request just queued to the one batched behind it. With
        /// ew() false, an l request is followed by OFb, a y by OFF(true, I()), an X by OFS and a T
        /// by OFW. With ew() true, l leads to OFF(false, O()) and y to OFS.
        /// </summary>
        protected internal override OFH Tp(YTu command, OFH request)
        {
            if (command.n().ew())
            {
                if (request.AK().W(FrontendMessageType.l))
                {
                    return new OFF(false, command.O());
                }
                if (request.AK().W(FrontendMessageType.X))
                {
                    return new OFW();
                }
                if (request.AK().W(FrontendMessageType.y))
                {
                    return new OFS(command.I());
                }
                if (request.AK().W(FrontendMessageType.T))
                {
                    return new OFW();
                }
            }
            else
            {
                if (request.AK().W(FrontendMessageType.l))
                {
                    return new OFb(command.I(), command.O(), command.h());
                }
                if (request.AK().W(FrontendMessageType.y))
                {
                    return new OFF(true, command.I());
                }
                if (request.AK().W(FrontendMessageType.X))
                {
                    return new OFS(command.I());
                }
                if (request.AK().W(FrontendMessageType.T))
                {
                    return new OFW();
                }
            }
            // This rule applies in both orders: a b request is always followed by an OFW.
            if (request.AK().W(FrontendMessageType.b))
            {
                return new OFW();
            }
            return base.Tp(command, request);
        }

        protected internal override bool Te(YTu command, OGr response)
        {
            if (response.AK().W(BackendMessageType.o))
            {
                // Suspension counts only when cJ.vm is false for I() and el() equals default(OSu).
                // In that case true is returned before Obi's handling of o runs.
                suspended = !cJ.vm(command.I()) && (command.n().el() == default(OSu));
                if (suspended)
                {
                    return true;
                }
            }
            return base.Te(command, response);
        }

        /// <summary>
        /// Reads suspended without clearing it, unlike u.
        /// </summary>
        public bool B()
        {
            bool result = suspended;
            return result;
        }

        public override string ToString()
        {
            string name = cJ.vm(portalName) ? "Run query (extended)" : ("Run query (extended, portal '" + portalName + "')");
            return name;
        }

        /// <summary>
        /// Set by a C reply and consumed by the next b reply; this is used only when ew() holds.
        /// </summary>
        private bool parsed;

        private bool suspended;

        private bool hasPortal;

        private string portalName;
    }
}
