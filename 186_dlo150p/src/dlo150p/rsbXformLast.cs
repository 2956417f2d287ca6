namespace dlo150p 
{
    /// <summary> Defines the rsb:last keyword, run within rsb:call or rsb:enum.</summary>
    internal sealed class rsbXformLast : rsbXformAct 
    {
        private rsbXformNode node;

        /// <summary>Creates the rsb:last from its node</summary>
        /// <param name="node">the node of the rsb:last</param>
        public rsbXformLast(rsbXformNode node) 
        {
            this.node = node;
            // The parent is parsed first so its action type can be checked. If the parent was
            // already parsed, parse returns null and leaves it unchanged.
            rsbXformActFactory.parse(this.node.parent());

            if (!(this.node.parent().action is rsbXformCall || this.node.parent().action is rsbXformEnum))
            {
                throw new rsbXformException("rsb:last", "rsb:last can only be within rsb:call or rsb:enum.", this.node);
            }

            if (node.ClAttrs != null && node.ClAttrs.count() != 0)
            {
                throw new rsbXformException("rsb:last", "rsb:last should not have any attributes.", this.node);
            }
        }

        /// <summary>see rsbXformAct</summary>
        /// <param name="sx">as per rsbXformAct</param>
        public void act(rsbXform sx) 
        {
            sx.sxCheckInterrupt();
            sx.sxSetLine(node.line);

            rsbXformIterator children = node.children().iterator();
            while (children.hasNext())
            {
                rsbXformNode child = (rsbXformNode)children.next();
                rsbXformAct xfa = (rsbXformAct)child.action;
                if (xfa != null)
                    xfa.act(sx);
            }
        }
    }
}
