namespace dgp230B
{
    internal sealed class vHH : vHM
    {
        private Psk<byte[]> data;
        private int queued;
        private int readIndex;

        public vHH()
            : base(null)
        {
            this.data = new Psk<byte[]>();
            this.readIndex = -1;
            this.queued = 0;
        }

        public override int NB(byte[] source, int s, int toBuffer)
        {
            lock (this.x)
            {
                // Create a copy of the bytes
                byte[] swatch = new byte[toBuffer];
                vvb.q(source, s, swatch, 0, toBuffer);

                // Track it
                this.data.Add(swatch);
                this.G += swatch.Length;
                ++queued;

                // Wake up reader
                vHM.p(this.x);
            }

            int offered = source.Length;
            return offered;
        }

        public override int gT(byte[] target)
        {
            if (this.T + 1 >= this.f && this.queued > 0)
            {
                return -1;
            }

            lock (this.x)
            {
                // Wait for the writer when nothing new has been queued.
                if (this.readIndex + 1 >= this.queued)
                {
                    vHM.q(this.x, vHM.K);
                }

                // The chunk is read inside the lock, and only once it exists; otherwise 0 is
                // returned and the caller reads again.
                if (this.readIndex + 1 >= this.queued)
                {
                    return 0;
                }

                byte[] array2 = this.data.xg(this.readIndex + 1);

                vvb.q(array2, 0, target, 0, array2.Length);

                this.T += array2.Length;
                ++readIndex;

                int returns = array2.Length;
                return returns;
            }
        }

        public override void gA(byte[] buffer)
        {
        }
    }
}
