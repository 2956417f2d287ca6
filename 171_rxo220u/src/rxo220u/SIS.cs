/*
 * Storage handler for the HTTP and HTTPS kinds, where a resource is a single URL. Fr sends one
 * request using the context's "method" setting in upper case. Fu sends DELETE and returns Sen.j of
 * the response. Fv returns a one-entry list naming the URL as "streamedtable". SendRequest builds
 * the query string or body from context settings, attaches a signature when either scheme's
 * settings are present, and stores the ct in the http field for Bk and yI.
 */
using System;

namespace rxo220u
{
    internal class SIS : SMQ, IX
    {
        /// <summary>
        /// Holds the ct from the last SendRequest. Fu reads its result, and Bk and yI act on it;
        /// both do nothing before the first request.
        /// </summary>
        private ct http;

        private readonly Seh context;

        private readonly SeV listener;

        public SIS(Seh context, SeV listener)
        {
            this.context = context;
            this.listener = listener;
        }

        public void Fr(SeS resource)
        {
            this.SendRequest(this.context.Y("method", "GET").ToUpper(), resource.S());
        }

        public void Bk()
        {
            if (this.listener != null)
            {
                this.listener.w();
            }
            if (this.http != null)
            {
                this.http.l();
            }
        }

        public SIl Fv(SeS resource)
        {
            SIl entries = Sen.K(this.context);
            entries.Add(new SeS(this.context.Y(), SRJ.K(resource.S()), "streamedtable", true));
            return entries;
        }

        public bool Fu(SeS resource)
        {
            try
            {
                this.SendRequest("DELETE", resource.S());
                // Any exception, including a count mismatch thrown by SendRequest, goes to Sen.E
                // and gives false.
                return Sen.j(this.http.C());
            }
            catch (Exception exception)
            {
                Sen.E(this.context.R(), exception);
                return false;
            }
        }

        public void NP(SeS source, SeS destination)
        {
            throw new pS("The 'COPY' operation is not supported for this storage.");
        }

        public void NQ(SeS source, SeS destination)
        {
            throw new pS("The 'MOVE' operation is not supported for this storage.");
        }

        public void Ng(SeS resource, cIZ content)
        {
            throw new pS("The 'UPLOAD' operation is not supported for this storage.");
        }

        public void yI()
        {
            if (this.listener != null)
            {
                this.listener.O();
            }
            if (this.http != null)
            {
                this.http.j();
            }
        }

        public static Sec[] K()
        {
            return new Sec[] { Sec.HTTP, Sec.HTTPS };
        }

