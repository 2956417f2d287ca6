/*
 * Performs a login through an FqT call. Ie collects the result rows, and U takes sessionid and
 * serverurl from the first row into m and N and sets r to an expiry in ticks. When no rows arrive,
 * all three keep their previous values, which start empty.
 */
using System;
using SelneVio.cd;
using SelneVio.co;

namespace rfo150q
{
    class Foz : oC
    {
        public string m = "";
        public string N = "";
        public string r = "";
        private FJA results = new FJA();
        public void U(FDX input, FKE settings, int timeoutMinutes)
        {
            FKX queryState = ((FDU)(input)).A();
            FDn connectionRow = queryState.c("_connection");

            ((FDU)(input)).tu(new FqT(), settings, this);

            bool isEmpty = results.J() <= 0;
            if (isEmpty == false)
            {
                FDn session = (FDn)results.k(0);

                m = session.R("sessionid");
                N = session.R("serverurl");

                isEmpty = timeoutMinutes <= 0;
                if (isEmpty == false)
                {
                    // DateTime ticks are 100 ns, so 600000000 ticks make one minute and a
                    // 10-minute timeout puts r 6000000000 ticks ahead. A zero or negative timeout
                    // makes the session expire immediately.
                    r = "" + (DateTime.Now.Ticks + 600000000L * timeoutMinutes);
                }
                else
                {
                    r = "" + DateTime.Now.Ticks;
                }
            }

            results.Clear();
        }

        public void Ie(FKE row)
        {
            FDn record = ((FKD)(row)).N();
            results.Add(record);
        }
    }
}
