/*
 * Subpacket class that SignaturePacket.CreateSubpacket builds for type code 32; only its
 * constructor is specific.
 */
namespace ConnectionProperties
{
    internal sealed class EmbeddedSignature : SignatureSubpacket
    {
        #region Constructors
        #region New
        public EmbeddedSignature()
        {
            U(32, 4, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors
    }
}
