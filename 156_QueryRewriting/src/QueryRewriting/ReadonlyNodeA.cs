/*
 * ReadonlyNode variant whose constructor calls dro(5) after the base constructor.
 */
namespace QueryRewriting
{
    internal sealed class ReadonlyNodeA: ReadonlyNode
    {
        public ReadonlyNodeA(object h, object z) :
            base(h, z)
        {
            dro(5);
        }
    }
}
