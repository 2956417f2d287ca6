/*
 * Sends the url a body with POST, PUT or PATCH and publishes the response as outputs. Exec checks
 * method and formencoding, then the shared inputs through VNP.Q, before calling the inherited w.
 * The override gk picks the method and builds the body in sbFormEnc: from paramname#/paramvalue#
 * pairs (URL-style text, or multipart fields via post_conn), or from postdata/putdata. It also
 * settles contenttype, optionally adds an OAuth Authorization value, and sends through JZ.
 */
using System;
using MelmeTro;
using dwo240f;

namespace dwo240f
{
    class VNT : VB, RSBOperation
    {
        public String Info()
        {
            // Along with the shared VNP fragments, this adds dxz for the paramname#/paramvalue#
            // inputs.
            String sTmp = "<rsb:info desc='Post data to a URL using the HTTP post method.'>" + VNP.E + VNP.l + VNP.K +
            "<input name=header:name#            desc='The name for each custom header to pass with the request.' />" +
            "<input name=header:value#           desc='The value for each custom header to pass with the request.' />" + VNP.dxz +
                       "<input name=url                 desc='The destination URL. It is required. Default is empty'/>" +
                       "<input name=postdata            desc='Data to include in the post. Use file:// followed by a file path to post the contents of a file. Default is empty' />" +
                       "<input name=contenttype         desc='The content type for the post. Default is application/x-www-form-urlencoded' />" +
                       "<input name=formencoding        desc='When encoding paramname# and paramvalue#, the format to use. Valid values are URLENCODED and FORMDATA. Default is URLENCODED' />" +
                       "<input name=method              desc='The HTTP Method. Valid values are POST,PUT, and PATCH. Default is POST' />" +
                       "</rsb:info>";

            return sTmp;
        }

        public void Exec(RSBContext rsbContext)
        {
            // The method and formencoding checks run before VNP.Q, so their EM comes first when
            // several inputs are bad.
            if (!(LA.Gh(rsbContext.GetInput("method")) || LA.NL(rsbContext.GetInput("method"), "PUT") || LA.NL(rsbContext.GetInput("method"), "PATCH") || LA.NL(rsbContext.GetInput("method"), "POST")))
            {
                throw new EM("method should be set to one of these values: PUT, PATCH, POST");
            }

            if (!(LA.Gh(rsbContext.GetInput("formencoding")) || LA.NL(rsbContext.GetInput("formencoding"), "URLENCODED") || LA.NL(rsbContext.GetInput("formencoding"), "FORMDATA")))
            {
                throw new EM("formencoding should be set to one of these values: URLENCODED, FORMDATA");
            }

            VNP.Q(rsbContext);

            w(rsbContext);

        }

