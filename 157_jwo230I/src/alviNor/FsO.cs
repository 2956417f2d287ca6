/*
 * Writes four member parts and its own fin value into a fresh AHM buffer, then passes that
 * buffer's WT() result to the output. Kd reads the same parts back in the same order.
 */
namespace alviNor
{
    internal sealed class FsO : AgH
    {
        internal FeW L = new FeW();
        internal FMg Q = new FMg();
        internal FeH j = new FeH();
        internal FMP c = new FMP();

        public FsO()
        {
            this.fin = 48;
            this.c.fin = 160;
        }
        
        public override void Sp(AHM output)
        {
            // Field order here must match the read order in Kd.
            AHM content = new AHM();
            this.L.Sp(content);
            this.Q.Sp(content);
            this.j.Sp(content);
            this.c.Sp(content);
            content.h(this.fin);
            output.s(content.WT());
        }

        protected internal override int Kd(byte[] data, int offset)
        {
            // Each Kl returns the advanced offset. Reading stops after the first part whose fir is
            // false and returns the offset reached so far.
            offset = this.L.Kl(data, offset);
            if (this.L.fir)
            {
                offset = this.Q.Kl(data, offset);
                if (this.Q.fir)
                {
                    offset = this.j.Kl(data, offset);
                    if (this.j.fir)
                    {
                        offset = this.c.Kl(data, offset);
                        if (this.c.fir)
                        {
                            offset = this.h(data, offset);
                        }
                    }
                }
            }
            
            return offset;
        }
    }
}
