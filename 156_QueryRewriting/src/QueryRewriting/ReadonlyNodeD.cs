/*
 * ReadonlyNode variant whose constructor calls dro(0) after the base constructor.
 */
namespace QueryRewriting
{
    internal sealed class ReadonlyNodeD: ReadonlyNode
    {
        public ReadonlyNodeD(object h, object z) :
            base(h, z)
        {
            dro(0);
        }
    }
}
