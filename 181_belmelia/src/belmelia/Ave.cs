/*
 * Adds a file attachment to a message or event. Kd maps DestinationType to a path segment and
 * takes the content from LocalFile, ContentBytes or the stream:content object. It builds a JSON
 * body with the attachment type, name and contentBytes, and sets the URL for the POST that Avc.KP
 * sends. Kv hands the response text X, rooted at /json/, to a dd table built on dsn with this
 * object registered through HQ.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Xsl;

namespace belmelia
{
    internal class Ave : Avc, AG, zY
    {
        public override void Kd()
        {

            String entityType = ((QFF)this).N.BI("DestinationType");
            String urlPrefix = ((QFF)this).N.BI("url");
            String entityId = ((QFF)this).N.BI("Id");
            String userId = ((QFF)this).N.BI("UserId");
            String fileName = "";
            String origFilePath = "";
            String contentBytes = "";

            // Only Message and Event are accepted, mapped to the messages and events path
            // segments. Any other DestinationType throws before any content is read.
            if (rH.Dm(entityType, "Message"))
            {
                entityType = "messages";
            }
            else if (rH.Dm(entityType, "Event"))
            {
                entityType = "events";
            }
            else
            {
                throw AvY.M("500", "This source is not supported for adding attachments '{0}'. Allowed sources are: Message, Event.", entityType);
            }

            fileName = ((QFF)this).N.BI("FileName");
            // The content sources are tried in the order LocalFile, ContentBytes, then the
            // stream:content object, and the first one present wins.
            if (!rH.Le(((QFF)this).N.BI("LocalFile")))
            {
                origFilePath = ((QFF)this).N.BI("LocalFile");
            }
            else if (!rH.Le(((QFF)this).N.BI("ContentBytes")))
            {
                contentBytes = ((QFF)this).N.BI("ContentBytes");
            }
            else if (dsn.Ox("stream:content") != null)
            {
                var content = (Qvd)dsn.Ox("stream:content");
                contentBytes = rH.Lr(rH.D(content));
            }
            else
            {
                throw AvY.M("500", "Columns {0} are required", "LocalFile or ContentBytes or Content");
            }

            var jsonRequest = new de();
            jsonRequest.L(true);
            jsonRequest.u("/json/@odata.type", "#microsoft.graph.fileAttachment");
            jsonRequest.u("/json/Name", fileName);
            // The LocalFile is read through HUv.c only at this point and passed through rH.Lr, the
            // same conversion applied to stream content above.
            if (!rH.Le(origFilePath))
            {
                byte[] fileContents = rH.D((Qvd)HUv.c(dsn,origFilePath,2));
                contentBytes = rH.Lr(fileContents);
            }
            jsonRequest.u("/json/contentBytes", contentBytes);

            // With UserId the path is always users/<UserId>/messages/<Id>/attachments. Without it,
            // ech and the mapped type are used, e.g. me/events/<Id>/attachments.
            if (!rH.Le(userId))
            {
                H = urlPrefix + "users/" + rH.Lp(userId) + "/messages/" + rH.Lp(entityId) + "/attachments";
            }
            else
            {
                H = urlPrefix + ech + entityType + "/" + rH.Lp(entityId) + "/attachments";
            }
            // N is Avc's body field, which KP sends with the POST verb that Avc.w set.
            N = jsonRequest.ToString();

        }

        public override void Kv()
        {
            string rootPath = "/json/";

            dd gTable = new dd(dsn);
            gTable.HQ(this);
            gTable.Hr(false);

            gTable.h(X, rootPath);

        }

        #region Interface Methods

        public void fy(QQU query)
        {
            // Overwrites contentBytes with a fixed confirmation text, so that column shows the
            // text rather than the uploaded content.
            query.gC("contentBytes", "Added Successfully");
            query.mW();
        }

        public void Nf(QdM record)
        {
        }

        public void fl(HBv<QdM> records)
        {
        }

        #endregion
    }
}
