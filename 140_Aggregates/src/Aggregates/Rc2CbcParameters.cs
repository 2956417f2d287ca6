/*
 * Encodes a SEQUENCE of an integer KeyBits and an octet-string Iv. It also converts between a key
 * size in bits and the value stored in KeyBits through a fixed three-entry table: 40 to 160, 64 to
 * 120, 128 to 58. The two conversion methods are exact inverses on those entries, so
 * SetEffectiveKeyBits(64) followed by GetEffectiveKeyBits() returns 64. Any other key size or
 * stored value throws Asn1Exception code 223.
 */
namespace Aggregates
{
    internal sealed class Rc2CbcParameters : Asn1Element
    {
        public Rc2CbcParameters() {k = 48;}
        /// <summary>
        /// Encode writes KeyBits as it stands, so this must be called first for the written value
        /// to be one that GetEffectiveKeyBits can map back.
        /// </summary>
        public void SetEffectiveKeyBits(int keySize)
        {
            switch (keySize)
            {
            case 40:
                KeyBits.Value = 160;
                break;
            case 64:
                KeyBits.Value = 120;
                break;
            case 128:
                KeyBits.Value = 58;
                break;
            default:
                throw new Asn1Exception(223, "Unsupported key size for RC2.");
            }
        }
        /// <summary>
        /// Returns the key size parameter, in bits.
        /// </summary>
        public int GetEffectiveKeyBits()
        {
            int keySize;
            // A decoded value outside the table, for example 0, throws instead of guessing a size.
            switch (KeyBits.Value)
            {
            case 160:
                keySize = 40;
                break;
            case 120:
                keySize = 64;
                break;
            case 58:
                keySize = 128;
                break;
            default:
                throw new Asn1Exception(223, "Unsupported key size for RC2.");
            }
            return keySize;
        }
        /// <summary>
        /// Encodes the provided RC2CBC to the provided bit stream.
        /// </summary>
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            KeyBits.Encode(content);
            Iv.Encode(content);
            content.H(k);
            writer.a(content.nu());
        }
        /// <summary>
        /// Decodes the provided byte array to the RC2CBC data type.
        /// </summary>
        protected internal override int DecodeContent(byte[] buffer, int offset)
        {
            offset = KeyBits.Decode(buffer, offset);
            int result;
            bool flag = KeyBits.X;
            if (!flag)
            {
                result = offset;
            }
            else
            {
                offset = Iv.Decode(buffer, offset);
                flag = Iv.X;
                if (!flag)
                {
                    result = offset;
                }
                else
                {
                    offset = H(buffer, offset);
                    result = offset;
                }
            }
            return result;
        }
        internal IntegerElement KeyBits = new IntegerElement();
        internal OctetStringElement Iv = new OctetStringElement();
    }
}
