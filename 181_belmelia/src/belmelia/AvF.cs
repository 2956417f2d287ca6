/*
 * Builds a DELETE request for one mail attachment from the url, attachmentID, MessageId and UserId
 * settings, and afterwards sets Success to true through dsn.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Xsl;

namespace belmelia
{
    internal class AvF : Avc
    {
        public override void Kd()
        {

            String urlPrefix = ((QFF)this).N.BI("url");
            String documentAttachmentId = ((QFF)this).N.BI("attachmentID");
            String messageId = ((QFF)this).N.BI("MessageId");
            String userId = ((QFF)this).N.BI("UserId");


            // When rH.Le(userId) is false the path goes under users/<UserId>. Otherwise ech from
            // Avc.SetResourcePath is used, e.g.
            // me/messages/<MessageId>/attachments/<attachmentID>.
            if (!rH.Le(userId))
            {
                H = urlPrefix + "users/" + rH.Lp(userId) + "/messages/" + rH.Lp(messageId) + "/attachments/" + rH.Lp(documentAttachmentId);
            } 
            else
            {
                H = urlPrefix + ech + "messages/" + rH.Lp(messageId) + "/attachments/" + rH.Lp(documentAttachmentId);
            }

            a = "DELETE";
        }

        public override void Kv()
        {
            dsn.gC("Success", "true");
            dsn.mW();
        }
    }
}
