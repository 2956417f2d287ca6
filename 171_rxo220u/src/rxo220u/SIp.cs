/*
 * Forwards every operation to the inner handler except move, which it performs as a copy through
 * NP followed by Fu on the source.
 */
namespace rxo220u
{
    internal class SIp : SMQ, IX
    {
        private readonly SMQ inner;

        public SIp(SMQ inner)
        {
            this.inner = inner;
        }

        public void Fr(SeS resource)
        {
            this.inner.Fr(resource);
        }

        public void Bk()
        {
            this.inner.Bk();
        }

        public SIl Fv(SeS resource)
        {
            return this.inner.Fv(resource);
        }

        public bool Fu(SeS resource)
        {
            return this.inner.Fu(resource);
        }

        public void NP(SeS source, SeS destination)
        {
            this.inner.NP(source, destination);
        }

        public void NQ(SeS source, SeS destination)
        {
            this.NP(source, destination);
            // Fu runs only after NP returns without throwing, and its boolean result is not
            // checked.
            this.Fu(source);
        }

        public void Ng(SeS resource, cIZ content)
        {
            this.inner.Ng(resource, content);
        }

        public void yI()
        {
            this.inner.yI();
        }
    }
}
