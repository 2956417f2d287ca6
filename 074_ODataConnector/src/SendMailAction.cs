/*
 * Sends mail in one of two ways, depending on PayloadUtil.IB for the Id value. When it is true,
 * the code builds a JSON Message body from Subject, Body_Content, ToRecipients and Attachments and
 * targets me/microsoft.graph.sendmail. Otherwise it targets me/Messages/{id}/send for an existing
 * message and sends no body. Both paths share the bearer and JSON headers set after Initialize and
 * end in a single call.
 */
using System;
using System.Web;

namespace ODataConnector
{
    class SendMailAction : ODataOperationBase, IAction
    {
        #region IAction

        public void Execute(ActionContext context)
        {
            Initialize(context);
            string authToken = this.ConnectionSettings.WZ("oauthaccesstoken");
            string id = context.TJ("Id");
            string formData = "";
            string resultFromCall = "";
            // The two arrays are parallel: index i pairs an input name with its path under
            // /json/Message, so Body_Content goes to Body/Content. Reordering one array without
            // the other sends values to the wrong fields.
            string[] Params_ = { "Subject", "Body_Content", "ToRecipients", "Attachments" };
            string[] messageParams_ = { "Subject", "Body/Content", "ToRecipients", "Attachments" };
            string url = context.TJ("Url");
            JsonBodyBuilder sb = new JsonBodyBuilder();

            sb.E(false);
            RestClient oReqp = new RestClient(this.RequestSettings);
            oReqp.K("Authorization", "Bearer " + authToken);
            oReqp.K("Accept", "application/json");
            oReqp.E("application/json");

            if (PayloadUtil.IB(id))
            {
                for (int i = 0; i < Params_.Length; i++)
                {
                    // Inputs for which IB is true are skipped, so only supplied fields appear in
                    // the Message body.
                    if (!PayloadUtil.IB(context.TJ(Params_[i])))
                    {
                        string p = context.TJ(Params_[i]);
                        if (Params_[i].Equals("ToRecipients"))
                        {
                            // Each part of the Xo result over ';' becomes one EmailAddress object,
                            // e.g. a@x;b@y gives two objects. TrimEnd removes the comma left after
                            // the last object, and no parts yield [].
                            string[] split = PayloadUtil.Xo(context.TJ(Params_[i]), ";");
                            p = "[";
                            foreach (string s in split)
                            {
                                p += "{ \"EmailAddress\": { \"Address\" : \"" + HttpUtility.JavaScriptStringEncode(s) + "\" } },";
                            }
                            p = p.TrimEnd(',') + "]";
                            sb.q("/json/Message/" + messageParams_[i], p, ContentFormat.H, false);
                        }
                        else if (Params_[i].Equals("Attachments"))
                        {
                            string[] split = PayloadUtil.Xo(context.TJ(Params_[i]), ";");
                            p = "[";
                            foreach (string s in split)
                            {
                                // att[0] becomes Name and att[1] becomes ContentBytes, so each
                                // entry must yield at least two parts or indexing throws. The
                                // @odata.type marks each entry as a file attachment.
                                string[] att = PayloadUtil.Xo(s, ",");
                                p += "{ \"@odata.type\": \"#Microsoft.OutlookServices.FileAttachment\"," +
                                "  \"Name\": \"" + HttpUtility.JavaScriptStringEncode(att[0]) + "\", \"ContentBytes\": \"" + HttpUtility.JavaScriptStringEncode(att[1]) + "\"},";
                            }
                            p = p.TrimEnd(',') + "]";

                            // The built attachment and recipient arrays use ContentFormat.H, while
                            // plain fields such as Subject use ContentFormat.P.
                            sb.q("/json/Message/" + messageParams_[i], p, ContentFormat.H, false);
                        }
                        else
                        {
                            sb.q("/json/Message/" + messageParams_[i], p, ContentFormat.P, false);
                        }

                    }
                }
                formData = sb.ToString();
                oReqp.q(url + "me/microsoft.graph.sendmail");
                // The body is attached only on this path; the send-by-Id request goes out without
                // one.
                oReqp.Y(formData);
            }
            else
            {
                // The Id is percent-encoded as a plain path segment, unlike the quoted key form
                // used by the forward and move actions.
                oReqp.q(url + "me/Messages/" + Uri.EscapeDataString(id) + "/send");
            }

            resultFromCall = oReqp.q();

            context.ML("result", "result");
        }

        public string GetDescription()
        {
            return null;
        }
        #endregion
    }
}
