/*
 * aY runs iSU's setup and then passes a new iSB and the properties to the context as ieg. xn
 * returns null and CI does nothing.
 */
using System.Data.Common;

namespace rys250J
{
    internal class iSc : iSU, AY, QiX
    {
        #region "AY"

        public string xn()
        {
            string xml = null;
            return xml;
        }

        public void aY(iej context)
        {
            i(context);
            ((ieg)context).tL(new iSB(), ebm);
        }

        #endregion
        #region "QiX"

        public void CI(iXU props)
        {
        }
        #endregion

    }
}
