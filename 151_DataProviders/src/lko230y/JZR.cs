/*
 * S3 PUT object job for one chunk, run under the JTl retry loop. Dg builds the URL from the host
 * and object path, hashes the chunk, sets headers, signs with JTZ.R and sends the bytes. Om
 * failures reach JTl unchanged for a retry; others are converted by JTZ.I from the response body.
 */
using System;

namespace lko230y
{
    internal sealed class JZR : JTl
    {
        protected internal override void Dg()
        {
            JRG options = FUx.R();
            iG.X(options, R);
            string host = JTZ.R(this.settings.r, this.settings.R);
            string path = JTm.m(this.settings.s, this.settings.n);
            JJE url = new JJE();
            url.CM("").CM(host).CM("/").CM(path);
            // Hex SHA-256 of the payload, used both as x-amz-content-sha256 and as the payload
            // hash in the signature.
            string payloadHash = aE.JV(aE.Bh(iG.CC("SHA256", payload), false));
            // Timestamps are fresh on each attempt, since JTl calls Dg again for every retry.
            string[] dates = JTZ.X();
            JD request = new JD(options, R.OH());
            request.adg(url.ToString());
            request.B("x-amz-s3-version", "2009-02-01");
            string authorization;
            JJ body;
            Jw client;

            if (!aE.BF(this.settings.x))
            {
                request.B("x-amz-security-token", this.settings.x);
            }

            JTm.I(request, this.settings.i);
            request.B("x-amz-content-sha256", payloadHash);
            request.B("x-amz-date", dates[0]);
            request.B("Date", dates[1]);
            // The region name is mapped through JTZ.t and the path is the canonical path. The
            // headers set above, including the optional session token, are the ones signed.
            authorization = JTZ.R("PUT", path, 
                JTZ.t(this.settings.F), this.settings.J, 
                this.settings.B, payloadHash, dates, request);
            request.FR(authorization);
            request.Fa("application/octet-stream");
            request.Jn(true);
            request.JY(new int[] { 500 });
            body = new JJ(request, true);
            body.X(payload);
            client = new Jw();

            try {
                try {
                    client.G(body, "PUT");
                } catch (Om) {
                    throw;
                } catch (Exception 
                    ex) 
                {
                    throw JTZ.I(client.S(), ex);
                }
            }
            finally
            {
                body.P();
            }
        }

        public JZR(OU b, JZY d, wJ e) : base(e)
        {
            this.settings = d;
            payload = b.F();
        }

        private JZY settings;
        private byte[] payload;
    }
}
