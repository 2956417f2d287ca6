/*
 * Four CBC flags, all starting at CBC.P, shared by one cache tree.
 */
namespace dds220b
{
    internal sealed class CBH
    {
        public CBC S = CBC.P;
        public CBC f = CBC.P;
        public CBC n = CBC.P;
        public CBC w = CBC.P;

        public CBH()
        {
        }
    }
}
