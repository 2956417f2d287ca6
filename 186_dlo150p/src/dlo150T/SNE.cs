/*
 * Replaces the Gmail labels on a message. oC rejects the call when SKh.m() returns true, stores
 * item in C, sets up a GSZ from item with SLU.N, SLU.U and 1, and then calls w. uQ returns the
 * rsb:info markup declaring mailbox, id, labels and a success output.
 */
using dlo150T;

namespace dlo150T
{
    internal class SNE : SLU, yU
    {
        public void oC(SaO item)
        {
            if (SKh.m())
            {
                throw SLp.l("MailSetLabels", "This operation is not supported on the GAE platform.");
            }
            this.C = item;
            GSZ operation = new GSZ(item);
            operation.g(SLU.N);
            operation.q(SLU.U);
            operation.s(1);
            operation.w();
        }

        public string uQ()
        {
            SID sid = new SID();
            sid.Xp("<rsb:info desc='Set the specified labels to the specified messages.'>");
            sid.Xp(SLU.A);
            // This markup leaves out SLU.l and puts SML.y("imap") and an ssl namespace declaration
            // between SLU.A and SLU.B.
            sid.Xp(SML.y("imap"));
            sid.Xp("<ns prefix='ssl' name='http://www.feedhub.example/ns?ssl/' />");
            sid.Xp(SLU.B);
            sid.Xp("<input name=mailbox         desc='The Gmail mailbox where the message is located.' default='Inbox' required=true />");
            sid.Xp("<input name=id              desc='The message ID to operate on.' required=true />");
            // Labels are split on spaces, so 'Travel Work' names two labels, and these replace the
            // ones already on the message.
            sid.Xp("<input name=labels          desc='Set the specified labels to the message specified by message set, removing existing labels. These separate are split by space (e.g. Travel Work)' required=true default='' />");
            sid.Xp("<output name=success        desc='Whether or not the operation was successful.' />");
            sid.Xp("</rsb:info>");
            string text = sid.ToString();
            return text;
        }
        private static string ActionName = "setlabels";
    }
}
