/*
 * Runs one of two Sul requests, chosen by whether a username input is present. HQ builds the
 * client around itself, adds the platform option when pO.S() is true, attaches itself through mx
 * and calls either Jd with the username or n(). sL adds an ownertype column to each row.
 */
using cefs;

namespace rxo220u
{
    internal class SOI : fV, St
    {

        private Sul client;

        public void HQ(cef context)
        {
            this.client = new Sul(this);
            SuB.G(context, this.client);
            bool flag = !pO.S();
            if (!flag)
            {
                pO.rA(context, null);
                this.client.mQ("UsePlatformHTTPClient=true");
            }
            try
            {
                ((SuS)this.client).mx(this);
                // Jd(username) runs only when a username is given. Otherwise n() runs with no
                // arguments.
                flag = pO.YF(context.kc("username"));
                if (!flag)
                {
                    this.client.Jd(context.kc("username"));
                }
                else
                {
                    this.client.n();
                }
            }
            catch (SGu requestError)
            {
                SuB.m(context, this.client, requestError);
                SuB.p(context, requestError);
            }
            catch (Af error)
            {
                SuB.m(context, this.client, error);
                throw;
            }
            SuB.q(context, this.client);
        }

        public string yg()
        {
            string description = "";

            return description;
        }

        public void sL(cef context)
        {
            cOA row = context.Jg();
            // ownerisuser goes through pO.QH with false as its second argument. A true result
            // writes "user" and anything else writes "group", the same two words SGl reads back as
            // its ownertype input.
            row.NI("ownertype", (pO.QH(row.MH("ownerisuser"), false) ? "user" : "group"));
            context.FL();
        }
    }

}
