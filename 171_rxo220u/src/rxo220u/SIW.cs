/*
 * Read-only storage handler for the IBMObjectStorage kind returned by w(). The constructor takes
 * AccessKey, SecretKey, Region and BucketName from the context and fixes the signing mode once
 * through ResolveSignatureMode, which throws on missing settings, so a bad configuration fails at
 * construction. Fr builds the object URL with ShV.h and runs Download toward the listener. Fv
 * pages through the bucket with list-type 2 queries, passing each page's rows to ListingCollector
 * until no continuation token remains. Delete, copy, move and upload always throw pS.
 */
using System;

namespace rxo220u
{
    internal sealed partial class SIW : SMQ, IX
    {
        private readonly Seh context;

        private readonly SeV listener;

        private readonly string region;

        private readonly string accessKey;

        private readonly string secretKey;

        private readonly cef engine;

        private readonly string bucketName;

        /// <summary>
        /// Download sets this and calls j() on it in its finally block. Bk and yI act on the last
        /// one created.
        /// </summary>
        private ct http;

        private readonly SIW.eX signatureMode;

        internal SIW(Seh context, SeV listener)
        {
            this.listener = listener;
            this.context = context;
            this.engine = context.x();
            this.accessKey = this.context.U("AccessKey");
            this.secretKey = this.context.U("SecretKey");
            this.region = this.context.U("Region");
            this.bucketName = this.context.w("BucketName");
            this.signatureMode = this.ResolveSignatureMode();
        }

        public static Sec[] w()
        {
            return new Sec[] { Sec.IBMObjectStorage };
        }

        public void Fr(SeS resource)
        {
            string url = ShV.h(this.region, this.bucketName, resource.S(), "");
            this.Download(this.signatureMode, url, this.listener);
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
            cOA settings = this.engine.JZ();
            // The settings come from engine.JZ() and pO.KK once and are reused for every page,
            // with url overwritten on each pass.
            pO.KK(this.context.j(), settings, false);
            SIl entries = Sen.K(this.context);
            SIW.ListingCollector collector = new SIW.ListingCollector(entries);
            string continuationToken = null;
            do
            {
                JQl<pR> query = new JQl<pR>();
                query.Add(new pR("list-type", "2"));
                if (!pO.YF(continuationToken))
                {
                    query.Add(new pR("continuation-token", continuationToken));
                }
                string url = ShV.h(this.region, this.bucketName, "", IV.mm(query, true));
                settings.NI("url", url);
                settings.NI("disablePageProvider", "true");
                // Keys and region are added only for SignatureVersion4; the HmacSHA1 mode adds
                // nothing here.
                if (this.signatureMode.Equals(SIW.eX.SignatureVersion4))
                {
                    settings.NI("AccessKey", this.accessKey);
                    settings.NI("SecretKey", this.secretKey);
                    settings.NI("Region", this.region);
                }
                this.engine.Is(new Shl(), settings, collector);
                // The loop stops when the collector's token is empty after a page, and that token
                // comes from the page's last row.
                continuationToken = collector.NextToken();
            }
            while (!pO.YF(continuationToken));
            return collector.Results();
        }

        public bool Fu(SeS resource)
        {
            throw new pS("The 'DELETE' operation is not supported for this storage.");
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

        private void Download(SIW.eX mode, string url, SeV target)
        {
            SB request = new SB(this.context.j());
            request.x("application/json");
            clp<string, string[]> errorPaths = new clp<string, string[]>();
            string[] paths = new string[] { "/json/message" };
            // The request is given errormessagepath /json/message and errorcodepath /json/code
            // through dR.
            errorPaths.HJ("errormessagepath", paths);
            paths = new string[] { "/json/code" };
            errorPaths.HJ("errorcodepath", paths);
            request.dR(errorPaths);
            request.lx(url);
            // SignatureVersion4 signs through ShV.h with the keys and region. HmacSHA1, the mode
            // chosen for OAUTH, sends the context token as a bearer value.
            if (mode.Equals(SIW.eX.SignatureVersion4))
            {
                ShV.h(request, url, this.accessKey, this.secretKey, this.region);
            }
            else if (mode.Equals(SIW.eX.HmacSHA1))
            {
                request.dI(string.Concat("Bearer ", this.context.K("token")));
            }
            this.http = new ct(request);
            try
            {
                if (target != null)
                {
                    this.http.d(target);
                }
                this.http.q();
            }
            finally
            {
                // j() runs in finally even when q() throws, and yI may call it again later.
                this.http.j();
            }
        }

        private SIW.eX ResolveSignatureMode()
        {
            SIW.eX mode;
            // Checks run in a fixed order: a region is required first; OAUTH then needs a token;
            // otherwise the scheme must be HMAC with both keys. For example, HMAC with no
            // SecretKey throws only after the AccessKey check passes.
            if (pO.YF(this.region))
            {
                throw new Af("500", "A region could not be resolved for this bucket.");
            }
            if (pO.QN(this.context.U("authscheme"), "OAUTH"))
            {
                if (pO.YF(this.context.K("token")))
                {
                    throw new Af("500", "Access Token is null.");
                }
                mode = SIW.eX.HmacSHA1;
                return mode;
            }
            if (!pO.QN(this.context.U("authscheme"), "HMAC"))
            {
                throw new Af("500", "Please select an auth scheme in order to authenticate. Check documentation for more info.");
            }
            if (pO.YF(this.accessKey))
            {
                throw SRl.m("500", "An Access Key must be specified.", new object[0]);
            }
            if (pO.YF(this.secretKey))
            {
                throw SRl.m("500", "A Secret Key must be specified.", new object[0]);
            }
            mode = SIW.eX.SignatureVersion4;
            return mode;
        }

        private sealed class ListingCollector : uh
        {
            private readonly SIl entries;

            private string nextToken;

            public ListingCollector(SIl entries)
            {
                this.entries = entries;
            }

            public SIl Results()
            {
                return this.entries;
            }

            public string NextToken()
            {
                return this.nextToken;
            }

            public void yJ(cOA row)
            {
                // Any exception while reading lastmodified leaves the time at -1.
                long modified = -1L;
                try
                {
                    modified = AG.w(row.MH("lastmodified")).nb();
                }
                catch (Exception)
                {
                }
                string key = row.MH("key");
                // A key without a slash is used whole as the name. Otherwise the name is taken
                // with cuZ.l from the position after the last slash.
                string name = (key.LastIndexOf("/") != -1 ? cuZ.l(key, key.LastIndexOf("/") + 1) : key);
                SeS entry = new SeS(Sec.IBMObjectStorage, key, name, true, modified);
                // Each row overwrites nextToken with the value its entry holds under "rows@next",
                // so only the last row's value reaches Fv.
                this.nextToken = entry.C("rows@next");
                this.entries.Add(entry);
            }
        }
    }
}
