/*
 * Sends mail itself inside Kd and leaves KP empty. Without an Id input it composes a new message
 * as JSON in f and posts it to users/<UserId>/sendMail or me/sendMail. With an Id it posts a send
 * request for that existing message without a body. U, fixed in the constructor, picks whether the
 * result is reported as Success=true or Status=Success.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Xsl;

namespace belmelia
{
    internal class Avp : Avc
    {
        #region Functions
        internal bool U = false;

        public Avp(bool v)
        {
            U = v;
        }
        public override void Kd()
        {
            ecj.L(pY.e, "SendMail");
            var id = eci.OO("Id");
            var userId = ((QFF)this).N.BI("UserId");
            // Attachments is a ;-separated list of name,content entries, where content starting
            // with @ is a local file path. A FileName input is put first: FileName=a.txt and
            // LocalFile=C:\a.txt give "a.txt,@C:\a.txt;" followed by the original list.
            var attachment = rH.Do(eci.OO("Attachments"), "");

            if(!rH.Le(eci.OO("FileName")))
            {
                var fileToAttach = eci.OO("FileName")+",";
                if (!rH.Le(eci.OO("LocalFile"))) fileToAttach = fileToAttach + "@" + eci.OO("LocalFile");
                else fileToAttach += eci.OO("ContentBytes");
                attachment = fileToAttach + ";" + attachment;
            }

            // These arrays are parallel: input column queryCols[i] goes to JSON path
            // graphRequestColsMap[i], so any edit must keep them aligned.
            string[] queryCols = new string[] { "Subject", "Content", "ToRecipients", "CCRecipients", "BccRecipients", "FromEmail", "SenderEmail", "ContentType" };
            string[] graphRequestColsMap = new string[] { "Subject", "Body/Content", "ToRecipients", "CCRecipients", "BccRecipients", "From", "Sender", "Body/ContentType" };

            var r = rH.Le(id);

            var emailRequest = X(r);
            H = ((QFF)this).N.BI("url");
            // When the url metadata is null, the connection is applied to the metadata through
            // ez.j and the URL is rebuilt from AzureEnvironment, as in Avc.SetDefaults.
            if (H == null)
            {
                var connection = (SA)eci.Ox("connection");
                ((QdW)(object)eci.mT()).s(true);
                ez.j(eci.mT(), connection);
                var azureEnvironment = rH.Do(connection.aI("AzureEnvironment"), "GLOBAL");
                var graphHostBase = Qzz.j(azureEnvironment);
                H = graphHostBase + "v1.0/";
            }

            if (r)
            {
                emailRequest.qf("/json/error/message");
                if (!rH.Le(userId))
                {
                    emailRequest.VG(H + "users/" + rH.Lp(userId) + "/sendMail");
                }
                else
                {
                    emailRequest.VG(H + "me/sendMail");
                }
            }
            else
            {
                emailRequest.VG(H + "me/messages/" + rH.Lp(id) + "/send");
            }

            var httpRequest = new QI(emailRequest);

            if (r)
            {
                // Columns for which rH.Le holds are skipped. Recipient lists become arrays through
                // L, the sender columns go to emailAddress/address, and the rest are single
                // values, e.g. ContentType goes to /json/Message/Body/ContentType.
                for (int i = 0; i < queryCols.Length; i++)
                {
                    string response = eci.OO(queryCols[i]);
                    if (rH.Le(response)) continue;

                    if (queryCols[i].Equals("ToRecipients") || queryCols[i].Equals("CCRecipients") || queryCols[i].Equals("BccRecipients"))
                    {
                        f.X("/json/Message/" + graphRequestColsMap[i], "[]", dT<dr>.ajv);
                        L("/json/Message/" + graphRequestColsMap[i], response);
                    }
                    else if (queryCols[i].Equals("FromEmail") || queryCols[i].Equals("SenderEmail"))
                    {
                        f.X("/json/Message/" + graphRequestColsMap[i] + "/emailAddress/address", response, dT<dr>.k);
                    }
                    else
                    {
                        f.X("/json/Message/" + graphRequestColsMap[i], response, dT<dr>.k);
                    }
                }

                if (!rH.Le(attachment))
                {
                    f.X("/json/Message/Attachments", "[]", dT<dr>.ajv);
                    var rCount = 0;
                    string[] attachments = rH.Co(attachment, true, ";");

                    // rCount numbers the array entries from 0. Each entry must contain a comma,
                    // because column 1 is read unconditionally.
                    foreach (string s in attachments)
                    {
                        string attachmentDefinition = "/json/Message/Attachments[" + rCount + "]";
                        string[] attachmentColumns = rH.Aq(s, ",");

                        f.X(attachmentDefinition + "/@odata.type", "#Microsoft.Graph.FileAttachment", dT<dr>.k);
                        f.X(attachmentDefinition + "/Name", attachmentColumns[0], dT<dr>.k);
                        String filePath = attachmentColumns[1];
                        String contentBytes;
                        // An @ prefix marks a local path whose bytes are read through HUv.c and
                        // converted with rH.Lr. Otherwise the text after the comma is used as
                        // given.
                        if (filePath.StartsWith("@"))
                        {
                            ecj.L(pY.bon, "SendMail");                            
                            String FilePath = filePath.Substring(1);
                            byte[] fileContentBytes = rH.D((Qvd)HUv.c(eci,FilePath,2));
                            contentBytes = rH.Lr(fileContentBytes);                        
                        }
                        else
                        {
                            contentBytes = filePath;
                        }
                        f.X(attachmentDefinition + "/ContentBytes", contentBytes, dT<dr>.k);
                        rCount += 1;
                    }
                }
                // Only the compose path gets a body. f is created only by X(true), so the
                // send-by-Id path must not reach F.
                F(httpRequest);
            }

            try
            {
                new Qx().k(httpRequest, "POST");
            }
            finally
            {
                httpRequest.K();
            }

            if (this.U)
            {
                eci.gC("Success", "true");
            }
            else
            {
                eci.gC("Status", "Success");
            }
            eci.mW();
        }
        /// <summary>
        /// Builds the request from the query metadata with a Bearer header from the token input.
        /// Only with r=true is the JSON content type set and a fresh f created, so each compose
        /// starts from an empty body.
        /// </summary>
        protected internal QY X(bool r)
        {
            var httpRequest = new QY(eci.mT(), ez.XM(eci));
            httpRequest.G("Bearer " + eci.OO("token"));
            httpRequest.h("application/json");
            if (r)
            {
                httpRequest.qy("application/json");
                f = new dF();
            }
            return httpRequest;
        }
        /// <summary>
        /// Writes each ;-separated address as its own entry, e.g. "a@x;b@y" under ToRecipients
        /// gives ToRecipients[0] and ToRecipients[1], each with emailAddress/address.
        /// </summary>
        protected internal void L(String p, String v)
        {
            int i = 0;
            string[] values = rH.Co(v, true, ";");
            foreach (string value in values)
            {
                f.X(p + "[" + i + "]/emailAddress/address", value, dT<dr>.k);
                i++;
            }
        }
        protected internal void F(QI httpRequest)
        {
            httpRequest.r(f.ToString());
        }
        /// <summary>
        /// Kd has already sent the request, and the base KP would otherwise send a second one using
        /// H and a.
        /// </summary>
        public override void KP()
        {
            return;
        }
        #endregion
    }
}
