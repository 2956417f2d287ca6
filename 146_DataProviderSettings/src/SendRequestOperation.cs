/*
 * Sends one SData write request and turns the Atom response into an output row. The body is either
 * the postdata input, when storedProcedure is computeprice, or an Atom entry built from the
 * RequestFieldXPath and RequestFieldValue pairs. Operation selects POST, PUT or DELETE. A failed
 * request sets Faulted, parses the error body through CaptureDiagnosis, and throws in every
 * branch. A successful response is converted with the XMLResponsePath pairs plus the diagnosis
 * fields, and the method throws if an SData error code was captured; otherwise it sets its outputs
 * and pushes the row.
 */
using System;

namespace DataProviderSettings
{
    class SendRequestOperation : ProviderMetadataBase, IPathProvider, IEntryVisitor
    {
        protected internal IValueTree Diagnosis = null;
        private Boolean Faulted = false;

        public String GetDescription()
        {
            String pre = null;
            return pre;
        }

        public void Execute(IEntryTree request)
        {
            // BuildEntryXml reads context. Its two field lists are indexed by the same position,
            // so their counts are checked before anything is sent.
            context = request;
            // check fields parity
            if (request.GetCount("RequestFieldXPath") != request.GetCount("RequestFieldValue"))
                throw ErrorFactory.Create("500", "You must specify a RequestFieldXPath for each RequestFieldValue, and vice versa.");

            String url = KeywordHelper.IfNull(request.GetInput("URL"), "");
            // encode
            url = KeywordHelper.Replace(url, "{", "%7B");
            url = KeywordHelper.Replace(url, "}", "%7D");
            String strResponse = "";

            // setup
            String skind = request.GetInput("Operation"); //INSERT // UPDATE // DELETE

            HttpAgent iHTTPtxAgent = new HttpAgent();
            HttpSettings conn = new HttpSettings(request.GetInputs());
            HttpRequest lReq = new HttpRequest(conn);
            conn.SetUrl(url);
            conn.SetContentType("application/atom+xml; type=entry");
            conn.SetAccept("application/atom+xml;type=entry");

            XmlConverter conversion = new XmlConverter(request);
            conversion.SetVisitor(this);
            conversion.SetContentType("application/xml");


            try
            {
                // storedProcedure is matched case-insensitively and takes priority, so postdata is
                // posted whatever Operation holds. The Operation checks are case-sensitive, and
                // any other non-null value sends nothing and leaves the response empty.
                if (KeywordHelper.EqualsIgnoreCase(request.GetInput("storedProcedure"), "computeprice"))
                {

                    lReq.SetBody(request.GetInput("postdata"));
                    strResponse = iHTTPtxAgent.Post(lReq);

                }
                else if (skind.Equals("INSERT"))
                {
                    lReq.SetBody(this.BuildEntryXml());
                    strResponse = iHTTPtxAgent.Post(lReq);
                }
                else if (skind.Equals("UPDATE"))
                {
                    lReq.SetBody(this.BuildEntryXml());
                    strResponse = iHTTPtxAgent.Send(lReq, "put");
                }
                else if (skind.Equals("DELETE"))
                {
                    strResponse = iHTTPtxAgent.Send(lReq, "delete");
                }
            }
            catch (ProviderException exp)
            {
                // get HTTP header and content
                String hdr = iHTTPtxAgent.GetLastResponse();

                // Faulted must be set before Run, so that CaptureDiagnosis stores the diagnosis
                // item.
                Faulted = true;

                // convert data
                conversion.Configure(null, "/diagnosis", true);
                conversion.SetInput(hdr);
                conversion.Run();

                // check for error then throw
                if (Diagnosis == null)
                    throw new ProviderException("SageUKOpsSendData", exp.GetCode() + ":" + KeywordHelper.ToSafeString(hdr));

                // Unlike JsonResponseOperation, no diagnosis is tolerated here. The error text is
                // sdataCode:message when a message exists, and otherwise the HTTP code and the raw
                // response.
                if (!KeywordHelper.IsNullOrEmpty(Diagnosis.Get("message")))
                    throw new ProviderException("SageUKOpsSendData", KeywordHelper.IfNull(Diagnosis.Get("sdataCode"), "") + ":" + Diagnosis.Get("message"));
                else
                    throw new ProviderException("SageUKOpsSendData", exp.GetCode() + ":" + KeywordHelper.ToSafeString(hdr));
            }
            finally
            {
                lReq.Close();
            }

            // setup pairs
            ConfigSection oOutPaths = new ConfigSection();
            // This check runs after the request has already been sent, so a mismatch is reported
            // after the write has gone out.
            if (request.GetCount("XMLResponsePath") != request.GetCount("XMLResponseAttrName"))
                throw ErrorFactory.Create("500", "You must specify an XMLResponsePath for each XMLResponseAttrName, and vice versa.");
            else
            {
                for (int i = 0; i < request.GetCount("XMLResponsePath"); i++)
                    oOutPaths.Add(request.GetInputAt("XMLResponsePath", i), request.GetInputAt("XMLResponseAttrName", i));
            }

            // The diagnosis fields are mapped as well, so an error returned in a successful HTTP
            // response is caught by the check that follows.
            oOutPaths.Add("/diagnosis/sdataCode", "SDataErrorCode");
            oOutPaths.Add("/diagnosis/message", "SDataErrorMessage");

            // convert data
            conversion.Configure(oOutPaths, "/", false);
            conversion.SetInput(strResponse);
            conversion.Run();


            // check for error then throw
            if (!KeywordHelper.IsNullOrEmpty(request.GetCurrentItem().Get("SDataErrorCode")))
                throw new ProviderException("SageUKOpsSendData", request.GetCurrentItem().Get("SDataErrorCode") + ":" + KeywordHelper.IfNull(request.GetCurrentItem().Get("SDataErrorMessage"), "Error"));

            // Reached only when no SDataErrorCode was captured. When a code exists without a
            // message, the thrown message defaults to "Error".
            request.SetOutput("success", "true");
            if (!KeywordHelper.EqualsIgnoreCase(request.GetInput("storedProcedure"), "computeprice"))
            {
                request.SetOutput("responseXml", strResponse);
            }
            request.Push();
        }

        public void OnBatchSent(RowList<IValueTree> props)
        {
        }

        /// <summary>
        /// Records the current item only while Faulted and never pushes, so the single push happens
        /// at the end of Execute.
        /// </summary>
        public void CaptureDiagnosis(IEntryTree request)
        {
            if (Faulted)
                Diagnosis = request.GetCurrentItem();
        }


        /// <summary>
        /// Starts from an Atom entry with the SData namespaces and sets each RequestFieldXPath to
        /// the RequestFieldValue at the same index. It relies on the parity check in Execute.
        /// </summary>
        private String BuildEntryXml()
        {
            XmlBuilder t = new XmlBuilder();

            t.SetIndented(false);
            t.AddElement("/entry");
            t.SetValue("/entry@xmlns:sdata", "http://schemas.sage.com/sdata/2008/1");
            t.SetValue("/entry@xmlns:crm", "http://schemas.sage.com/crmErp/2008");
            t.SetValue("/entry@xmlns:sc", "http://schemas.sage.com/sc/2009");
            t.SetValue("/entry@xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            t.SetValue("/entry@xmlns", "http://www.w3.org/2005/Atom");

            // fields
            for (int i = 0; i < context.GetCount("RequestFieldXPath"); i++) {
                t.SetValue(context.GetInputAt("RequestFieldXPath", i), context.GetInputAt("RequestFieldValue", i));
            }

            // done
            return t.ToString();
        }
    }
}
