using System.Text;
using System.Security;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace Aggregates
{
    /// <summary>
    /// CNG AES GCM algorithm.
    /// </summary>
    internal sealed class PrimitiveAesGcm : PrimitiveAesBase
    {
        /// <summary>
        /// Initializes a new instance of the PrimitiveAesGcm class.
        /// </summary>
        public PrimitiveAesGcm()
            : base()
        {
            //Set the chaining mode of the algorithm provider
            byte[] modeBytes = Encoding.Unicode.GetBytes(PrimitiveNative.v);
            // Sets the chaining mode on the provider that the base constructor just opened, so it
            // applies to keys imported after this point.
            PrimitiveNative.L(ProviderHandle, PrimitiveNative.fvz, modeBytes);
        }

        ///<inheritdoc/>
        public override void GenerateIV()
        {
            // A 12-byte random IV, which is 96 bits and the usual GCM nonce length.
            wg(SecureRandom.CO(12));
        }
    }
}
