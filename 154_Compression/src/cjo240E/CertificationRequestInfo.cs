using System;

namespace cjo240E
{
    /// <summary>
    /// Sequence holding the version, subject, public key info and attributes.
    /// </summary>
    internal sealed class CertificationRequestInfo : tNH
    {
        /// <summary>
        /// The version.
        /// </summary>
        internal Evk Version = new Evk();
        
        /// <summary>
        /// The subject.
        /// </summary>
        internal ElS Subject = new ElS();
        
        /// <summary>
        /// The public key info.
        /// </summary>
        internal EvH PublicKeyInfo = new EvH();
        
        /// <summary>
        /// The attributes.
        /// </summary>
        internal Elc Attributes = new Elc();
        
        /// <summary>
        /// Initializes a new instance of the CertificationRequestInfo class.
        /// </summary>
        public CertificationRequestInfo()
        {
            // Both tags are set here so that a newly constructed instance writes and reads the
            // expected tags without further setup.
            this.I = 48;
            // Attributes carries the tag 160 (0xA0) instead of the sequence tag 48, so it must
            // keep this value for reads and writes to match.
            this.Attributes.I = 160;
        }
        
        /// <summary>
        /// Writes the sequence out to a stream.
        /// </summary>
        /// <param name="a">The stream to write to.</param>
        public override void SR(tbt a)
        {
            // Fields are written in the fixed order Version, Subject, PublicKeyInfo, Attributes.
            // hL reads them in the same order, so changing one order breaks the other.
            tbt e = new tbt();
            this.Version.SR(e);
            this.Subject.SR(e);
            this.PublicKeyInfo.SR(e);
            this.Attributes.SR(e);
            e.k(this.I);
            a.U(e.wx());
        }
        
        /// <summary>
        /// Reads the sequence from a byte array, starting at e.
        /// </summary>
        /// <param name="a">The bytes.</param>
        /// <param name="e">The start offset.</param>
        protected internal override int hL(byte[] a, int e)
        {
            // Each later field starts at the offset returned by the one before it. A failure at
            // any step ends the read there, and later fields stay as constructed.
            e = this.Version.hp(a, e);
            int g;
            if ((this.Version.v == false))
            {
                g = e;
            }
            else
            {
                e = this.Subject.hp(a, e);
                if ((this.Subject.v == false))
                {
                    g = e;
                }
                else
                {
                    e = this.PublicKeyInfo.hp(a, e);
                    if ((this.PublicKeyInfo.v == false))
                    {
                        g = e;
                    }
                    else
                    {
                        e = this.Attributes.hp(a, e);
                        if ((this.Attributes.v == false))
                        {
                            g = e;
                        }
                        else
                        {
                            // l runs only after all four fields report v as true.
                            e = this.l(a, e);
                            g = e;
                        }
                    }
                }
            }
            return g;
        }
    }
}
