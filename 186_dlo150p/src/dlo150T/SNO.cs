/*
 * Lists the messages in a mailbox. oC rejects the call when SKh.m() returns true and stores item
 * in C. It then checks startid against uidmode, and only after that builds and configures a GSZ,
 * calls x(true) and finally v. uQ returns the rsb:info markup declaring paging, Gmail label and
 * thread options, attachment handling, and per-message and per-part outputs.
 */
using dlo150T;

namespace dlo150T
{
    internal class SNO : SLU, yU
    {
        public void oC(SaO item)
        {
            if (SKh.m())
            {
                throw SLp.l("MailListMessages", "This operation is not supported on the GAE platform.");
            }
            this.C = item;
            // This check runs before any GSZ exists: when GBa.U reports uidmode as true and
            // startid passes the check, the call fails. For example, uidmode TRUE with startid 10
            // is rejected, while uidmode FALSE with startid 10 goes on.
            bool flag = GBa.U(item.ph("uidmode"));
            if (flag)
            {
                flag = (!SKh.KO(item.ph("startid")));
                if (flag)
                {
                    throw SLp.l("MailListMessages", "'startid' is only valid when 'uidmode' is FALSE.");
                }
            }
            GSZ operation = new GSZ(item);
            operation.g(SLU.N);
            operation.q(SLU.U);
            operation.s(1);
            // x(true) sits between the setup calls and the action call here and in SNh; SNW
            // instead ends with a bare x().
            operation.x(true);
            operation.v();
        }

        public string uQ()
        {
            SID sid = new SID();
            sid.Xp("<rsb:info desc='Lists all messages in the specified mailbox.'>");
            sid.Xp(SLU.l);
            sid.Xp(SLU.A);
            sid.Xp(SLU.B);
            sid.Xp("<input name=maxitems             desc='The maximum number of messages to list. The default lists all messages in the mailbox.' required=true default=40 />");
            sid.Xp("<input name=mailbox              desc='The mailbox where the message is located.' default='Inbox'/>");
            sid.Xp("<input name=startid              desc='The message id number to start with. The default starts with the most recent message. Note that this is only valid if &apos;uidmode&apos; is FALSE.' />");
            sid.Xp("<input name=showlabels           desc='Whether to return the Gmail labels.' default='FALSE'/>");
            sid.Xp("<input name=showthreadid         desc='Whether to return the Gmail thread ID.' default='FALSE'/>");
            sid.Xp("<input name=showmsgid            desc='Whether to return the Gmail MSG ID.' default='FALSE'/>");
            // The itemsperpage and startpageindex elements are closed with '/>', like the other
            // inputs.
            sid.Xp("<input name=itemsperpage         desc='The maximum number of items to be returned per page.' />");
            // startpageindex is zero-based. Going by the descriptions, a caller asks for page 0
            // with an itemsperpage size, then passes the returned nextpageindex as startpageindex
            // to get the next page.
            sid.Xp("<input name=startpageindex       desc='The page index to begin listing items at. (Zero-based index)' />");
            // As this text states, with a requested order of 4,3,2,1 and a response ordered
            // 1,2,3,4, setting TRUE keeps the pages from coming back flipped; FALSE assumes the
            // response is ascending and ignores the requested order.
            sid.Xp("<input name=pagewisePush         desc='Determines what order to push items returned by the fetch.  This necessary so page orders arent flipped when the msgSet=4,3,2,1 and the fetch response msgset=1,2,3,4.  If false, we assume response msgset to be ascending, ignoring the msgSet order input.' default='FALSE' />");
            sid.Xp("<input name=IncludeMessage       desc='Determines whether to include message body and message headers in the listing.  This will greatly decrease performance.' default='FALSE'/>");
            sid.Xp("<input name=downloadattachments  desc='Whether to return attachment data in the mail msesage. This will be Base64 Encoded.' default='FALSE' />");
            // When attachmentfolder is set, attachment data goes to files in that folder and the
            // attachmentdata output holds no data; otherwise downloadattachments returns the data
            // Base64 encoded.
            sid.Xp("<input name=attachmentfolder     desc='Folder to download attachments to.  If this is set, AttachmentData will not contain data, data will be written to files.' />");
            sid.Xp("<output name=date                desc='The date the current message was sent.'/>");
            sid.Xp("<output name=flags               desc='The flags set on the current message.'/>");
            sid.Xp("<output name=fromname            desc='The sender name of the current message.' />");
            sid.Xp("<output name=fromemail           desc='The sender email address of the current message.' />");
            sid.Xp("<output name=id                  desc='The id of the current message.'/>");
            sid.Xp("<output name=size                desc='The size, in bytes, of the current message.'/>");
            sid.Xp("<output name=subject             desc='The subject of the current message.'/>");
            sid.Xp("<output name=toname              desc='The To names of the message.'/>");
            sid.Xp("<output name=toemail             desc='The To email addresses of the current message.'/>");
            sid.Xp("<output name=ccname              desc='The CC names of the message.'/>");
            sid.Xp("<output name=ccemail             desc='The CC email addresses of the message.'/>");
            sid.Xp("<output name=from                desc='The name and email address of the sender.' />");
            sid.Xp("<output name=to                  desc='The semicolon separated list of names and email addresses of the recipients.' />");
            sid.Xp("<output name=cc                  desc='The semicolon separated list of names and email addresses of the CCed recipients.' />");
            sid.Xp("<output name=bcc                 desc='The semicolon separated list of names and email addresses of the BCCed recipients.' />");
            sid.Xp("<output name=attachments         desc='The attachment file names included in the message.'/>");
            sid.Xp("<output name=attachmentdata      desc='The base64 encoded attachment data included with the message.' />");
            sid.Xp("<output name=labels              desc='The labels of the message. They are separate by space. Gmail treats labels as mailboxs.'/>");
            sid.Xp("<output name=threadid            desc='The thread id of the message. Gmail provides a thread ID to associate groups of messages in the same manner as in the Gmail web interface.'/>");
            sid.Xp("<output name=msgid               desc='The msg id of the message. Gmail provides a globally unique msg id, separate from the IMAP ID/UID.'/>");
            // The part outputs end in #, the same marker used on numbered inputs such as
            // attachment#, so each message part gets its own contenttype, filename, id and size.
            sid.Xp("<output name=part:contenttype#   desc='The content type of the message part.' />");
            sid.Xp("<output name=part:filename#      desc='The filename of the message part.' />");
            sid.Xp("<output name=part:id#            desc='The ID of the message part.' />");
            sid.Xp("<output name=part:size#          desc='The size of the message part.' />");
            sid.Xp("<output name=nextpageindex       desc='The next page index to be listed.' />");
            sid.Xp("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
            sid.Xp("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");
            sid.Xp("</rsb:info>");
            string text = sid.ToString();
            return text;
        }
    }
}
