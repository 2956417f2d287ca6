/*
 * Clears the connection's cached tenant ID, applies SiG.K, and reports success as "true".
 */
using System;

namespace dxo220r
{
    internal class Siv : Jr
    {
        public string Vq()
        {
            string a = "";
            return a;
        }

        public void lj(XWG a)
        {
            // Any exception here, including a failed cast to uB, is swallowed, so success is still
            // reported.
            try
            {
                uB connection = (uB)a.nx("connection");
                connection.fI("_cached_tenantid", "");
            }
            catch (Exception)
            {
            }
            XAX props = a.kq();
            SiG.K(a, props, true);
            a.SH("success", "true");
            a.kI();
        }
    }
}
