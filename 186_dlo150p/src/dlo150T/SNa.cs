/*
 * Moves a message from one mailbox to another. oC rejects the call when SKh.m() returns true,
 * stores item in C, sets up a GSZ from item with SLU.N, SLU.U and 1, and then calls mH. uQ returns
 * the rsb:info markup for mailbox, id, destination and success.
 */
using System;

using dlo150T;

namespace dlo150T
{
    internal class SNa : SLU, yU
    {
        public void oC(SaO item)
        {
            if (SKh.m())
            {
                throw SLp.l("MailMove", "This operation is not supported on the GAE platform.");
            }
            this.C = item;
            GSZ operation = new GSZ(item);
            operation.g(SLU.N);
            operation.q(SLU.U);
            operation.s(1);
            operation.mH();
        }

        public string uQ()
        {
            SID sid = new SID();
            sid.Xp("<rsb:info desc='Move the specified message from mailbox to destination.'>");
            sid.Xp(SLU.l);
            sid.Xp(SLU.A);
            sid.Xp(SLU.B);
            sid.Xp("<input name=mailbox         desc='The mailbox where the message is currently located.' default='Inbox' required=true />");
            sid.Xp("<input name=id              desc='The message ID to be moved.' required=true default='1'/>");
            // mailbox and destination both default to 'Inbox', so a caller who omits both names
            // the same mailbox as source and target.
            sid.Xp("<input name=destination     desc='The mailbox where the message will be moved.' default='Inbox' required=true />");
            sid.Xp("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
            sid.Xp("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
            sid.Xp("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");
            sid.Xp("</rsb:info>");
            string text = sid.ToString();
            return text;
        }
    }
}
