using System;
using System.Collections.Generic;

namespace DataProvider
{
    internal abstract class SourceNode<TOwner> : ExpressionVisitor<TOwner>
    {
        /// <summary>
        /// The child nodes of this node.
        /// </summary>
        private ItemList<INode2<TOwner>> children;
        private CacheScope layout;

        private TOwner owner;

        /// <summary>
        /// Applies this node at the given depth.
        /// </summary>
        protected abstract void ApplyLayer(int depth, ITreeContext context);

        /// <summary>
        /// Constructs the internal tree structure.
        /// </summary>
        protected SourceNode(TOwner u, CacheScope sd0, INode2<TOwner> o) : base(o)
        {
            children = new ItemList<INode2<TOwner>>();
            layout = sd0;
            owner = u;
        }

        /// <summary>
        /// Returns the record indicator created for this node's layout.
        /// </summary>
        private TableRef FindRecordIndicator()
        {
            // A scope whose ic returns null gives no record indicator, and BuildColumns then
            // returns an empty list.
            TableRef res = CreateColumn(GetLayout());
            return res;
        }

        /**
         * Returns the outer Object (of this object).
         */
        protected TOwner GetOwner()
        {
            TOwner res = this.owner;
            return res;
        }


        /**
         * Returns the List of child nodes.
         */
        public ItemList<INode2<TOwner>> GetChildren()
        {
            ItemList<INode2<TOwner>> res = children;
            return res;
        }

        /**
         * Returns the entity being manipulated by this node.
         */
        public CacheScope GetLayout()
        {
            CacheScope res = layout;
            return res;
        }

        /**
         * Returns the number of levels high we are from the root level.
         */
        protected int CountDepth()
        {
            // The depth is the number of GetInner links up to the root, so the root node is at
            // depth 0.
            int ss = 0;
            INode2<TOwner> seeks = this.GetInner();
            while (seeks != null)
            {
                seeks = seeks.GetInner();
                ss++;
            }
            int res = ss;
            return res;
        }

        /**
         * Resets this node, ignoring failures.
         */
        protected void TryClear()
        {
            try
            {
                // Failures while clearing are swallowed, so a failed clear can leave children in
                // place without any sign of it.
                ClearChildren(children);
            }
            catch (Exception)
            {
            }
        }

        /**
         * Clears the given child list.
         */
        protected virtual void ClearChildren(ItemList<INode2<TOwner>> list)
        {
            list.Clear();
        }

        /**
         * Passes the visitor to all children, then to this node.
         */
        protected override void Accept<TResult>(IVisitor2<TResult, TOwner> visitor)
        {
            // The order is post-order. Children see the visitor before this node, so the outer
            // node runs last.
            foreach (INode2<TOwner> child in GetChildren())
            {
                child.Visit<TResult>(visitor);
            }
            visitor.UP(this, this.GetOwner());
        }

        /**
         * Resolves this node and applies all layers to the context.
         */
        public void Bind(ITreeContext sa)
        {
            // Resolve must run first so each depth's table set is already in place when the layers
            // are applied.
            Resolve(sa);
            ApplyLayers(0, sa);
            // The context is flagged only after every layer has been applied.
            sa.SetFlagged(true);
        }

        /**
         * Sets the table set of this node's depth in the context.
         */
        public void Resolve(ITreeContext sss)
        {
            ItemList<TableRef> tables = BuildColumns(sss, GetLayout());
            // The table set is stored under this node's depth in the GetInner chain, not under the
            // depth that ApplyLayers passes down.
            sss.SetTableSet(CountDepth(), tables);
        }


        /**
         * Applies the layers of the child nodes, then of this node.
         */
        private void ApplyLayers(int table, ITreeContext qqq)
        {
            foreach (INode2<TOwner> child in GetChildren())
            {
                // Only children that are source nodes take part in layering. Other child nodes are
                // skipped.
                if (child is SourceNode<TOwner>)
                {
                    ((SourceNode<TOwner>)child).ApplyLayers(table + 1, qqq);
                }
            }
            // Children are applied before their parent, and each child gets a depth one greater
            // than its parent's, counted from 0 at the node where Bind was called.
            ApplyLayer(table, qqq);
        }



        /**
         * Returns the tables of this node; contains the record indicator if there is one.
         */
        protected virtual ItemList<TableRef> BuildColumns(ITreeContext norms, CacheScope aside)
        {
            ItemList<TableRef> rhx = new ItemList<TableRef>();

            TableRef recordIndicator = this.FindRecordIndicator();
            if (recordIndicator != null)
            {
                rhx.Add(recordIndicator);
            }
            ItemList<TableRef> res = rhx;
            return res;
        }

        /**
         * Returns the table of the given scope.
         */
        protected virtual TableRef CreateColumn(CacheScope xUC)
        {
            TableRef res = xUC.ic();
            return res;
        }
    }
}
