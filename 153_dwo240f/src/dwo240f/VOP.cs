/*
 * Queries the SharePoint taxonomy SOAP service and turns the results into output rows. Exec builds
 * the service URL from siteurl and reads the term store, term set and term ids and optional
 * settings. An optional "name=value" cookie is attached as a request header. Whether termid is set
 * picks between a GetTermSets body and a GetChildTermsInTerm body, and the same test is repeated
 * when parsing the reply. The result element of the SOAP reply holds a second XML document as
 * text. That text is parsed again, and its rows go through OutputRows, which renames known keys
 * and pushes one item per non-empty row.
 */
using System;
using dwo240f;

namespace dwo240f
{
    using DNf = MelmeTro.RSBException;
    using J = MelmeTro.RSBOperation;
    using Kp = MelmeTro.RSBContext;

    internal class VOP : J
    {
        public string Info()
        {
            string info = "";
            return info;
        }

        public void Exec(Kp context)
        {
            VqM.S("siteurl", context);
            string url = context.GetInput("siteurl");
            // The slash is appended only when missing, so both "site" and "site/" become
            // "site/_vti_bin/taxonomyclientservice.asmx" with no doubled slash.
            if (!url.EndsWith("/"))
            {
                url += "/";
            }
            url += "_vti_bin/taxonomyclientservice.asmx";
            string termSetId = context.GetInput("termSetId");
            string termStoreId = context.GetInput("termStoreId");
            string lcid = VqM.o("lcid", context, "1033");
            string dateTime = VqM.o("dateTime", context, "1900-01-01T00:00:00");
            string version = VqM.o("version", context, "1");
            string termid = context.GetInput("termid");
            string cookie = context.GetInput("cookies");

            VJ request = new VJ(context.GetInputItem(), IO.cQ(context));
            request.jQ(url);
            if (!LA.Gh(cookie))
            {
                // The cookie is split at its first "=". For "k=v=w", IndexOf gives 1, so JqD.Q
                // gets 0 and 1 and JqD.H gets 2, and any later "=" stays in the value.
                String name = JqD.Q(cookie, 0, cookie.IndexOf("="));
                String value = JqD.H(cookie, cookie.IndexOf("=") + 1);
                request.j(name, value);
            }
            // application/soap+xml is the SOAP 1.2 media type, matching the soap12 envelope built
            // by both Prepare methods.
            request.Wv("application/soap+xml");
            Ju call = new Ju(request);
            Vg sender = new Vg();
            // IsTermSetsRequest is true when LA.Gh accepts termid. Otherwise the child-terms body,
            // which carries termid, is sent.
            if (IsTermSetsRequest(context))
            {
                call.c(PrepareTermSetsRequest(termStoreId, termSetId, lcid, dateTime, version));
            }
            else
            {
                call.c(PrepareChildTermsRequest(termStoreId, termSetId, lcid, termid));
            }

            string response = null;
            try
            {
                response = sender.o(call, "POST");
            }
            catch (Exception ex)
            {
                if (!LA.Gh(response))
                {
                    throw new EM(response);
                }
                else
                {
                    throw new EM(ex);
                }
            }
            // A response rejected by LA.Gh ends Exec without pushing rows and without raising an
            // error.
            if (LA.Gh(response))
            {
                return;
            }

            // The outer parser only locates the result elements; the text found there goes through
            // LA.Gd and is parsed again by a new Oh. The row paths below are therefore relative to
            // that inner document, not the SOAP envelope.
            Oh parser = new Oh(context, response);
            if (IsTermSetsRequest(context))
            {
                // The term set data and the server time stamps are separate inner documents. Each
                // is parsed on its own and emitted through the same OutputRows, so both kinds of
                // rows appear in one output stream.
                String termSets = LA.Gd(parser.d("/soap:Envelope/soap:Body/GetTermSetsResponse/GetTermSetsResult"));
                String timeStamps = LA.Gd(parser.d("/soap:Envelope/soap:Body/GetTermSetsResponse/serverTermSetTimeStampXml"));

                if (!LA.Gh(termSets))
                {
                    parser = new Oh(context, termSets);
                    parser.j("DefaultOutputAll=true");

                    // Term-set rows sit under a Container element, while child-term rows at the
                    // other branch use /TermStore/T without it.
                    JAL rows = parser.v("/Container/TermStore/T");
                    OutputRows(context, rows);
                }

                if (!LA.Gh(timeStamps))
                {
                    parser = new Oh(context, timeStamps);
                    parser.j("DefaultOutputAll=true");
                    JAL nodes = parser.v("/Container/Node");
                    OutputRows(context, nodes);
                }

            }
            else
            {
                String result = LA.Gd(parser.d("/soap:Envelope/soap:Body/GetChildTermsInTermResponse/GetChildTermsInTermResult"));
                if (!LA.Gh(result))
                {
                    parser = new Oh(context, result);
                    parser.j("DefaultOutputAll=true");
                    JAL rows = parser.v("/TermStore/T");
                    OutputRows(context, rows);
                }
            }
        }

