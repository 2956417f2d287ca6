/*
 * Searches a mailbox with IMAP search criteria. oC rejects the call when SKh.m() returns true,
 * stores item in C, sets up a GSZ from item with SLU.N, SLU.U and 1, then calls x(true) and
 * finally mf. It has no startid or uidmode check like SNO's. uQ returns the rsb:info markup for
 * the search, paging and attachment inputs and the per-message outputs, including the mailbox
 * where each match was found.
 */
using dlo150T;

namespace dlo150T
{
    internal class SNh : SLU, yU
    {
        public void oC(SaO item)
        {
            if (SKh.m())
            {
                throw SLp.l("MailSearch", "This operation is not supported on the GAE platform.");
            }
            this.C = item;
            GSZ operation = new GSZ(item);
            operation.g(SLU.N);
            operation.q(SLU.U);
            operation.s(1);
            // The same x(true) step that SNO makes before listing; SNW ends with a bare x()
            // instead.
            operation.x(true);
            operation.mf();
        }

        public string uQ()
        {
            SID sid = new SID();
            sid.Xp("<rsb:info desc='Search the specified mailbox using searchcriteria.'>");
            sid.Xp(SLU.l);
            sid.Xp(SLU.A);
            sid.Xp(SLU.B);
            sid.Xp("<input name=mailbox             desc='The mailbox where the message is located.' default='Inbox' required=true />");
            sid.Xp("<input name=maxitems            desc='The maximum number of messages to list. The default lists all messages matching the search.' />");
            // Search keys and their values are separated by spaces, so 'SINCE 1-Feb-1994 NOT FROM
            // Smith' combines a date key with a negated sender key.
            sid.Xp("<input name=searchcriteria      desc='The search criteria to use for the search operation (ie, SENTSINCE dd-MMM-yyyy). The exact format of the search criteria is specified by the IMAP RFCs. The string consists of one or more search keys and their corresponding values (if any) separated by spaces, for example: &apos;SINCE 1-Feb-1994 NOT FROM Smith&apos;.' def='ALL' required='true'/>");
            sid.Xp("<input name=showlabels          desc='Whether to return the Gmail labels.' default='FALSE' />");
            sid.Xp("<input name=showthreadid        desc='Whether to return the Gmail thread ID.' default='FALSE' />");
            sid.Xp("<input name=itemsperpage        desc='The maximum number of items to be returned per page.' />");
            // startpageindex is zero-based and pairs with itemsperpage; the nextpageindex output
            // gives the index to pass on the next call.
            sid.Xp("<input name=startpageindex      desc='The page index to begin listing items at. (Zero-based index)' />");
            // By this description, passing back the messagestolist output with the next page lets
            // later pages be listed without a second search being sent.
            sid.Xp("<input name=messagestolist      desc='A space separated list of messagesIds to be listed.  This is used when using paging so that only a single search needs to be sent to google.' />");
            // With a requested order of 4,3,2,1 and a response ordered 1,2,3,4, TRUE keeps the
            // page order; FALSE assumes the response is ascending.
            sid.Xp("<input name=pagewisePush        desc='Determines what order to push items returned by the fetch.  This necessary so page orders arent flipped when the msgSet=4,3,2,1 and the fetch response msgset=1,2,3,4.  If false, we assume response msgset to be ascending, ignoring the msgSet order input.' default='FALSE' />");
            sid.Xp("<input name=IncludeMessage      desc='Determines whether to include message body and message headers in the listing.  This will greatly decrease performance.' default='FALSE'/>");
            sid.Xp("<input name=downloadattachments desc='Whether to return attachment data in the mail msesage. This will be Base64 Encoded.' default='FALSE' />");
            // When set, attachment data is written to files in this folder and the attachmentdata
            // output holds no data.
            sid.Xp("<input name=attachmentfolder    desc='Folder to download attachments to.  If this is set, AttachmentData will not contain data, data will be written to files.' />");
            sid.Xp("<output name=date               desc='The date of the current message that matches the search criteria.'/>");
            sid.Xp("<output name=fromemail          desc='The from email of the current message that matches the search criteria.' />");
            sid.Xp("<output name=fromname           desc='The from name of the current message that matches the search criteria.'/>");
            sid.Xp("<output name=id                 desc='The id of the current message that matches the search criteria.'/>");
            // location is found only in this action's outputs; the listing in SNO has no such
            // output.
            sid.Xp("<output name=location           desc='The mailbox where the message is located.'/>");
            sid.Xp("<output name=size               desc='The size of the current message that matches the search criteria.'/>");
            sid.Xp("<output name=subject            desc='The subject of the current message that matches the search criteria.'/>");
            sid.Xp("<output name=toname             desc='The To names of the message.'/>");
            sid.Xp("<output name=toemail            desc='The To email addresses of the current message.'/>");
            sid.Xp("<output name=ccname             desc='The CC names of the message.'/>");
            sid.Xp("<output name=ccemail            desc='The CC email addresses of the message.'/>");
            sid.Xp("<output name=from               desc='The name and email address of the sender.' />");
            sid.Xp("<output name=to                 desc='The semicolon separated list of names and email addresses of the recipients.' />");
            sid.Xp("<output name=cc                 desc='The semicolon separated list of names and email addresses of the CCed recipients.' />");
            sid.Xp("<output name=bcc                desc='The semicolon separated list of names and email addresses of the BCCed recipients.' />");
            sid.Xp("<output name=attachments        desc='The attachment file names included in the message.'/>");
            sid.Xp("<output name=attachmentdata     desc='The base64 encoded attachment data included with the message.' />");
            sid.Xp("<output name=labels             desc='The labels of the message. They are separate by space. Gmail treats labels as mailboxs.'/>");
            sid.Xp("<output name=threadid           desc='The thread id of the message. Gmail provides a thread ID to associate groups of messages in the same manner as in the Gmail web interface.'/>");
            sid.Xp("<output name=part:contenttype#  desc='The content type of the message part.' />");
            sid.Xp("<output name=part:filename#     desc='The filename of the message part.' />");
            sid.Xp("<output name=part:id#           desc='The ID of the message part.' />");
            sid.Xp("<output name=part:size#         desc='The size of the message part.' />");
            sid.Xp("<output name=nextpageindex      desc='The next page index to be listed.' />");
            // The same name is declared as an output here and as an input above, so one call's
            // value can be fed into the next.
            sid.Xp("<output name=messagestolist     desc='A space separated list of messagesIds to be listed.  This is used when using paging so that only a single search needs to be sent to google.' />");
            sid.Xp("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
            sid.Xp("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");
            sid.Xp("</rsb:info>");
            string text = sid.ToString();
            return text;
        }
    }
}
