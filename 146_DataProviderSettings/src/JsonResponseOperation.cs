/*
 * Fetches an SData JSON feed, or uses the responseXML input when it is non-empty, and flattens the
 * result into output rows. If the GET fails, Faulted is set and the last HTTP response is run
 * through an XmlConverter with this object as visitor, so CaptureDiagnosis keeps the diagnosis
 * item instead of pushing it. That diagnosis then decides whether to throw. The JSON is converted
 * with path-to-attribute pairs taken from the JSONResponsePath and JSONArrayResponsePath inputs,
 * and with Faulted clear, CaptureDiagnosis pushes the current item.
 */
using System;

namespace DataProviderSettings
{
    class JsonResponseOperation : ProviderMetadataBase, IPathProvider, IJsonVisitor, IEntryVisitor
    {
        /// <summary>
        /// Set only in the error path. It switches CaptureDiagnosis from pushing rows to capturing
        /// the diagnosis.
        /// </summary>
        protected internal Boolean Faulted = false;
        protected internal IValueTree Diagnosis = null;
        public String GetDescription()
        {
            String pre = null;
            return pre;
        }
        public void Execute(IEntryTree request)
        {
            context = request;
            String strResponse = KeywordHelper.IfNull(request.GetInput("responseXML"), "");

            // see if request
            if (KeywordHelper.IsNullOrEmpty(strResponse))
            {
                // Curly braces are percent-encoded before sending, so "('{abc}')" goes out as
                // "('%7Babc%7D')".
                String url = KeywordHelper.IfNull(request.GetInput("URL"), "");
                // encode
                url = KeywordHelper.Replace(url, "{", "%7B");
                url = KeywordHelper.Replace(url, "}", "%7D");
                // setup
                HttpAgent iHTTPtxAgent = new HttpAgent();
                HttpSettings conn = new HttpSettings(request.GetInputs());
                // Keep-alive comes from the UseHTTPKeepAlive input and defaults to false.
                HttpRequest lReq = new HttpRequest(conn, KeywordHelper.ToBool(request.GetInput("UseHTTPKeepAlive"), false));
                conn.SetUrl(url);
                conn.SetAccept("application/json;vnd.sage=sdata");



                try
                {
                    strResponse = iHTTPtxAgent.Get(lReq);
                }
                catch (ProviderException exp)
                {
                    Faulted = true;

                    XmlConverter conversion = new XmlConverter(request);
                    conversion.SetVisitor(this);
                    conversion.SetContentType("application/xml");
                    // The error body is read as XML rooted at /diagnosis. If no item is captured,
                    // Diagnosis stays null and the code throws with the HTTP code and the raw
                    // response.
                    conversion.Configure(null, "/diagnosis", true);
                    conversion.SetInput(iHTTPtxAgent.GetLastResponse());
                    conversion.Run();

                    // check for error
                    if (Diagnosis == null)
                        throw new ProviderException("SageUKOpsReceiveData", exp.GetCode() + ":" + KeywordHelper.ToSafeString(iHTTPtxAgent.GetLastResponse()));

                    if (!KeywordHelper.IsNullOrEmpty(Diagnosis.Get("message")))
                    {
                        // Only one diagnosis is tolerated: sdataCode ApplicationDiagnosis together
                        // with that exact message. In that case nothing is thrown, strResponse
                        // stays empty, and the JSON conversion below runs on the empty string.
                        if (!"ApplicationDiagnosis".Equals(Diagnosis.Get("sdataCode")) || !Diagnosis.Get("message").Equals("Unable to locate the specified object \'\'"))
                        {
                            throw new ProviderException("SageUKOpsReceiveData", KeywordHelper.IfNull(Diagnosis.Get("sdataCode"), "") + ":" + Diagnosis.Get("message"));
                        }
                    }
                    else
                        throw new ProviderException("SageUKOpsReceiveData", exp.GetCode() + ":" + KeywordHelper.ToSafeString(iHTTPtxAgent.GetLastResponse()));
                }
                finally
                {
                    // The request is closed on every path, including when the diagnosis check
                    // throws.
                    lReq.Close();
                }
            }

            // Defaults to /json/$resources when no RepeatElement input is given.
            var strRepeatElement = KeywordHelper.IfNull(request.GetInput("RepeatElement"), "/json/$resources");

            // setup pairs
            ConfigSection oOutPaths = new ConfigSection(), oArrayOutPaths = new ConfigSection();
            // Each path is paired with the attribute name at the same index, so mismatched counts
            // are rejected before anything is parsed.
            if (request.GetCount("JSONResponsePath") != request.GetCount("JSONResponseAttrName"))
                throw ErrorFactory.Create("500", "You must specify an JSONResponsePath for each JSONResponseAttrName, and vice versa.");
            else {
                for (int i = 0; i < request.GetCount("JSONResponsePath"); i++) {
                    oOutPaths.Add(request.GetInputAt("JSONResponsePath", i), request.GetInputAt("JSONResponseAttrName", i));
                }
            }

            // The count check and the loop both read "JSONArrayResponseAttrName".
            if (request.GetCount("JSONArrayResponsePath") != request.GetCount("JSONArrayResponseAttrName"))
                throw ErrorFactory.Create("500", "You must specify an JSONArrayResponsePath for each JSONArrayResponseAttrName, and vice versa.");
            else {
                for (int i = 0; i < request.GetCount("JSONArrayResponsePath"); i++) {
                    oArrayOutPaths.Add(request.GetInputAt("JSONArrayResponsePath", i), request.GetInputAt("JSONArrayResponseAttrName", i));
                }
            }
            JsonConverter rp = new JsonConverter(request);
            rp.SetVisitor(this);
            rp.SetFlatten(true);
            rp.SetArrayPaths(oArrayOutPaths);
            rp.SetContentType("application/json");

            // sub-repeat element
            if (!KeywordHelper.IsNullOrEmpty(request.GetInput("SubRepeatElement")))
                rp.SetSubRepeatElement(request.GetInput("SubRepeatElement"));

            // parse/transform
            rp.Run(strResponse, oOutPaths, strRepeatElement, true);
        }

        /// <summary>
        /// With Faulted set, the current item is kept as Diagnosis and not pushed. Otherwise the
        /// current item is pushed as output.
        /// </summary>
        public void CaptureDiagnosis(IEntryTree request)
        {
            if (Faulted)
                Diagnosis = request.GetCurrentItem();
            else {
                request.Push();
            }
        }

        /// <summary>
        /// Intentionally empty; nothing happens after a batch is sent.
        /// </summary>
        public void OnBatchSent(RowList<IValueTree> props)
        {
        }
    }
}