        private bool UsesLocalFiles(SB request)
        {
            // Returns false only when every listed context and request value is empty. jt() and
            // jz() may also be non-empty when pO.h rejects them. Any other value marks the request
            // as using local files.
            if (pO.YF(this.context.K("")) && pO.YF(request.La()) && pO.YF(request.Ld()) && (pO.YF(request.jt()) || !pO.h(request.jt())) && (pO.YF(request.jz()) || !pO.h(request.jz())) && pO.YF(request.jj()))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private void SendRequest(string method, string url)
        {
            string body = null;
            string contentType = this.context.K("contenttype");
            string version = this.context.Y("version", "Disabled");
            string token = this.context.K("token");
            string data = this.context.K("data");
            bool encodePostData = pO.QH(this.context.K("encodepostdata"), true);
            SB request = new SB(this.context.j());
            request.ly(0x989680);
            request.lx(url);
            request.x(this.context.Y("accept", ""));
            request.ds(this.context.j("errormsgxpath", 0));
            ckS parameters = new ckS();
            // Parameters are built only when no "data" setting is given. The customurlparams text
            // comes first, followed by paramname/paramvalue pairs joined with "&".
            if (pO.YF(data))
            {
                if (!pO.YF(this.context.K("customurlparams")))
                {
                    parameters.Mg(this.context.K("customurlparams"));
                }
                if (this.context.O("paramname") > 0)
                {
                    int nameCount = this.context.O("paramname");
                    int valueCount = this.context.O("paramvalue");
                    // Names and values pair by index, so their counts must match. For example, two
                    // names with one value throw pS before any request is made.
                    if (nameCount != valueCount)
                    {
                        throw new pS("Mismatch between paramname and paramvalue parameters.");
                    }
                    for (int i = 0; i < nameCount; i++)
                    {
                        string name = this.context.j("paramname", i);
                        string value = this.context.j("paramvalue", i);
                        if (parameters.Y() > 0)
                        {
                            parameters.Mg("&");
                        }
                        parameters.Mg(name);
                        parameters.Mg("=");
                        // Version "1.0" encodes each value with pO.YC, and any other version uses
                        // pO.YL. The same choice applies to form-encoded data below.
                        if (!pO.YF(version) && version.Equals("1.0"))
                        {
                            parameters.Mg(pO.YC(value));
                        }
                        else
                        {
                            parameters.Mg(pO.YL(value));
                        }
                    }
                }
            }
            if (method.Equals("GET") || method.Equals("DELETE"))
            {
                if (parameters.Y() > 0)
                {
                    // When "?" is absent or at index 0, "?params" is appended; otherwise "&params"
                    // is, so "path?a=1" with "b=2" becomes "path?a=1&b=2".
                    if (url.IndexOf('?') <= 0)
                    {
                        url = string.Concat(url, "?", parameters.ToString());
                    }
                    else
                    {
                        url = string.Concat(url, "&", parameters.ToString());
                    }
                }
                request.lx(url);
                // A GET can still carry the data setting as a body, but a DELETE never has one.
                if (method.Equals("GET") && !pO.YF(data))
                {
                    body = data;
                }
            }
            else if (method.Equals("POST") || method.Equals("PUT") || method.Equals("PATCH"))
            {
                // Body-carrying methods default to form encoding. Data is encoded only when
                // encodepostdata is on and the type is form encoding; otherwise it is added
                // verbatim.
                if (pO.YF(contentType))
                {
                    contentType = "application/x-www-form-urlencoded";
                }
                if (!pO.YF(data))
                {
                    if (!encodePostData || !contentType.Equals("application/x-www-form-urlencoded"))
                    {
                        parameters.Mg(data);
                    }
                    else if (!pO.YF(version) && version.Equals("1.0"))
                    {
                        parameters.Mg(pO.YC(data));
                    }
                    else
                    {
                        parameters.Mg(pO.YL(data));
                    }
                }
                // Any other method gets no body, and its URL stays as set at the start, without
                // parameters.
                body = parameters.ToString();
            }
            request.dW(contentType);
            // Version 1.0 or 2.0 with a token uses SlV and SlB to produce the value given to dI,
            // and signs the body only when parameters were built. Otherwise, when both AccessKey
            // and SecretKey are set, they go to SRV.m, with "" passed when there is no body.
            if (!pO.YF(version) && (version.Equals("1.0") || version.Equals("2.0")) && !pO.YF(token))
            {
                SlV signer = SlV.Up(this.context.x());
                signer.mk(contentType);
                signer.C(pO.Qf(this.context.K("sign_method"), "HMAC-SHA1"));
                signer.mk(contentType);
                if (parameters.Y() > 0)
                {
                    signer.z(body);
                }
                request.dI(SlB.n(signer, method, url));
            }
            else if (!pO.YF(this.context.K("AccessKey")) && !pO.YF(this.context.K("SecretKey")))
            {
                if (body == null)
                {
                    SRV.m(request, this.context.K("AccessKey"), this.context.K("SecretKey"), url, method, "");
                }
                else
                {
                    SRV.m(request, this.context.K("AccessKey"), this.context.K("SecretKey"), url, method, body);
                }
            }
            if (!pO.YF(body) && body.StartsWith("file://") || this.UsesLocalFiles(request))
            {
                this.context.K().A(On.s, "ReadFromLocalFile");
            }
            this.http = new ct(request);
            this.http.d(this.listener);
            // A body takes precedence over form variables. Form variables are added only when
            // there is no body, request.x() equals "multipartformdata" and formvarname entries
            // exist, with the same count check as for URL parameters.
            if (!pO.YF(body))
            {
                this.http.f(body);
            }
            else if (request.x() != null && request.x().Equals("multipartformdata") && this.context.O("formvarname") > 0)
            {
                int nameCount = this.context.O("formvarname");
                int valueCount = this.context.O("formvarvalue");
                if (nameCount != valueCount)
                {
                    throw new pS("Mismatch between formvarname and formvarvalue parameters.");
                }
                for (int j = 0; j < nameCount; j++)
                {
                    string name = this.context.j("formvarname", j);
                    string value = this.context.j("formvarvalue", j);
                    this.http.G(name, value);
                }
            }
            this.http.G(method);
        }
    }
}
