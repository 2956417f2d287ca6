/*
 * A sealed SignatureSubpacket subtype whose constructor calls the inherited U(25, 5, false), then
 * sets j to 3.
 */
namespace ConnectionProperties
{
    internal sealed class PrimaryUserId : SignatureSubpacket
    {
        #region Constructors
        #region New
        public PrimaryUserId()
        {
            U(25, 5, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors
    }
}
