/*
 * Tests the connection with a one-item GET on /dbs. A "resource" tokenType uses the AccountKey
 * itself as the token; any other type signs the request with Y using the AccountKey.
 */
using System;

namespace ehp200V
{
	internal class Slv : Sda, Bx
    {
        public void rn(gMn engine)
        {
            B(engine);
            string token;
            if (dZ.Ik(S.HX("tokenType"), "resource"))
            {
                token = S.HX("AccountKey");
            }
            else
            {
                try
                {
                    token = Y("GET", "", "dbs", S.HX("AccountKey"));
                }
                catch (Exception ex) { throw SlI.U("500", dZ.AE(ex)); }
            }
            S.yT("token", token);
            S.yT("x-ms-date", csn);
            S.yT("x-ms-max-item-count", "1");
            S.yT("repeatelementxpath", "/json");
            S.yT("requesttype", "GET");
            S.yT("url", cso + "/dbs");
            g.PQ(new Sla(), S);
        }

        public string rl()
        {
            String rval = default(String);
            return rval;
        }
    }
}
