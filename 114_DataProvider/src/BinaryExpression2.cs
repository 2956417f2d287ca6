/*
 * Holds a node with an optional left and right child and combines the two child results. Evaluate
 * passes both evaluated children to CombineFirst, and Lookup passes both looked-up children to
 * CombineSecond. The setters clear a cached child list, which GetChildren rebuilds on demand, so
 * child changes must go through SetLeft and SetRight.
 */
namespace DataProvider
{
    abstract class BinaryExpression2 : BinaryNodeBase
    {
        private ChildNode left;
        private ChildNode right;
        /// <summary>
        /// Cached list of the non-null children, left before right; null means it is not yet built
        /// or there are no children.
        /// </summary>
        private ItemList<ChildNode> children;

        protected BinaryExpression2(string VA, INode VA3):base(VA, VA3)
        {
        }

        protected
        abstract IListItem CombineFirst(IListItem p0, IListItem p1);
        
        protected
        abstract IListItem CombineSecond(IListItem p0, IListItem p1);


        /// <summary>
        /// Clearing the cache here keeps GetChildren from returning a list that still holds the old
        /// child.
        /// </summary>
        internal void SetLeft(ChildNode VA)
        {
            left = VA;
            children = null;
        }

        internal void SetRight(ChildNode VA)
        {
            right = VA;
            children = null;
        }

        internal ChildNode GetLeft()
        {
            ChildNode RETVAL = left;
            return RETVAL;
        }

        internal ChildNode GetRight()
        {
            ChildNode RETVAL = right;
            return RETVAL;
        }


        /// <summary>
        /// Matches by reference, not equality; if the same node sits on both sides, both sides are
        /// replaced.
        /// </summary>
        public override void ReplaceNode(ChildNode p0, ChildNode p1)
        {
            if ((object)left == (object)p0)
            {
                SetLeft(p1);
            }
            if ((object)right == (object)p0)
            {
                SetRight(p1);
            }
        }

        public override bool IsResolvable()
        {
            // A missing side counts as resolvable, so a node with no children at all reports true.
            bool RETVAL = (left == null || left.IsResolvable()) && (right == null || right.IsResolvable());
            return RETVAL;
        }

        public override void Bind(ITreeContext VAv)
        {
            if (left != null)
            {
                left.Bind(VAv);
            }
            if (right != null)
            {
                right.Bind(VAv);
            }
        }

        public override ItemList<ChildNode> GetChildren()
        {
            ItemList<ChildNode> RETVAL;
            // A cached list is reused as is; with both sides null the cache stays null, so the
            // caller gets null rather than an empty list.
            if (children != null)
            {
                RETVAL = children;
            }
            else if (left != null || right != null)
            {
                children = new ItemList<ChildNode>();
                if (left != null)
                {
                    children.Add(left);
                }
                if (right != null)
                {
                    children.Add(right);
                }
            }
            RETVAL = children;
            return RETVAL;
        }

        public override IListItem Evaluate(IChildList VAt)
        {
            // Both sides must be set here, unlike Bind and IsResolvable, which accept a missing
            // child.
            Assertions.Assert(left != null && right != null);
            IListItem RETVAL = CombineFirst(left.Evaluate(VAt), right.Evaluate(VAt));
            return RETVAL;
        }

        public override IListItem Lookup(IChildList VAt)
        {
            Assertions.Assert(left != null && right != null);
            // Same shape as Evaluate, but each child's Lookup result is passed to CombineSecond.
            IListItem RETVAL = this.CombineSecond(left.Lookup(VAt), right.Lookup(VAt));
            return RETVAL;
        }
    }
}
