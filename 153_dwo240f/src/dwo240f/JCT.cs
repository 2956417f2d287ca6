/*
 * Implements the create-bucket operation and its callbacks. JCT supplies the shared setup step c
 * and empty fI callbacks. c applies the connection's settings through VP, stores VP.G's result in
 * u, adds SSLIncludeCertChain=true and keeps the config and context in aei and aeb. JCf builds a
 * JCJ request for the Bucket input, configures it with c and the JCC helpers, runs it with F and
 * reports the bucket. Its callbacks send errors, info and raw traffic to JCC's logging.
 */
using System;

using MelmeTro;

namespace dwo240f
{
    class JCT : VB, fI
    {
        /// <summary>
        /// Exec calls this before any other request setup; it keeps cfg and ctx in aei and aeb.
        /// </summary>
        protected internal void c(RSBContext ctx, JCD cfg)
        {
            fk conn = (fk)ctx.GetObject("connection");
            VP.c(cfg, conn);
            u = VP.G((kE)conn);
            cfg.Cf("SSLIncludeCertChain=true");
            aei = cfg;
            aeb = ctx;
        }

        public void gA(string type, string name, string value, string extra)
        {
        }
        public void DP(int id, int line, bool[] @break)
        {
        }
        public void k(int method, string output, string info)
        {
        }
        public void JB(string type, string value)
        {
        }
        public void s(string key, string value, string path, long length, string date, string owner, string tag, string kind, string version, bool flag, bool more)
        {
        }
        public void J(int hType, string name, string value, long numVal, string sVal, string desc, string cType)
        {
        }
        public void JN(string symbol, string timestamp)
        {
        }
        public void gq(int opType, long sent, long sendLength, int rUp)
        {
        }
        public void V(int direction, long t, int length, byte[] holder)
        {
        }
    }

    class JCf : JCT, RSBOperation, fY, fI
    {
        /// <summary>
        /// Set at the start of Exec; the logging callbacks below read it.
        /// </summary>
        RSBContext ctx;
        public string Info()
        {
            string info = "";
            return info;
        }

        /// <summary>
        /// Order matters: the platform HTTP client choice and c come first, then the access policy,
        /// the bucket name and the connection settings from JCC.m, and F last. If F throws,
        /// SetOutput and PushItem are never reached, so the Bucket output appears only after F
        /// returns.
        /// </summary>
        public void Exec(RSBContext ctx)
        {
            this.ctx = ctx;
            string bucket = ctx.GetInput("Bucket");
            JCJ request = new JCJ();
            if (LA.R() == true)
            {
                LA.TL(ctx, null);
                request.Cf("UsePlatformHTTPClient=true");
            }
            try
            {
                this.c(ctx, request);
            }
            catch (Exception ex)
            {
                // Any failure in c is rethrown as an RSBException tagged S3CreateBucket, carrying
                // LA.hx's text for the original exception.
                throw new RSBException("S3CreateBucket", LA.hx(ex));
            }

            request.K(this);
            JCC.G(ctx, request);
            request.e(bucket);
            JCC.m(ctx, request);
            request.F();

            ctx.SetOutput("Bucket", bucket);
            ctx.PushItem("Bucket Created", "Bucket " + bucket + " created.");
        }
        public void gA(string type, string name, string value, string extra)
        {
        }
        public void gs(int errVal)
        {
        }
        /// <summary>
        /// Errors are logged at level 1 with direction -1, so hidingrequest and hidingresponse
        /// never suppress them.
        /// </summary>
        public void gD(int i, string output)
        {
            JCC.l(ctx, -1, 1, "Error: " + i, output);
        }
        public void DP(int id, int line, bool[] @break)
        {
        }
        public void gJ(string type, string val)
        {
        }
        public void k(int method, string output, string info)
        {
            // Info is logged at level 2 under the info text as its label, also with direction -1
            // and so never hidden.
            JCC.l(ctx, -1, 2, info, output);
        }
        public void JB(string type, string value)
        {
        }
        public void s(string key, string value, string path, long length, string date, string owner, string tag, string kind, string version, bool flag, bool more)
        {
        }
        public void J(int hType, string name, string value, long numVal, string sVal, string desc, string cType)
        {
        }

        public void JN(string symbol, string timestamp)
        {
        }

        public void gq(int opType, long sent, long sendLength, int rUp) {}

        public void V(byte[] o, string type, string cls, string reg, bool[] cont)
        {
            // The continue flag is forced to true whatever the caller passed, and base.V then sees
            // that value.
            cont[0] = true;
            base.V(o, type, cls, reg, cont);
        }
        public void gg(string id)
        {
        }
        
        public void gD(int direction)
        {
            JCC.l(ctx, direction, 1, (direction == 0) ? "S3 Request" : "S3 Response",
                    "Creating bucket.");
        }
        public void V(int direction, long t, int length, byte[] holder)
        {
            // Raw traffic goes through JCC.t at level 3, so it is dropped when LA.Gh accepts the
            // Logfile input. Direction 0 is labelled as the request, any other direction as the
            // response.
            JCC.t(ctx, direction, 3, (direction == 0) ? "S3 Request" : "S3 Response",
                    holder);
        }
    }
}