        protected override void gk(RSBContext rsbContext)
        {
            String sMethod = rsbContext.GetInput("method");
            // When method is unset, an unset putdata gives "POST" and a set putdata gives "PUT".
            if (LA.Gh(sMethod))
            {
                if (LA.Gh(rsbContext.GetInput("putdata")))
                {
                    sMethod = "POST";
                }
                else
                {
                    sMethod = "PUT";
                }
            }
            // LA.TL is reached only when LA.NE(sMethod, "POST") is true and LA.R() is also true.
            if (LA.NE(sMethod, "POST") && LA.R())
            {
                LA.TL(rsbContext, null);
            }

            aeb = rsbContext;
            RSBItem request = VNP.y(rsbContext);
            // r is true only when followredirects was NOTHROW and was rewritten to false; it is
            // used only in the catch block.
            bool r = VNP.a(request);
            VJ connection = VNP.H(rsbContext, request);
            
            Ju post_conn = new Ju(connection);

            String postdata = rsbContext.GetInput("postdata");
            // A missing postdata falls back to putdata, so either input supplies the body.
            if (LA.Gh(postdata))
            {
                postdata = rsbContext.GetInput("putdata");
            }


            String contenttype = rsbContext.GetInput("contenttype");
            String version = rsbContext.GetInput("version");
            JqO sbFormEnc = new JqO();
            // Parameters are used only when there is no body from postdata or putdata; otherwise
            // paramname# and paramvalue# are ignored.
            if (LA.Gh(postdata))
            {
                if (rsbContext.GetInputCount("paramname") > 0)
                {
                    int paramnames = rsbContext.GetInputCount("paramname");
                    int paramvalues = rsbContext.GetInputCount("paramvalue");
                    // The counts must match exactly; for example, 2 names with 1 value throws
                    // before any encoding starts.
                    if (paramnames != paramvalues)
                    {
                        throw new EM("Mismatch between the paramname and paramvalue parameters.");
                    }

                    Boolean formdata = LA.NL(rsbContext.GetInput("formencoding"), "FORMDATA");
                    if (formdata)
                    {
                        // With FORMDATA the pairs go to post_conn as fields, and sbFormEnc stays
                        // empty.
                        connection.Wu("MULTIPARTFORMDATA");
                    }


                    for (int i = 0; i < paramnames; i++)
                    {
                        string name = rsbContext.GetInput("paramname", i);
                        string value = rsbContext.GetInput("paramvalue", i);
                        if (formdata)
                        {
                            if (value.StartsWith("file:///"))
                            {
                                try
                                {
                                    post_conn.Q(name, LA.l(new JqE(JqD.H(value, "file:///".Length))));

                                }
                                catch (Exception)
                                {
                                    throw new EM("Unable to open the file.");
                                }
                            }
                            else
                            {
                                post_conn.c(name, value);
                            }


                        }
                        else
                        {
                            if (value.StartsWith("file:///"))
                            {
                                throw new EM("file:///filename is only supported for FORMDATA formencoding (URLENCODED,FORMDATA).");
                            }


                            // The "&" goes between pairs only, so names a and b with values 1 and
                            // 2 give "a=<1>&b=<2>" with each value encoded. Names are appended as
                            // given.
                            if (i > 0)
                            {
                                sbFormEnc.Pu("&");
                            }


                            sbFormEnc.Pu(name);
                            sbFormEnc.Pu("=");
                            // Values pass through LA.Gx except when version is exactly "1.0", in
                            // which case LA.GM is used.
                            if (LA.Gh(version) || !version.Equals("1.0"))
                            {
                                sbFormEnc.Pu(LA.Gx(value));
                            }
                            else
                            {
                                sbFormEnc.Pu(LA.GM(value));
                            }


                        }

                    }

                }

            }
            else
            {
                if (postdata.StartsWith("file://"))
                {
                    if (LA.Gh(contenttype))
                    {
                        contenttype = (GetContentType(JqD.H(postdata, 7)));
                    }


                    sbFormEnc.Pu(postdata);
                }
                else
                {
                    // Without a contenttype, LA.NE(sMethod, "POST") chooses between
                    // application/x-www-form-urlencoded and text/html. In the parameter branch
                    // above, contenttype is left as given.
                    if (LA.Gh(contenttype))
                    {
                        if (LA.NE(sMethod, "POST"))
                        {
                            contenttype = "application/x-www-form-urlencoded";
                        }

                        else
                        {
                            contenttype = "text/html";
                        }

                    }

                    // Only this exact, case-sensitive content type gets the same Gx/GM encoding as
                    // the parameters; any other type sends postdata unchanged.
                    if (contenttype.Equals("application/x-www-form-urlencoded"))
                    {
                        if (LA.Gh(version) || !version.Equals("1.0"))
                        {
                            sbFormEnc.Pu(LA.Gx(postdata));
                        }
                        else
                        {
                            sbFormEnc.Pu(LA.GM(postdata));
                        }


                    }
                    else
                    {
                        sbFormEnc.Pu(postdata);
                    }


                }




            }

            // post_conn.c(string) receives a body only when sbFormEnc is non-empty, which is never
            // the case for FORMDATA.
            if (sbFormEnc.i() > 0)
            {
                post_conn.c(sbFormEnc.ToString());
            }


            // Because && binds tighter than ||, this holds only when LA.Gh(version) is false and
            // version is exactly "1.0" or "2.0".
            if (!(LA.Gh(version) || !version.Equals("1.0") && !(version.Equals("2.0"))))
            {
                JfC oAuthConfiguration = JfC.bM(rsbContext);
                oAuthConfiguration.Mv(contenttype);
                // The body from post_conn.BW() joins the OAuth configuration only when sbFormEnc
                // produced one; the content type is always given.
                if (sbFormEnc.i() > 0)
                {
                    oAuthConfiguration.Jo(post_conn.BW());
                }


                connection.G("Authorization", JfB.K(oAuthConfiguration, sMethod, connection.QH()));

            }


            // Wv receives contenttype as settled above, which may still be unset on the parameter
            // path.
            connection.Wv(contenttype);

            String str = @"";
            try
            {
                // str stays "" when the exception below is swallowed, so the content and rss:guid
                // outputs are then computed from an empty string.
                str = new JZ().o(post_conn, sMethod);
            }
            catch (RSBException)
            {
                // This is the same rule as in VNC: a NOTHROW request ending with BB() between 300
                // and 399 keeps going, and any other failure propagates.
                bool isRedirect = r && VNP.S(post_conn);
                if (!isRedirect)
                {
                    throw;
                }
            }
            finally
            {
                post_conn.v();
            }

            rsbContext.SetOutput("statuscode", post_conn.BM());
            rsbContext.SetOutput("rss:guid", VNP.R(str));

            if (!(post_conn.H().Equals(@"") || post_conn.F().Equals(@"")))
            {
                rsbContext.SetOutput("ssl:issuer", post_conn.H());
                rsbContext.SetOutput("ssl:subject", post_conn.F());
            }

            JAC cookies_out = post_conn.t();
            JAC pcookies_out = post_conn.x();
            VNP.j(rsbContext, cookies_out);
            VNP.n(rsbContext, pcookies_out);
            rsbContext.SetOutput("content", str);
            // The pushed item's title uses the chosen method, e.g. "PUT to " followed by the url.
            rsbContext.PushItem(sMethod + " to " + rsbContext.GetInput("url"), str);

        }

        /// <summary>
        /// Compares the extension from the LA calls with exact strings; anything that is not
        /// listed, including no extension, gives application/octet-stream.
        /// </summary>
        private static String GetContentType(String filename)
        {
            String ext = LA.jB(LA.LU(LA.a(filename), @""));
            if (ext.Equals(".txt"))
            {
                return "text/plain";
            }
            else if (ext.Equals(".xml"))
            {
                return "application/xml";
            }
            else if (ext.Equals(".jpg") || ext.Equals(".jpeg"))
            {
                return "image/jpeg";
            }
            else if (ext.Equals(".png"))
            {
                return "image/png";
            }
            else if (ext.Equals(".json"))
            {
                return "application/json";
            }
            else
            {
                return "application/octet-stream";
            }

        }

    }

    
}
