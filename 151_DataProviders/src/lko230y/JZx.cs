/*
 * Azure delete-blob job run once through JTT. DQ builds the blob URL, signs a DELETE with
 * SharedKey, sends it and releases the request. Om errors pass through unchanged; others are
 * converted by JZB.R from the response body.
 */
using System;

namespace lko230y
{
    internal sealed class JZx : JTT
    {
        public override void DQ()
        {
            JRG options = FUx.R();
            iG.X(options, R);
            string account = this.settings.f;
            string host = JZB.R(account);
            string container = this.settings.s;
            string blobName = this.settings.i;
            // Joins folder settings.O with name settings.i, the same path the JZJ block uploads
            // use.
            string blobPath = JTm.m(this.settings.O, blobName);

            string url = new JJE().CM("").CM(host).CM("/")
                .CM(container)
                .CM("/")
                .CM(blobPath).ToString();

            JD request = new JD(options, R.OH());
            string date = JZB.R();

            // The verb, then eleven empty lines for the standard headers, since the request has no
            // body, length or type. Then come x-ms-date and the resource, with no query lines
            // because the URL has none.
            string stringToSign = new JJE()
                .CM("DELETE").CM("\n")
                .CM("\n")
                .CM("\n")
                .CM("\n")
                .CM("\n")
                .CM("\n")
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
                .CM(blobPath).ToString();

            byte[] key = aE.JR(this.settings.E);
            request.adg(url);
            string authorization = JZB.R(account, key, stringToSign);
            request.FR(authorization);
            request.B("x-ms-date", date);
            request.B("x-ms-version", "2015-02-21");
            JTm.I(request, this.settings.R);
            JJ body = new JJ(request, true);
            Jw client = new Jw();

            try
            {
                try
                {
                    client.G(body, "DELETE");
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
                body.P();
            }
        }

        public JZx(JTU b, wJ d) : base(d)
        {
            this.settings = b;
        }

        private JTU settings;
    }
}
