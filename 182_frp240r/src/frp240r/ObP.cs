/*
 * Closes one statement named by O(). Dm logs the name when YTc.K holds and sends OFz(false, O()).
 * Tp queues an OFW behind a b request. Fo keeps reading while replies match U and ends on any
 * other reply type.
 */
using frp240r;
#nullable disable

#region


#endregion

namespace frp240r
{
    internal sealed class ObP : ObM<YTY>
    {
        protected internal override OFH Dm(YTY command)
        {
            OFH request;
            if (YTc.K)
            {
                YTc.n(6, command.n(), "Closing statement: " + command.O());
            }
            request = new OFz(false, command.O());
            return request;
        }

        protected internal override OFH Fo(YTY command, OFH request, OGr response)
        {
            OFH next;
            if (response.AK().W(BackendMessageType.U))
            {
                // A U reply returns OFH.R, which keeps ObM.O looping. Any other reply returns
                // null, which ends the close exchange.
                next = OFH.R;
            }
            else
            {
                next = null;
            }
            return next;
        }

        protected internal override OFH Tp(YTY command, OFH request)
        {
            OFH next;
            if (request.AK().W(FrontendMessageType.b))
            {
                next = new OFW();
            }
            else
            {
                // Any request type other than b gets the base's null, which ends the batch.
                next = base.Tp(command, request);
            }
            return next;
        }

        public override string ToString()
        {
            string name = "Close statement";
            return name;
        }
    }
}
