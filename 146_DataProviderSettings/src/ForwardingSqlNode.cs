/*
 * Base for nodes that wrap one input node and pass most calls on to it. Determinism, alias,
 * preparation and column definitions all come from the input. Row expressions and mapped
 * expressions pass through the FilterExpression and MapExpression hooks that subclasses supply.
 * The child list is built lazily from the input and cached until SetInput replaces the input.
 */
namespace DataProviderSettings
{
    internal abstract class ForwardingSqlNode : SqlNodeBase
    {
        protected ForwardingSqlNode(string name, IParentNode parent) : base(name, parent)
        {
        }

        protected IParentNode GetInner()
        {
            IParentNode result = this.input;
            return result;
        }

        public override void SetInput(INode previous, INode next)
        {
            // Only next is stored; previous is ignored. Clearing the cache makes GetChildren
            // rebuild the list for the new input.
            this.input = next;
            this.children = null;
        }

        public override RowList<INode> GetChildren()
        {
            if (this.children != null)
            {
                return this.children;
            }
            // With no input, GetChildren returns null and caches nothing, so a later call tries
            // again.
            if (this.input != null)
            {
                this.children = new RowList<INode>();
                this.children.Add(this.input);
            }
            return this.children;
        }

        public override bool IsDeterministic()
        {
            bool result = this.input.IsDeterministic();
            return result;
        }

        public override string GetAlias()
        {
            string result = this.input.GetAlias();
            return result;
        }

        public override void Prepare(ISchemaHost host)
        {
            this.input.Prepare(host);
        }

        protected override ILeaf GetChildExpression(INodeList scope)
        {
            ILeaf result = this.FilterExpression(this.input.sF(scope));
            return result;
        }

        public override ILeaf GetMappedExpression(INodeList scope)
        {
            ILeaf result = this.MapExpression(this.input.GetMappedExpression(scope));
            return result;
        }

        protected override ColumnInfo GetColumnDefinition(int index, int kind)
        {
            // With no input, the column comes from base.A(index), and kind is not used.
            ColumnInfo result = (this.input == null) ? base.A(index) : this.input.YF(index, kind);
            return result;
        }

        protected abstract ILeaf FilterExpression(ILeaf value);
        protected abstract ILeaf MapExpression(ILeaf value);

        private INode input;
        private RowList<INode> children;
    }
}
