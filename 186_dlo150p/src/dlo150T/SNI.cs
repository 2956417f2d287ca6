/*
 * Sets IMAP flags on a message. oC rejects the call when SKh.m() returns true, stores item in C,
 * sets up a GSZ from item with SLU.N, SLU.U and 1, and then calls t. uQ returns the rsb:info
 * markup for mailbox, id, flags and success.
 */
using dlo150T;

namespace dlo150T
{
    internal class SNI : SLU, yU
    {
        public void oC(SaO item)
        {
            if (SKh.m())
            {
                throw SLp.l("MailSetFlags", "This operation is not supported on the GAE platform.");
            }
            this.C = item;
            GSZ operation = new GSZ(item);
            operation.g(SLU.N);
            operation.q(SLU.U);
            operation.s(1);
            operation.t();
        }

        public string uQ()
        {
            SID sid = new SID();
            sid.Xp("<rsb:info desc='Sets the specified flags to the specified messages.'>");
            sid.Xp(SLU.A);
            sid.Xp(SLU.B);
            // Here SML.y("imap") and the ssl namespace come after SLU.B, while SNE places them
            // before it.
            sid.Xp(SML.y("imap"));
            sid.Xp("<ns prefix='ssl' name='http://www.feedhub.example/ns?ssl/' />");
            sid.Xp("<input name=mailbox         desc='The Gmail mailbox where the message is located.' default='Inbox' required=true />");
            sid.Xp("<input name=id              desc='The message ID to operate on.' required=true />");
            // In C# source the doubled backslash is a single character, so the default the markup
            // carries is \Seen.
            sid.Xp("<input name=flags           desc='Sets the specified flags to the message specified by message set. (e.g., \\Seen, \\Deleted, \\Draft)' required=true default='\\Seen' />");
            sid.Xp("<output name=success        desc='Whether or not the operation was successful.' />");
            sid.Xp("</rsb:info>");
            string text = sid.ToString();
            return text;
        }
        private static string ActionName = "setflags";
    }
}
