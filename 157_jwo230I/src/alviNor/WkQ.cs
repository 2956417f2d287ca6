/*
 * Ug gives the table a new WkA through dM; Uy always returns null.
 */
namespace alviNor
{
    #region Using directives
    #endregion
    internal class WkQ : Wiz, LP
    {
        public string Uy()
        {
            return null;
        }
        public void Ug(WWY table)
        {
            table.dM(new WkA());
        }
    }
}