        private bool IsTermSetsRequest(Kp context)
        {
            // termid is read again from the context on each call, so the two calls in Exec agree
            // as long as the inputs do not change between them.
            bool result = LA.Gh(context.GetInput("termid"));
            return result;
        }

        /// <summary>
        /// Each optional value is written only when LA.Gh rejects it, which leaves its wrapper
        /// element empty otherwise. The id, dateTime and version fragments go through LA.Gv, while
        /// lcid is written as given. Values are concatenated into the XML text without further
        /// processing.
        /// </summary>
        private string PrepareTermSetsRequest(string termStoreId, string termSetId, string lcid, string dateTime, string version)
        {
            JqO builder = new JqO();
            builder.Pu("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            builder.Pu("<soap12:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\">");
            builder.Pu("<soap12:Body>");
            builder.Pu("<GetTermSets xmlns=\"http://schemas.microsoft.com/sharepoint/taxonomy/soap/\">");

            // For example, termStoreId X produces "<sharedServiceIds>", then LA.Gv applied to
            // "<sspIds><sspId>X</sspId></sspIds>", then "</sharedServiceIds>".
            builder.Pu("<sharedServiceIds>");
            if (!LA.Gh(termStoreId))
            {
                builder.Pu(LA.Gv("<sspIds><sspId>" + termStoreId + "</sspId></sspIds>"));
            }
            builder.Pu("</sharedServiceIds>");

            builder.Pu("<termSetIds>");
            if (!LA.Gh(termSetId))
            {
                builder.Pu(LA.Gv("<termSetIds><termSetId>" + termSetId + "</termSetId></termSetIds>"));
            }
            builder.Pu("</termSetIds>");

            builder.Pu("<lcid>");
            if (!LA.Gh(lcid))
            {
                builder.Pu(lcid);
            }
            builder.Pu("</lcid>");

            // A single dateTime and a single version are sent, each wrapped once in its own list
            // element.
            builder.Pu("<clientTimeStamps>");
            if (!LA.Gh(dateTime))
            {
                builder.Pu(LA.Gv("<dateTimes><dateTime>" + dateTime + "</dateTime></dateTimes>"));
            }
            builder.Pu("</clientTimeStamps>");

            builder.Pu("<clientVersions>");
            if (!LA.Gh(version))
            {
                builder.Pu(LA.Gv("<versions><version>" + version + "</version></versions>"));
            }
            builder.Pu("</clientVersions>");
            builder.Pu("</GetTermSets></soap12:Body></soap12:Envelope>");

            return builder.ToString();
        }

        private string PrepareChildTermsRequest(string termStoreId, string termSetId, string lcid, string termid)
        {
            // Builds the body the same way as PrepareTermSetsRequest, but every value is written
            // as given, with no LA.Gv call.
            JqO builder = new JqO();
            builder.Pu("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            builder.Pu("<soap12:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\">");
            builder.Pu("<soap12:Body>");
            builder.Pu("<GetChildTermsInTerm xmlns=\"http://schemas.microsoft.com/sharepoint/taxonomy/soap/\">");

            builder.Pu("");
            if (!LA.Gh(termStoreId))
            {
                builder.Pu(termStoreId);
            }
            builder.Pu("");

            builder.Pu("<termSetId>");
            if (!LA.Gh(termSetId))
            {
                builder.Pu(termSetId);
            }
            builder.Pu("</termSetId>");

            builder.Pu("<lcid>");
            if (!LA.Gh(lcid))
            {
                builder.Pu(lcid);
            }
            builder.Pu("</lcid>");

            builder.Pu("<termId>");
            if (!LA.Gh(termid))
            {
                builder.Pu(termid);
            }
            builder.Pu("</termId>");
            builder.Pu("</GetChildTermsInTerm></soap12:Body></soap12:Envelope>");

            return builder.ToString();
        }


