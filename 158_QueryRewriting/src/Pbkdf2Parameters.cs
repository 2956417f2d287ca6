/*
 * Reads and writes a SEQUENCE of a salt, given either as an OCTET STRING or as a SEQUENCE element,
 * an iteration count, an optional key length and an optional PRF algorithm. An absent key length
 * leaves KeyLength at its value, -1 by default. An absent PRF sets the HMAC-SHA1 OID. Write omits
 * both in those cases, so defaults are not written out.
 */
using System;

namespace QueryRewriting
{
    internal sealed class Pbkdf2Parameters
    {
        public void ReadPbkdf2Parameters(AsnParser a)
        {
            a.BeginSequence();
            int tag = a.PeekTag();
            // Tag 4 is an OCTET STRING and 0x30 a SEQUENCE; any other first tag raises
            // As4Exception 446.
            if (tag == 4)
                Salt = a.ReadContent();
            else if (tag == 0x30)
                SaltSource.k(a);
            else
                throw new As4Exception(446, "CAsnPBKDF2Params: parse failed");
            IterationCount = a.DecodeInteger();
            if (a.PeekTag() == 2)
                KeyLength = a.DecodeInteger();
            if (a.PeekTag() == 0x30)
                PrfAlgorithm.k(a);
            else
            {
                PrfAlgorithm.r = "1.2.840.113549.2.7";
                PrfAlgorithm.h = null;
            }
            a.EndSequence();
        }

        public void WritePbkdf2Parameters(AsnBuilder a)
        {
            a.BeginSequence();
            if (Salt != null)
                a.WriteOctetString(Salt);
            else
            {
                if (SaltSource.r.Length > 0)
                    SaltSource.B(a);
                else
                    throw new As4Exception(446, "CAsnPBKDF2Params: build failed");
            }
            a.WriteInteger(IterationCount);
            // A KeyLength of 0 or more is written; the default -1 means absent.
            if (KeyLength >= 0)
                a.WriteInteger(KeyLength);
            if (PrfAlgorithm.r.Length > 0 && !PrfAlgorithm.r.Equals("1.2.840.113549.2.7"))
                PrfAlgorithm.B(a);
            a.EndSequence();
        }

        public byte[] Salt = null;
        public AsnElement SaltSource = new AsnElement();
        public int IterationCount;
        public int KeyLength = -1;
        public AsnElement PrfAlgorithm = new AsnElement();
    }
}
