/*
 * Collects bytes into one OU buffer, which F exposes. Df appends, and a YO thrown while appending
 * is logged at level 2 when a logger exists and is otherwise dropped, so writing goes on. DE and
 * YT ignore their input.
 */
namespace lko230y
{
    internal sealed class JTk : JTi
    {
        private OU buffer;

        private Ys logger;

        public OU F()
        {
            OU result = this.buffer;
            return result;
        }

        public void Df(byte[] b)
        {
            try
            {
                this.buffer.F(b);
            }
            catch (YO error)
            {
                if (logger != null)
                    logger.EJ(2, "CloudDataClient", aE.BZ("Compress failed. Error: {0}", new string[] { aE.Ji(error) }));
            }
        }

        public void DE(byte[] b)
        {
        }

        public void YT(int b, string d)
        {
        }

        public JTk(Ys b)
        {
            this.buffer = new OU();
            logger = b;
        }
    }
}
