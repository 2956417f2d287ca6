/*
 * Declares a node subclass whose single constructor passes kind and name unchanged to oDG.
 */
namespace rgo150X
{
    // Root node type
    internal class RootNode : oDG
    {
        public RootNode(int kind, string name) : base(kind, name)
        {
        }
    }
}
