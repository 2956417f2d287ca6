/*
 * Runs a single f() call on a new Sue client after the shared SuB.G setup and the platform option,
 * passing any exception to SuB.m and then SuB.p.
 */
using cefs;
using System;

namespace rxo220u
{
    internal class SGY : fV
    {
        public void HQ(cef context)
        {
            Sue client = new Sue(this);
            SuB.G(context, client);
            bool flag = !pO.S();
            if (!flag)
            {
                pO.rA(context, null);
                client.mQ("UsePlatformHTTPClient=true");
            }
            try
            {
                client.f();
                // SuB.q sits inside the try, so it is skipped whenever f() throws.
                SuB.q(context, client);
            }
            catch (Exception error)
            {
                SuB.m(context, client, error);
                SuB.p(context, error);
            }
        }

        public string yg()
        {
            string description = "";

            return description;
        }
    }
}
