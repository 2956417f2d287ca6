/*
 * Copies RSAParameters byte arrays into the RecordStore fields, then initializes it with the given
 * name. Exponent goes to Body, Modulus to Header, D to Footer, P to Key, Q to Storage and InverseQ
 * to Extra. DP and DQ are not used.
 */
namespace Codec
{
    internal sealed class RsaKeyBlock : RecordStore
    {
        public RsaKeyBlock(System.Security.Cryptography.RSAParameters parameters, string name)
        {
            try
            {
                // Null or empty members are skipped and leave their field unassigned, so
                // parameters holding only Modulus and Exponent fill just Header and Body.
                if (parameters.Exponent != null && parameters.Exponent.Length > 0)
                {
                    Body = new BitReader(1, parameters.Exponent);
                }
                if (parameters.Modulus != null && parameters.Modulus.Length > 0)
                {
                    Header = new BitReader(1, parameters.Modulus);
                }
                if (parameters.D != null && parameters.D.Length > 0)
                {
                    Footer = new BitReader(1, parameters.D);
                }
                if (parameters.P != null && parameters.P.Length > 0)
                {
                    Key = new BitReader(1, parameters.P);
                }
                if (parameters.Q != null && parameters.Q.Length > 0)
                {
                    Storage = new BitReader(1, parameters.Q);
                }
                if (parameters.InverseQ != null && parameters.InverseQ.Length > 0)
                {
                    Extra = new BitReader(1, parameters.InverseQ);
                }
            }
            catch (System.Exception)
            {
                System.ICloneable message = CollectionVisitor.DecodeString(1539194021, 3, 6, '*') as System.ICloneable;
                throw new DecodeException(280, (string)(object)message);
            }
            Initialize(name);
        }


        static RsaKeyBlock() => PacketCodec.RegisterResourceResolver();


        internal static void SetMinimum<T>(T control, decimal minimum, int tag1, short tag2) where T : System.Windows.Forms.NumericUpDown
        {
            // If Minimum rises above the current Value, NumericUpDown raises Value to match.
            control.Minimum = minimum;
        }
    }
}
