/*
 * A sealed SignatureSubpacket subtype whose only constructor calls the inherited U(26, 1, false),
 * then sets j to 3.
 */
namespace ConnectionProperties
{
    internal sealed class PolicyUri : SignatureSubpacket
    {
        #region Constructors
        #region New
        public PolicyUri()
        {
            U(26, 1, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors
    }
}
