/*
 * Generic plan tree node that holds a child list, the statement it was built from and an owner
 * context. Visiting and row emission are both post-order: children are handled before the node
 * itself. Bind is the entry point for output. It binds this node's column specs at its absolute
 * depth, emits rows for the subtree with depths counted from zero at this node, and then signals
 * completion with JC(true).
 */
namespace Archiving {
    
    
    internal abstract class PlanNode<TContext> : NodeBase<TContext> {
        
        /// <summary>
        /// Children in insertion order; they are visited and emitted in this order.
        /// </summary>
        private ItemList2<INode<TContext>> children;
        
        private SqlStatement2 schema;
        
        private TContext owner;
        
        protected PlanNode(TContext owner, SqlStatement2 schema, INode<TContext> parent) : 
                base(parent) {
            this.children = new ItemList2<INode<TContext>>();
            this.schema = schema;
            this.owner = owner;
        }
        
        private ObjectName GetSpec() {
            ObjectName spec = this.CreateSpec(this.GetSchema());
            return spec;
        }
        
        internal TContext GetOwner() {
            TContext result = this.owner;
            return result;
        }
        
        public ItemList2<INode<TContext>> GetChildren() {
            ItemList2<INode<TContext>> result = this.children;
            return result;
        }
        
        public SqlStatement2 GetSchema() {
            SqlStatement2 result = this.schema;
            return result;
        }
        
        /// <summary>
        /// Counts ancestors through CF(): a root gives 0, its child 1, a grandchild 2.
        /// </summary>
        protected int GetDepth() {
            int depth = 0;
            INode<TContext> node = this.CF();
            while((node != null)) {
                node = node.CF();
                depth = (depth + 1);
            }
            int result = depth;
            return result;
        }
        
        /// <summary>
        /// Failures while clearing are swallowed, so callers always proceed.
        /// </summary>
        protected void ClearChildren() {
            try {
                this.ClearBuffer(this.children);
            }
            catch(System.Exception) {
            }
        }
        
        protected virtual void ClearBuffer(ItemList2<INode<TContext>> buffer) {
            buffer.Clear();
        }
        
        /// <summary>
        /// Post-order: each child visits its subtree first, then the visitor receives this node
        /// together with its owner.
        /// </summary>
        protected override void Visit<TResult>(NodeVisitor<TResult, TContext> visitor) {
            ItemEnumerator<INode<TContext>> enumerator = this.GetChildren().GetEnumerator();
            try {
                while(enumerator.MoveNext()) {
                    INode<TContext> child = enumerator.Current;
                    child.xz<TResult>(visitor);
                }
            }
            finally {
                if((enumerator != null)) {
                    ((System.IDisposable)(enumerator)).Dispose();
                }
            }
            visitor.Tm(this, this.GetOwner());
        }

        public void Bind(IResultTarget target) {
            this.BindColumns(target);
            this.EmitRows(0, target);
            target.JC(true);
        }
        
        public void BindColumns(IResultTarget target) {
            ItemList2<ObjectName> specs = this.BuildSpecs(target, this.GetSchema());
            target.Rd(this.GetDepth(), specs);
        }
        
        /// <summary>
        /// depth starts at 0 where Bind was called and grows by one per level. Children that are
        /// not PlanNode are skipped along with their subtrees.
        /// </summary>
        private void EmitRows(int depth, IResultTarget target) {
            ItemEnumerator<INode<TContext>> enumerator = this.GetChildren().GetEnumerator();
            try {
                while(enumerator.MoveNext()) {
                    INode<TContext> child = enumerator.Current;
                    if((child is PlanNode<TContext>)) {
                        ((PlanNode<TContext>)(child)).EmitRows((depth + 1), target);
                    }
                }
            }
            finally {
                if((enumerator != null)) {
                    ((System.IDisposable)(enumerator)).Dispose();
                }
            }
            this.EmitRow(depth, target);
        }
        
        protected abstract void EmitRow(int depth, IResultTarget target);
        
        /// <summary>
        /// Yields at most one spec: the one from CreateSpec, or an empty list when that is null.
        /// </summary>
        protected virtual ItemList2<ObjectName> BuildSpecs(IResultTarget target, SqlStatement2 statement) {
            ItemList2<ObjectName> specs = new ItemList2<ObjectName>();
            ObjectName spec = this.GetSpec();
            ItemList2<ObjectName> result;
            if((spec != null)) {
                specs.Add(spec);
            }
            result = specs;
            return result;
        }
        
        protected virtual ObjectName CreateSpec(SqlStatement2 statement) {
            ObjectName spec = statement.NN();
            return spec;
        }
    }
}
