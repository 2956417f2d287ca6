namespace cjo240E
{
    /// <summary>
    /// Sequence holding the request info, the algorithm and the signature.
    /// </summary>
    internal sealed class CertificationRequest : tNH
    {
        /// <summary>
        /// The request info.
        /// </summary>
        internal CertificationRequestInfo Info = new CertificationRequestInfo();
        
        /// <summary>
        /// The algorithm.
        /// </summary>
        internal ElA Algorithm = new ElA();
        
        /// <summary>
        /// The signature.
        /// </summary>
        internal tbd Signature = new tbd();
        
        /// <summary>
        /// Initializes a new instance of the CertificationRequest class.
        /// </summary>
        public CertificationRequest()
        {
            // The tag 48 (0x30) is fixed here, and SR writes it out after the body.
            this.I = 48;
        }
        
        /// <summary>
        /// Writes the sequence out to a stream.
        /// </summary>
        /// <param name="a">The stream to write to.</param>
        public override void SR(tbt a)
        {
            // The fields go into a separate stream first, so k is called only once the whole body
            // is in c.
            tbt c = new tbt();
            this.Info.SR(c);
            this.Algorithm.SR(c);
            this.Signature.SR(c);
            c.k(this.I);
            a.U(c.wx());
        }
        
        /// <summary>
        /// Reads the sequence from a byte array, starting at c.
        /// </summary>
        /// <param name="a">The bytes.</param>
        /// <param name="c">The start offset.</param>
        protected internal override int hL(byte[] a, int c)
        {
            // Fields are read in the order SR writes them. The first field whose v is false stops
            // the read, and the offset it returned is passed back unchanged.
            c = this.Info.hp(a, c);
            int b;
            if ((this.Info.v == false))
            {
                b = c;
            }
            else
            {
                c = this.Algorithm.hp(a, c);
                if ((this.Algorithm.v == false))
                {
                    b = c;
                }
                else
                {
                    c = this.Signature.hp(a, c);
                    if ((this.Signature.v == false))
                    {
                        b = c;
                    }
                    else
                    {
                        // This is reached only when all three fields report v as true.
                        c = this.l(a, c);
                        b = c;
                    }
                }
            }
            return b;
        }
    }
}
