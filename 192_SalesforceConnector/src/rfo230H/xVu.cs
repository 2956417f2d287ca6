/*
 * Builds each bulk API request with the session header, an optional body type and, when PK
 * chunking is on, the chunking header. The chunking header's value is fixed in the constructor.
 * The returned xE wraps the request together with requestOption.
 */
using rfo230H;


namespace rfo230H
{
    internal sealed class xVu
    {
        private string sessionId;
        private bool pkChunking;
        private bool requestOption;
        private string chunkingHeader;
        public xVu(string a, bool b, bool d, string f)
        {
            this.sessionId = a;
            this.requestOption = b;
            this.pkChunking = d;
            this.chunkingHeader = "chunkSize=" + Ec.IV(f, "100000");
        }

        public bool u()
        {
            bool result = this.pkChunking;
            return result;
        }

        public xE u(string a, string b, xRV d, ot f)
        {
            xZ request = new xZ(d, f);
            request.vl(a);
            // xVy passes null here for plain fetches and a content type string when it sends a
            // body.
            if (!Ec.DA(b))
            {
                request.Yv(b);
            }
            request.S("X-SFDC-Session", this.sessionId);
            if (this.pkChunking)
            {
                request.S("Sforce-Enable-PKChunking", this.chunkingHeader);
            }
            xE result = new xE(request, this.requestOption);
            return result;
        }
    }
}