        private void OutputRows(Kp context, JAL rows)
        {
            // Each key is compared through JqD.t against a fixed chain of names, and the first
            // matching branch wins. Matches are written under mapped output names: both "name" and
            // "requestlanguage" go to nameinrequestedlang, "contact" to termsetcontact and "value"
            // to termlabelvalue. Any unmatched key is written under its own name.
            for (int r = 0; r < rows.m(); r++)
            {
                JAC row = (JAC)rows.m(r);
                JAN keys = row.H();
                while (keys.Tq())
                {
                    object key = keys.TA();
                    String keyStr = key.ToString();
                    // Every branch calls value.ToString(), so a row holding a null value throws
                    // NullReferenceException.
                    object value = row.S(key);
                    if (JqD.t(keyStr, "id"))
                    {
                        context.SetOutput("id", value.ToString());
                    }
                    else if (JqD.t(keyStr, "description"))
                    {
                        context.SetOutput("description", value.ToString());
                    }
                    else if (JqD.t(keyStr, "name"))
                    {
                        context.SetOutput("nameinrequestedlang", value.ToString());
                    }
                    else if (JqD.t(keyStr, "isopen"))
                    {
                        context.SetOutput("isopen", value.ToString());
                    }
                    else if (JqD.t(keyStr, "istaggingavailable"))
                    {
                        context.SetOutput("istaggingavailable", value.ToString());
                    }
                    else if (JqD.t(keyStr, "deprecated"))
                    {
                        context.SetOutput("deprecated", value.ToString());
                    }
                    else if (JqD.t(keyStr, "internalid"))
                    {
                        context.SetOutput("internalid", value.ToString());
                    }
                    else if (JqD.t(keyStr, "contact"))
                    {
                        context.SetOutput("termsetcontact", value.ToString());
                    }
                    else if (JqD.t(keyStr, "wssidlist"))
                    {
                        context.SetOutput("wssidlist", value.ToString());
                    }
                    else if (JqD.t(keyStr, "containerdesc"))
                    {
                        context.SetOutput("containerdesc", value.ToString());
                    }
                    else if (JqD.t(keyStr, "singletermlabeldesc"))
                    {
                        context.SetOutput("singletermlabeldesc", value.ToString());
                    }
                    else if (JqD.t(keyStr, "isdefaultlabel"))
                    {
                        context.SetOutput("isdefaultlabel", value.ToString());
                    }
                    else if (JqD.t(keyStr, "value"))
                    {
                        context.SetOutput("termlabelvalue", value.ToString());
                    }
                    else if (JqD.t(keyStr, "belongsto"))
                    {
                        context.SetOutput("belongsto", value.ToString());
                    }
                    else if (JqD.t(keyStr, "requestlanguage"))
                    {
                        context.SetOutput("nameinrequestedlang", value.ToString());
                    }
                    else if (JqD.t(keyStr, "istaggingavailable"))
                    {
                        context.SetOutput("istaggingavailable", value.ToString());
                    }
                    else if (JqD.t(keyStr, "termsetid"))
                    {
                        context.SetOutput("termsetid", value.ToString());
                    }
                    else if (JqD.t(keyStr, "pertainingtoterm"))
                    {
                        context.SetOutput("pertainingtoterm", value.ToString());
                    }
                    else if (JqD.t(keyStr, "termpath"))
                    {
                        context.SetOutput("termpath", value.ToString());
                    }
                    else if (JqD.t(keyStr, "termpathoftermwithids"))
                    {
                        context.SetOutput("termpathoftermwithids", value.ToString());
                    }
                    else if (JqD.t(keyStr, "childterms"))
                    {
                        context.SetOutput("childterms", value.ToString());
                    }
                    else if (JqD.t(keyStr, "haschildterms"))
                    {
                        context.SetOutput("haschildterms", value.ToString());
                    }
                    else if (JqD.t(keyStr, "termsetid"))
                    {
                        context.SetOutput("termsetid", value.ToString());
                    }
                    else
                    {
                        context.SetOutput(keyStr, value.ToString());
                    }
                }
                // PushItem runs only when row.Q() is not 0, so such a row's key loop can set
                // outputs without an item being pushed.
                if (!(row.Q() == 0))
                {
                    context.PushItem();
                }
            }
        }
    }
}
