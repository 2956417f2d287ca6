/*
 * Puts a message into a GMail mailbox without sending it, as the action's own info text says. oC
 * refuses to run when SKh.m() returns true. Otherwise it keeps the request in C and builds a GSZ
 * from the same item, configures it with SLU.N, SLU.U and 1, and then calls mm. uQ does not depend
 * on oC: it passes the rsb:info markup fragments, which list this action's inputs and outputs, to
 * a SID in order and returns sid.ToString().
 */
using System;
using System.IO;

using dlo150T;

namespace dlo150T
{
    internal class SND : SLU, yU
    {
        public void oC(SaO item)
        {
            // The platform check comes before C is assigned, so a rejected call leaves C unchanged
            // and never creates a GSZ.
            if (SKh.m())
            {
                throw SLp.l("MailPut", "This operation is not supported on the GAE platform.");
            }
            this.C = item;
            GSZ operation = new GSZ(item);
            operation.g(SLU.N);
            operation.q(SLU.U);
            operation.s(1);
            // The g, q and s calls match those in SNR, SNa and SNx, so only this final call sets
            // this action apart from them.
            operation.mm();
        }

        public string uQ()
        {
            SID sid = new SID();
            sid.Xp("<rsb:info desc='Puts a message on the GMail server. This does not send any email.'>");
            sid.Xp(SLU.l);
            sid.Xp(SLU.A);
            sid.Xp(SLU.B);
            sid.Xp("<input name=mailbox         desc='The mailbox to put the data into.' default='Inbox' required=true />");
            // By the text of this input, a given data value takes precedence and the from, to,
            // subject and body inputs are ignored; oC itself applies no such rule before calling
            // mm.
            sid.Xp("<input name=data            desc='The IMAP message data to put to the server. If this input is specifed, other email inputs will be ignored.' style='multi-line' />");
            sid.Xp("<input name=from            desc='The email address of the sender.' />");
            sid.Xp("<input name=to              desc='A comma separated list of addresses for destinations.' source='smtp_to' />");
            sid.Xp("<input name=subject         desc='The subject of the mail message.' />");
            sid.Xp("<input name=text            desc='The text part of the message to be sent (automatically set if html input is specified).' style='multi-line'/>");
            sid.Xp("<input name=html            desc='The html part of the message to be sent.' style='multi-line'/>");
            sid.Xp("<input name=attachment#     desc='File(s) to attach to the message.'/>");
            sid.Xp("<input name=cc              desc='A comma separated list of addresses for the cc field.' />");
            sid.Xp("<input name=bcc             desc='A comma separated list of addresses for the bcc field.' />");
            sid.Xp("<input name=importance      desc='Importance of the mail message.' values='UNSPECICIFIED,LOW,NORMAL,HIGH' default='UNSPECIFIED' />");
            sid.Xp("<input name=priority        desc='Priority of the mail message.' values='UNSPECICIFIED,NONURGENT,NORMAL,URGENT' default='UNSPECIFIED' />");
            sid.Xp("<input name=sensitivity     desc='Sensitivity of the mail message.' values='UNSPECICIFIED,PERSONAL,PRIVATE,COMPANYCONFIDENTIAL' default='UNSPECIFIED' />");
            sid.Xp("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
            sid.Xp("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
            sid.Xp("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");
            sid.Xp("</rsb:info>");
            string text = sid.ToString();
            return text;
        }
    }
}
