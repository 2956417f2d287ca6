/*
 * Azure Put Block job for one chunk, run under the JTl retry loop. Dg builds a fresh signed PUT
 * carrying the chunk bytes and its block id, sends it and releases it. Om errors pass through for
 * JTl to retry; others are converted by JZB.R from the response body. The block becomes part of
 * the blob only when the owner's later block-list commit names its id.
 */
using System;

namespace lko230y
{
    internal sealed class JZJ : JTl
    {
        protected internal override void Dg()
        {
            // Built on each attempt, so every retry gets a new x-ms-date and signature.
            JJ request = this.BuildRequest(this.blockId);
            Jw client = new Jw();

            try
            {
                try
                {
                    client.G(request, "PUT");
                }
                catch (Om)
                {
                    throw;
                }
                catch (Exception 
                    ex)
                {
                    throw JZB.R(client.S(), ex);
                }
            }
            finally
            {
                request.P();
            }
        }

        /// <summary>
        /// The URL query carries blockid and comp=block. The same pair appears in the string to
        /// sign, sorted by name with blockid before comp.
        /// </summary>
        private JJ BuildRequest(string b)
        {
            JRG options = FUx.R();
            iG.X(options, R);
            string account = this.settings.f;
            string host = JZB.R(account);
            string container = this.settings.s;
            string blobName = this.settings.i;
            string blobPath = JTm.m(this.settings.O, blobName);

            string url = new JJE().CM("").CM(host).CM("/")
                .CM(container)
                .CM("/")
                .CM(blobPath)
                .CM("?")
                .CM("blockid=" + b).CM("&")
                .CM("comp=block").ToString();

            JD request = new JD(options, R.OH());
            string date = JZB.R();

            // Same line layout as the commit request. The length line and the "text/plain;
            // charset=UTF-8" type must match the Content-Length and content type headers set
            // below.
            string stringToSign = new JJE()
                .CM("PUT").CM("\n")
                .CM("\n")
                .CM("\n")
                .CM(payload.Length + "\n")
                .CM("\n")
                .CM("text/plain; charset=UTF-8\n")
                .CM("\n")
                .CM("\n")
                .CM("\n")
                .CM("\n")
                .CM("\n")
                .CM("\n")
                .CM("x-ms-date:").CM(date).CM("\n")
                .CM("" + "/")
                .CM(account)
                .CM("/")
                .CM(container)
                .CM("/")
                .CM(blobPath)
                .CM("\n")
                .CM("blockid:" + b)
                .CM("\n")
                .CM("comp:block").ToString();

            byte[] key = aE.JR(this.settings.E);
            request.adg(url);
            string authorization = JZB.R(account, key, stringToSign);
            request.FR(authorization);
            request.Fa("text/plain; charset=UTF-8");
            request.B("Content-Length", "" + payload.Length);
            request.B("x-ms-date", date);
            request.B("x-ms-version", "2015-02-21");
            JTm.I(request, this.settings.R);
            JJ result = new JJ(request, true);
            result.X(payload);
            return result;
        }

        /// <summary>
        /// Takes the chunk's bytes from the OU at construction, through b.F().
        /// </summary>
        public JZJ(OU b, JTU d, wJ e, string f) : base(e)
        {
            settings = d;
            payload = b.F();
            blockId = f;
        }

        private JTU settings;

        private byte[] payload;

        private string blockId;
    }
}
