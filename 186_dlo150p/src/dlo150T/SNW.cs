/*
 * Lists mailboxes that match a search pattern. oC rejects the call when SKh.m() returns true,
 * stores item in C, sets up a GSZ from item with SLU.N, SLU.U and 1, and then calls x with no
 * argument. uQ returns the rsb:info markup for searchcriteria, the subscription and name-only
 * switches, and the per-mailbox outputs.
 */
using dlo150T;

namespace dlo150T
{
    internal class SNW : SLU, yU
    {
        public void oC(SaO item)
        {
            if (SKh.m())
            {
                throw SLp.l("MailListMailboxes", "This operation is not supported on the GAE platform.");
            }
            this.C = item;
            GSZ operation = new GSZ(item);
            operation.g(SLU.N);
            operation.q(SLU.U);
            operation.s(1);
            operation.x();
        }

        public string uQ()
        {
            SID sid = new SID();
            sid.Xp("<rsb:info desc='Lists all mailboxes matching the search criteria.'>");
            sid.Xp(SLU.l);
            // SLU.B is left out of this markup, while the message-level actions such as SNO
            // include it.
            sid.Xp(SLU.A);
            sid.Xp("<input name=searchcriteria      desc='The search criteria for the mailboxes to list (ex: *, Inbox.*, Inbox).' default='*' required=true />");
            sid.Xp("<input name=subscribedonly      desc='Whether or not to only list subscribed mailboxes.' default='false' values='true,false'/>");
            // Setting outputMailboxOnly to true trades the messages, recent and flags outputs for
            // speed, so only mailbox is filled.
            sid.Xp("<input name=outputMailboxOnly   desc='Whether or not to only return the mailbox name, this will not return message count, recent message count, or flags. But is significantly faster.' default='false' values='true,false' />");
            sid.Xp("<output name=flags              desc='The mailbox flags in the current listing that matches the search criteria.'/>");
            sid.Xp("<output name=mailbox            desc='The mailbox name in the current listing that matches the search criteria.'/>");
            sid.Xp("<output name=messages           desc='The number of messages in the mailbox.'/>");
            sid.Xp("<output name=recent             desc='The number of recent messages in the mailbox.'/>");
            sid.Xp("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
            sid.Xp("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");
            sid.Xp("</rsb:info>");
            string text = sid.ToString();
            return text;
        }
    }
}
