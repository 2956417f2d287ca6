/*
 * An abstract node that wraps exactly one child: XM stores it, the parameterless aj lazily builds
 * and caches a one-element collection holding it, and aR, af and Ta simply forward to it, while TE
 * and Tl pass the child's result through the subclass hooks al and aj.
 */
namespace mivavik170g
{
    abstract class CYr : CfD
    {
        private Cfk child;

        private CfE<Cfk> children;

        protected abstract Cfm al(Cfm value);

        protected abstract Cfm aj(Cfm value);

        protected CYr(string name, CfT type)
            : base(name, type)
        {
        }

        public override void XM(Cfk parent, Cfk node)
        {
            child = node;
            // Dropping the cached collection makes the next aj() call rebuild it around the new
            // child.
            children = null;
        }

        public override CfE<Cfk> aj()
        {
            CfE<Cfk> result;
            bool missing = children == null;
            if (!missing)
            {
                result = children;
            }
            else
            {
                // With no child, null is returned and nothing is cached, so a later call after XM
                // still builds the collection.
                missing = child == null;
                if (!missing)
                {
                    children = new CfE<Cfk>();
                    children.Add(child);
                }

                result = children;
            }

            return result;
        }

        public override bool aR()
        {
            // These forwarders dereference child directly, so XM must have been called first.
            bool result = child.aR();
            return result;
        }

        public override string af()
        {
            string result = child.af();
            return result;
        }

        public override void Ta(CfL context)
        {
            child.Ta(context);
        }

        public override Cfm TE(CfN context)
        {
            Cfm result = al(child.TE(context));
            return result;
        }

        public override Cfm Tl(CfN context)
        {
            Cfm result = aj(child.Tl(context));
            return result;
        }
    }

}
