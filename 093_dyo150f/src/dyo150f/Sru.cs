/*
 * Collects written bytes in an SFM buffer rather than the base stream. On qJ, it writes the whole
 * buffer through the request's file.service to url. Nothing is written when url is null, and D can
 * change the target before closing. guid is only stored and returned.
 */
namespace dyo150f
{
    internal sealed class Sru : Srb
    {
        private SFM buffer = null;
        private string guid = null;
        private bool memoryOnly = true;
        private SiM request = null;
        private string url = null;

        public Sru(string url, SiM r) : base()
        {
            this.memoryOnly = false;
            buffer = new SFM();
            this.request = r;
            this.url = url;
        }

        public string n()
        {
            string result = this.url;
            return result;
        }

        public string i()
        {
            string result = this.guid;
            return result;
        }

        public void D(string z)
        {
            this.url = z;
        }

        public void S(string TESTGUID)
        {
            this.guid = TESTGUID;
        }

        public override void qJ()
        {
            byte[] buf = buffer.Y();
            if (!this.memoryOnly)
            {
                if (this.url != null)
                {
                    SKK fileService = (SKK) request.ii("file.service");
                    try
                    {
                        // The target is opened through pO with mode "wf", and the buffer is
                        // written in one call. A Srj from the service is rethrown as IOException
                        // with its S() text.
                        Srb strm = (Srb) fileService.pO(url, "wf", true);
                        strm.py(buf, 0, buf.Length);
                        strm.qJ();
                    }
                    catch (dyo150f.Srj e)
                    {
                        throw new System.IO.IOException(e.S());
                    }
                }
            }
        }

        public override void qW(byte[] buf)
        {
            buffer.S(buf);
        }

        public override void qW(int i)
        {
            buffer.H(i);
        }
    }
}
