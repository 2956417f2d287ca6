/*
 * Renames a mailbox on the server. oC rejects the call when SKh.m() returns true, stores item in
 * C, sets up a GSZ from item with SLU.N, SLU.U and 1, and then calls mJ. uQ returns the rsb:info
 * markup for mailbox, newname and success.
 */
using System;

using dlo150T;

namespace dlo150T
{
    internal class SNx : SLU, yU
    {
        public void oC(SaO item)
        {
            if (SKh.m())
            {
                throw SLp.l("MailRenameMailbox", "This operation is not supported on the GAE platform.");
            }
            this.C = item;
            GSZ operation = new GSZ(item);
            operation.g(SLU.N);
            operation.q(SLU.U);
            operation.s(1);
            operation.mJ();
        }

        public string uQ()
        {
            SID sid = new SID();
            sid.Xp("<rsb:info desc='Rename a mailbox on the server.'>");
            sid.Xp(SLU.l);
            // Like SNW, this markup omits SLU.B and declares both of its inputs as required, with
            // no default.
            sid.Xp(SLU.A);
            sid.Xp("<input name=mailbox         desc='The mailbox to be renamed.' required=true />");
            sid.Xp("<input name=newname         desc='The new name for the mailbox.' required=true />");
            sid.Xp("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
            sid.Xp("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
            sid.Xp("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");
            sid.Xp("</rsb:info>");
            string text = sid.ToString();
            return text;
        }
    }
}
