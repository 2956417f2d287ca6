/*
 * Runs one of three Sul requests, chosen by the inputs. HQ builds the client around itself, adds
 * the platform option when pO.S() is true and attaches itself through mx. It then calls Jl for a
 * username, JV for a groupname, or l() when neither is given. sL adds renamed columns to each row
 * before emitting it.
 */
using cefs;

namespace rxo220u
{
    internal class SOZ : fV, St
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
                // username takes precedence. If both a username and a groupname are given, only
                // Jl(username) runs.
                flag = pO.YF(context.kc("username"));
                if (!flag)
                {
                    this.client.Jl(context.kc("username"));
                }
                else
                {
                    flag = pO.YF(context.kc("groupname"));
                    if (!flag)
                    {
                        this.client.JV(context.kc("groupname"));
                    }
                    else
                    {
                        this.client.l();
                    }
                }
            }
            catch (SGu requestError)
            {
                // SGu errors go to SuB.m and SuB.p. Other Af errors are passed to SuB.m and
                // rethrown, which skips SuB.q.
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
            row.NI("roletype", row.MH("type"));
            row.NI("ishidden", row.MH("hidden"));
            // A basepermissions value that pO.QN matches to "FullMask" becomes "-1". Any other
            // value is copied as it is.
            row.NI("permissions", (pO.QN(row.MH("basepermissions"), "FullMask") ? "-1" : row.MH("basepermissions")));
            context.FL();
        }
    }
}
