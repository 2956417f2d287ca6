/*
 * Lists the site's lists, filtered by a title mask and a list type. HQ reads mask and listtype
 * through SuB.w, with "*" and "ALL" as the third arguments. It builds a Sue client around itself,
 * always adds IncludeHidden=true, attaches itself through mx and calls G(). sL drops rows that
 * fail either filter and, for kept rows, copies source values into renamed columns before emitting
 * them.
 */
using cefs;
using System;

namespace rxo220u
{
    internal class SOf : fV, St
    {

        private Sue client;
        private string mask;
        private string listType;
        private string serverTemplate;

        public string yg()
        {
            string description = "";

            return description;
        }

        public void HQ(cef context)
        {
            this.mask = SuB.w("mask", context, "*");
            this.listType = SuB.w("listtype", context, "ALL");
            this.client = new Sue(this);
            SuB.G(context, this.client);
            bool flag = !pO.S();
            if (!flag)
            {
                pO.rA(context, null);
                this.client.mQ("UsePlatformHTTPClient=true");
            }
            // This option is added on every platform, after the optional platform option.
            this.client.mQ("IncludeHidden=true");
            try
            {
                ((SuS)this.client).mx(this);
                this.client.G();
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

        public void sL(cef context)
        {
            cOA row = context.Jg();
            // The field is overwritten for every row, so it only ever describes the current row.
            this.serverTemplate = SuB.C(row.MH("ServerTemplate"));
            // A row is skipped when pM.w rejects its title against the mask. It is also skipped
            // when listType is not exactly "ALL" and the row's template is null or differs from
            // listType. With "ALL" only the mask matters. With "T", a row survives only if its
            // template equals "T". Lowercase "all" is not treated as "ALL".
            bool skip = (!pM.w(row.MH("title"), this.mask) || !"ALL".Equals(this.listType) && (this.serverTemplate == null || !this.serverTemplate.Equals(this.listType)));
            if (!skip)
            {
                row.NI("BaseTemplate", SuB.C(row.MH("ServerTemplate")));
                row.NI("url", row.MH("DefaultViewUrl"));
                row.NI("item_deleted", row.MH("LastDeleted"));
                row.NI("item_modified", row.MH("Modified"));
                row.NI("SendToUrl", row.MH("SendToLocation"));
                row.NI("rows@next", row.MH("nextpage"));
                // Skipped rows never reach FL, so they produce no output.
                context.FL();
            }
        }


    }
}
