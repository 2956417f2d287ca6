/*
 * Supplies fixed answers for a binary node that has no name or position of its own: a null name,
 * Int32.MaxValue for both index and rank, and false for the pseudo-column and aggregate checks.
 */
using System;

namespace DataProvider
{
    abstract class BinaryNodeBase : ExpressionBase, ChildNode, INode, IObjectSink, IListItem
    {
        protected BinaryNodeBase(string VA, INode VA3):base(VA, VA3)
        {
        }

        public override string GetName()
        {
            string RETVAL = null;
            return RETVAL;
        }

        public override int GetIndex()
        {
            int RETVAL = Int32.MaxValue;
            return RETVAL;
        }

        public override int GetRank()
        {
            int RETVAL = Int32.MaxValue;
            return RETVAL;
        }

        public override INode[] AsArray()
        {
            INode[] RETVAL;
            // Wraps the node itself as a one-element array rather than listing its children.
            RETVAL = new INode[1]{this};
            return RETVAL;
        }


        public bool IsPseudoColumn()
        {
            bool RETVAL = false;
            return RETVAL;
        }

        public bool IsAggregate()
        {
            bool RETVAL = false;
            return RETVAL;
        }
    }
}
