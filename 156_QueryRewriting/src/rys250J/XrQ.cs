namespace rys250J
{
    /// <summary> Revocation key packet.
    /// 
    /// </summary>
    internal sealed class XrQ:XBk
    {
        /// <summary> Gets class.
        /// 
        /// </summary>
        /// <returns> a <code>int</code> representing the class.
        /// </returns>
        public int V()
        {

            l();
            return f;
        }

        /// <summary> Sets class.
        /// 
        /// </summary>
        /// <param name="class_">class
        /// </param>
        public void G(int class_)
        {
            if (f != class_)
            {
                f = class_;
                base.F();
            }
        }

        /// <summary> Sets class authorise sensitive or not.
        /// 
        /// </summary>
        /// <param name="authorise">selects the class value
        /// </param>
        public void V(bool authorise)
        {
            // Class 0xC0 marks the revocation key as sensitive, and 0x80 sets only the required
            // high bit.
            G(authorise ? 0xC0 : 0x80);
        }

        /// <summary> Gets public key algorithm number.
        /// 
        /// </summary>
        /// <returns> a <code>int</code> representing the public key algorithm number.
        /// </returns>
        public int r()
        {

            l();
            return n;
        }


        /// <summary> Gets fingerprint.
        /// 
        /// </summary>
        /// <returns> a <code>int</code> representing the fingerprint. it is 20 octets.
        /// </returns>
        public byte[] F()
        {

            l();
            return C.s();
        }

        /// <summary> Gets the size of fingerprint array size.
        /// 
        /// </summary>
        /// <returns> a <code>int</code> representing the size of the fingerprint. it is 20.
        /// </returns>
        public int s()
        {

            l();
            return C.q();
        }

        /// <summary> Set fingerprint.
        /// 
        /// </summary>
        /// <param name="fingerprint">revocation key's fingerprint
        /// </param>
        /// <param name="size">size of fingerprint array
        /// </param>
        public void e(byte[] fingerprint, int size)
        {
            C.d(fingerprint, size);
            base.F();
        }

        /// <summary> Encodes revocation packet.
        /// 
        /// </summary>
        /// <param name="output">the buffer receiving the revocation packet content.
        /// </param>
        protected internal override void naK(hXc output)
        {
            XBk.k(output, f, 1);
            XBk.k(output, n, 1);
            output.k(C.s(), C.q());
        }

        /// <summary> Parses revocation packet.
        /// 
        /// </summary>
        protected internal override void nEC()
        {

            f = s(1);
            n = s(1);
            C.c();
            // The fingerprint is always read as 20 octets, while encoding writes whatever length
            // was set.
            y(C, 20);
        }

        /// <summary> Returns string representation of this object.</summary>
        public override string ToString()
        {
            base.ToString();
            U.G("\r\n\t\t\tClass: ");
            U.i(this.V());
            U.G("\r\n\t\t\tPublic-key Algorithm: ");
            U.G(Xih.rQ(r()));
            U.G("\r\n\t\t\tFingerprint: ");
            Xih.HH(F(), this.s(), U);
            string res = U.V();
            return (res);
        }

        private int f;
        private int n;
        private hXc C = new hXc();
        public XrQ()
        {
            c(12, false);
            f = 0;
            n = 0;
        }
    }
}
