/*
 * ReadonlyNode variant whose constructor calls dro(4) after the base constructor.
 */
namespace QueryRewriting
{
    internal sealed class ReadonlyNodeC: ReadonlyNode
    {
        public ReadonlyNodeC(object h, object z) :
            base(h, z)
        {
            dro(4);
        }
    }
}
