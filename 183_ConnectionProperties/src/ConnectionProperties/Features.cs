/*
 * Type-30 subpacket: AddCertificationSubpackets passes it the single byte 0x01, and
 * SignaturePacket.GetFeatures reads its first body byte.
 */
namespace ConnectionProperties
{
    internal sealed class Features : SignatureSubpacket
    {
        #region Constructors
        #region New
        public Features()
        {
            U(30, 4, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors
    }
}
