/*
 * Request handler whose FA passes its argument and a new RLv to w.
 */
namespace owo240q
{
    internal class DefaultRequestHandler : Rhc
    {
        public override void FA(RRk a)
        {
            w(a, new RLv());
        }
    }
}
