/*
 * S3 cleanup job run once through JTT. DQ builds the host and object path from settings, then
 * either deletes that one object or, when Y is set, deletes every object whose key starts with the
 * path. The prefix delete alternates a listing GET and a multi-object delete POST until the
 * listing is no longer truncated. All requests go through R, which signs them with Signature
 * Version 4 and converts error bodies into exceptions.
 */
using System;

namespace lko230y
{
    internal sealed class JZF : JTT
    {
        public JZF(JZY b, wJ d) : base(d)
        {
            settings = b;
        }

        public void R(string b, string d)
        {
            // Path d goes both into the URL and into the signature as the canonical path.
            this.R("DELETE", b, d, new byte[0], false);
        }

        /// <summary>
        /// Each round lists keys under the prefix and deletes what it got. Since deleted keys no
        /// longer show, the next listing of the same prefix returns the keys still left. It stops
        /// when a listing is empty or not truncated.
        /// </summary>
        public void F(string b, string d)
        {
            bool truncated = false;

            do
            {
                string response;
                string query;

                // Slashes in the prefix are escaped, so "logs/a" becomes "?prefix=logs%2Fa".
                if (aE.BF(d))
                    query = "";
                else
                    query = "?prefix=" + d.Replace("/", "%2F");

                response = this.R("GET", b, query, new byte[0], true);
                JZF.ListResultHandler handler = new JZF.ListResultHandler();
                BTF document = new JGa().I();
                nZ reader = new nZ(document);
                reader.I(handler);
                // Reads the response twice: Contents rows supply the keys and the ListBucketResult
                // row supplies IsTruncated, both into the same handler.
                reader.R(response, "/ListBucketResult/Contents");
                reader.R(response, "/ListBucketResult");
                FUD<string> keys = handler.R();

                if (keys.YV() == 0)
                    break;

                JJE builder = new JJE();
                builder.CM("<Delete xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\">");
                JBT<string> enumerator = keys.y();

                try
                {
                    while (enumerator.MoveNext())
                    {
                        string current = enumerator.Current;
                        builder.CM("<Object><Key>").CM(current).CM("</Key></Object>");
                    }
                }
                finally
                {
                    if (enumerator != null)
                        ((IDisposable)enumerator).Dispose();
                }

                builder.CM("<Quiet>false</Quiet></Delete>");
                byte[] body = aE.Jc(builder.ToString());
                // Digest of the body, encoded with aE.Bl and sent as Content-MD5.
                shQ digest = new shQ();
                digest.A(7);
                digest.c(false);
                digest.S(body);
                digest.F();
                string contentMd5 = aE.Bl(digest.R());

                // R copies settings.i onto the request before signing, so putting the header here
                // is what gets it signed and sent.
                if (settings.i == null)
                    settings.i = new JBm();

                settings.i.w("Content-MD5", contentMd5);
                string deleteQuery = "?delete";
                response = this.R("POST", b, deleteQuery, body, true);
                // Error rows in the delete result set the handler's message, and any message stops
                // the loop with an exception.
                reader.R(response, "/DeleteResult/Error");

                if (!aE.BF(handler.B()))
                    throw new Exception(handler.B());

                truncated = handler.F();
            } while (truncated);
        }

        /// <summary>
        /// Parameters: b is the method, d the host, e the path or query appended after "/", f the
        /// body, and j passes status 500 to request.JY. The signed path argument is e, so for a
        /// query such as "?delete" the canonical path is "/".
        /// </summary>
        public string R(string b, string d, string e, byte[] f, bool j)
        {
            JRG options = FUx.R();
            iG.X(options, base.R);
            JJE url = new JJE();
            url.CM("").CM(d).CM("/").CM(e);
            string payloadHash = aE.JV(aE.Bh(iG.CC("SHA256", f), false));
            string[] dates = JTZ.X();
            JD request = new JD(options, base.R.OH());
            request.adg(url.ToString());
            request.B("x-amz-s3-version", "2009-02-01");
            string authorization;
            JJ body;
            Jw client;
            string response;

            if (!aE.BF(settings.x))
            {
                request.B("x-amz-security-token", settings.x);
            }

            // All headers are set before JTZ.R runs, since it signs exactly the headers on the
            // request.
            JTm.I(request, settings.i);
            request.B("x-amz-content-sha256", payloadHash);
            request.B("x-amz-date", dates[0]);
            request.B("Date", dates[1]);
            authorization = JTZ.R(b, e, JTZ.t(settings.F), 
                settings.J, settings.B, 
                payloadHash, dates, request);
            request.FR(authorization);
            request.Fa("application/octet-stream");

            if (j)
            {
                request.JY(new int[] { 500 });
            }

            body = new JJ(request, true);
            body.X(f);
            client = new Jw();

            try
            {
                response = client.G(body, b);
                return response;
            }
            catch (Om)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw JTZ.I(client.S(), ex);
            }
            finally
            {
                // Releases the request body whether the call succeeds or fails.
                body.P();
            }
        }

        public override void DQ()
        {
            // settings.r picks the virtual-hosted or path-style host and R is the bucket. The
            // object path joins folder s with name n.
            string b = JTZ.R(settings.r, settings.R);
            string d = JTm.m(settings.s, settings.n);

            if (settings.Y)
            {
                this.F(b, d);
            }
            else
            {
                this.R(b, d);
            }
        }

        private JZY settings;

        /// <summary>
        /// Collects rows from list and delete responses: every Key value, the IsTruncated flag
        /// (parsed by aE.FO with false as fallback) and the last Message seen.
        /// </summary>
        private sealed class ListResultHandler : xl
        {
            private FUD<string> keys = new FUD<string>();

            private bool truncated = false;

            private string errorMessage;

            public void EH(BTF b)
            {
                JRG row = b.Cr();
                aE.BB(b.Cp(), row, false);

                for (int i = 0; i < row.uW("Key"); i++)
                {
                    string key = row.LL("Key", i);
                    this.keys.Add(key);
                }

                if (row.uW("IsTruncated") > 0)
                {
                    this.truncated = aE.FO(row.uV("IsTruncated"), false);
                }

                if (row.uW("Message") > 0)
                {
                    this.errorMessage = row.uV("Message");
                }
            }

            public void Ea(FUD<JRG> b)
            {
            }

            public FUD<string> R()
            {
                FUD<string> result = this.keys;
                return result;
            }

            public bool F()
            {
                bool result = this.truncated;
                return result;
            }

            public string B()
            {
                string result = this.errorMessage;
                return result;
            }
        }
    }
}
