/*
 * Operation handler whose FA passes its argument and a new RLv to P.
 */
namespace owo240q
{
    internal class DefaultOperationHandler : RcB
    {
        public override void FA(RRk a)
        {
            P(a, new RLv());
        }
    }
}
