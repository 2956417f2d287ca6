/*
 * A sealed SignatureSubpacket subtype whose constructor calls the inherited U with 23, 4 and
 * false, then assigns 3 to j.
 */
namespace ConnectionProperties
{
    internal sealed class KeyServerPreferences : SignatureSubpacket
    {
        #region Constructors
        #region New
        public KeyServerPreferences()
        {
            U(23, 4, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors
    }
}
