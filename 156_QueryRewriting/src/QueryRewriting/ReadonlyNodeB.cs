/*
 * ReadonlyNode variant whose constructor calls dro(3) after the base constructor.
 */
namespace QueryRewriting
{
    internal sealed class ReadonlyNodeB: ReadonlyNode
    {
        public ReadonlyNodeB(object h, object z) :
            base(h, z)
        {
            dro(3);
        }
    }
}
