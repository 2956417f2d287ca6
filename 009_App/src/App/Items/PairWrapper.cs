/*
 * Sealed PairBase subtype whose constructor only passes both objects to the base constructor.
 */
namespace App.Items
{
    internal sealed class PairWrapper : PairBase
    {
        public PairWrapper(object first, object second) : base(first, second)
        {
        }
    }
}
