/*
 * Opens with a single OSO request and never adds another: Tp and Fo both return null. OSO is one
 * of the types after which ObM.O returns without reading a reply.
 */
using frp240r;
#nullable disable

#region


#endregion

namespace frp240r
{
    internal sealed class ObA : ObM<YTd>
    {
        protected internal override OFH Fo(YTd command, OFH request, OGr response)
        {
            OFH next = null;
            return next;
        }

        protected internal override OFH Tp(YTd command, OFH request)
        {
            OFH next = null;
            return next;
        }

        protected internal override OFH Dm(YTd command)
        {
            OFH request = new OSO();
            return request;
        }

        public override string ToString()
        {
            string name = "Terminate session";
            return name;
        }
    }
}
