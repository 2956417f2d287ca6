/*
 * Subpacket class that SignaturePacket.CreateSubpacket builds for type code 4; it adds nothing
 * beyond its constructor.
 */
namespace ConnectionProperties
{
    internal sealed class Exportable : SignatureSubpacket
    {
        #region Constructors
        #region New
        public Exportable()
        {
            U(4, 5, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors
    }
}
