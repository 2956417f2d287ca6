/*
 * Implements rsb:last, which runs its child keywords in order when executed. The constructor first
 * builds the parent element's keyword and requires it to be an SrX or SPA, the classes used for
 * rsb:call and rsb:enum. It also rejects any attributes.
 */
namespace dyo150f
{
    internal sealed class SHt : Srr
    {
        private SFv element;

        public SHt(SFv node)
        {
            element = node;

            // Builds the parent keyword before checking it, since children can be processed before
            // their parent's chr is set; the returned value is unused because the check reads chr.
            SHS.S(element.D());

            if (!(element.D().chr is SrX) && !(element.D().chr is SPA))
            {
                throw new SrY("rsb:last", "rsb:last can only be within rsb:call or rsb:enum.", element);
            }

            if (node.X != null &&
                node.X.w() != 0)
            {
                throw new SrY("rsb:last", "rsb:last should not have any attributes.", element);
            }
        }

        public void qI(SiM context)
        {
            context.R();
            context.id(element.cho);

            SbO children = element.v();
            Sue iterator = children.B();
            while (iterator.qf())
            {
                SFv child = (SFv) iterator.qV();
                Srr keyword = (Srr) child.chr;
                if (keyword != null)
                {
                    keyword.qI(context);
                }
            }
        }
    }
}
