/*
 * Sealed LabelBase subclass that adds no members; its constructor passes resid and name unchanged
 * to the base constructor.
 */
namespace AdoOperations
{
    internal sealed class LabeledValue : LabelBase
    {
        public LabeledValue(int resid, string name): base (resid, name)
        {
        }
    }
}
