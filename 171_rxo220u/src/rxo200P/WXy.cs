/*
 * Owns one WXL over a package, opened from a path by the string overload of n or from a source by
 * J. It hands out part objects that all read through that WXL under the same lock. s, X, the
 * parameterless n and k return parts backed by WXH. Q returns a sheet reader over a WXO that has
 * already opened the named entry. The icP and icH callbacks do nothing.
 */
namespace rxo200P
{
    internal sealed class WXy : icP, icH
    {
        private WXL reader;
        private object syncRoot;

        public WXy(object lockObject)
        {
            this.syncRoot = lockObject;
            // The WXL gets this object as its owner along with the same lock object.
            this.reader = new WXL(this, lockObject);
        }

        public void n(string path)
        {
            this.reader.Kx(path);
            this.reader.Nj();
        }

        /// <summary>
        /// Calls A when Q reports true, then polls Q with no delay until it returns false. Only
        /// after that is the reader disposed, so this call blocks for as long as Q stays true.
        /// </summary>
        public void U()
        {
            bool idle = !this.reader.Q();
            if (!idle)
            {
                this.reader.A();
            }

            do
            {
                idle = this.reader.Q();
            }
            while (idle);

            this.reader.Dispose();
        }

        public Wgc s()
        {
            WXe part = new WXH(this.reader);
            Wgc result = new Wgc(part, this.syncRoot);
            return result;
        }

        /// <summary>
        /// vL runs before the WXi is built, so the entry is opened on the WXL at this point.
        /// </summary>
        public WXi Q(string entryName, WXj target)
        {
            WXe part = new WXO(this.reader);
            part.vL(entryName);
            WXi result = new WXi(part, this.syncRoot, target);
            return result;
        }

        public WgN X()
        {
            WXe part = new WXH(this.reader);
            WgN result = new WgN(part, this.syncRoot);
            return result;
        }

        public WgZ n()
        {
            WXe part = new WXH(this.reader);
            WgZ result = new WgZ(part, this.syncRoot);
            return result;
        }

        public WXF k()
        {
            WXe part = new WXH(this.reader);
            WXF result = new WXF(part, this.syncRoot);
            return result;
        }

        public void J(iyZ source)
        {
            this.reader.g(source);
            this.reader.Nj();
        }

        public void Gw(int code, string[] values)
        {
        }

        public void HK(byte[] data, string source, long position, int count)
        {
        }

        public void Gf(string[] names, bool[] flags)
        {
        }

        public void S(string text, int first, int second, string detail, bool[] flags)
        {
        }

        public void GH(int code, bool[] flags)
        {
        }

        public void Nf(int code)
        {
        }
    }
}
