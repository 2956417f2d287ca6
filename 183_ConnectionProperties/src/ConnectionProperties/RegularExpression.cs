/*
 * A sealed SignatureSubpacket subtype whose only constructor passes 6, 1 and false to U, then
 * assigns 3 to j.
 */
namespace ConnectionProperties
{
    internal sealed class RegularExpression : SignatureSubpacket
    {
        #region Constructors
        #region New
        public RegularExpression()
        {
            U(6, 1, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors
    }
}
