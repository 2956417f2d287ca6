/*
 * Lists users, optionally narrowed by group or role. HQ builds a Sul client around itself and runs
 * the shared setup. It adds a UserGroup and a UserRole option only for the inputs that are
 * present, attaches itself through mx and calls Y. sL then copies two row values under new column
 * names before emitting each row.
 */
using cefs;

namespace rxo220u
{
    internal class SGW : fV, St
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
                // Each filter becomes a "Name=value" client option. For example, group input
                // "Staff" adds "UserGroup=Staff". An absent input adds nothing.
                flag = pO.YF(context.kc("group"));
                if (!flag)
                {
                    this.client.mQ("UserGroup=" + context.kc("group"));
                }
                flag = pO.YF(context.kc("role"));
                if (!flag)
                {
                    this.client.mQ("UserRole=" + context.kc("role"));
                }
                ((SuS)this.client).mx(this);
                this.client.Y();
            }
            catch (SGu requestError)
            {
                // SGu errors go to SuB.m and then SuB.p. Other Af errors are passed to SuB.m and
                // rethrown. SuB.q runs only when neither catch rethrows.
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
            // isdomaingroup is always copied into isindomaingroup. securityid is copied from sid
            // only when the row has a sid value per pO.YF.
            row.NI("isindomaingroup", row.MH("isdomaingroup"));
            bool flag = pO.YF(row.MH("sid"));
            if (!flag)
            {
                row.NI("securityid", row.MH("sid"));
            }
            context.FL();
        }

    }

}
