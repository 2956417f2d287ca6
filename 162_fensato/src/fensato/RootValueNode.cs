/*
 * A QdE subclass passing null as its first base argument; each tuG call returns a new yQf over
 * this node.
 */
namespace fensato
{
    internal sealed class RootValueNode : QdE
    {
        public RootValueNode(object t) : base(null, t)
        {
        }

        protected internal override QJC tuG()
        {
            QJC t = new yQf(false, (QdE)this);
            return t;
        }
    }
}
