namespace rys250J
{
    /// <summary> Trust signature packet. open pgp implementation 
    /// 
    /// </summary>
    internal sealed class XrB : XBk
    {
        /// <summary> Gets the trust level.
        /// 
        /// </summary>
        /// <returns> a <code>int</code> representing the trust level.
        /// </returns>
        public int T()
        {

            l();
            return S;
        }

        /// <summary> Gets the trust amount.
        /// 
        /// </summary>
        /// <returns> a <code>int</code> representing the trust amount.
        /// </returns>
        public int s()
        {

            l();
            return H;
        }

        /// <summary> Encodes trust signature packet.
        /// 
        /// </summary>
        /// <param name="output">the buffer receiving the trust signature packet content.
        /// </param>
        protected internal override void naK(hXc output)
        {
            // Level and amount take one octet each, so values above 255 are cut when written.
            XBk.k(output, S, 1);
            XBk.k(output, H, 1);
        }

        /// <summary> Parses trust signature packet.
        /// 
        /// </summary>
        protected internal override void nEC()
        {

            S = s(1);
            H = s(1);
        }

        /// <summary> Returns string representation of this object.</summary>

        public override string ToString()
        {
            base.ToString();
            U.G("\r\n\t\t\tLevel: ");
            U.i(this.T());
            U.G("\r\n\t\t\tAmount: ");
            U.i(this.s());
            string res = U.V();
            return (res);
        }

        private int S;
        private int H;
        public XrB()
        {
            c(5, false);
            S = 0;
            H = 0;
        }
    }
}
