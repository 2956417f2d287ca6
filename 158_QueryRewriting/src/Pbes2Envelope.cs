/*
 * Reads and writes a SEQUENCE of two AsnElement values, Header and Body; the bytes in Header.h are
 * parsed into KdfParameters on read and rebuilt from it on write.
 */
using System.Text;

namespace QueryRewriting
{
    internal sealed class Pbes2Envelope
    {
        public void ReadPbes2Envelope(AsnParser a)
        {
            a.BeginSequence();
            Header.k(a);
            // KdfParameters is left untouched when h is null or empty.
            if (Header.h != null && Header.h.Length > 0)
            {
                AsnParser f = new AsnParser(Header.h);
                KdfParameters.ReadPbkdf2Parameters(f);
            }
            Body.k(a);
            a.EndSequence();
        }

        public void WritePbes2Envelope(AsnBuilder a)
        {
            // Write always re-encodes KdfParameters into Header.h first, replacing any bytes
            // decoded there.
            AsnBuilder f = new AsnBuilder();
            KdfParameters.WritePbkdf2Parameters(f);

            a.BeginSequence();
            Header.h = f.GetBytes();
            Header.B(a);
            Body.B(a);
            a.EndSequence();
        }

        public AsnElement Header = new AsnElement();
        public Pbkdf2Parameters KdfParameters = new Pbkdf2Parameters();
        public AsnElement Body = new AsnElement();
    }
}
