/*
 * Evaluates a sub-query that may depend on outer row sources and gives True when it returns at
 * least one row, False otherwise. The constructor moves each source under this node by relinking
 * it away from its old parent and adding this node as its child. With no sources, a single
 * placeholder child stands in, and only then is the result cacheable. Before each evaluation the
 * sources are advanced with the current row. Execution first tries to substitute source values
 * into the command body; when every source is used that way, the body runs with no rows.
 */
namespace ConnectionProperties
{
    internal class SubQueryList : SubQueryBase
    {
        private ElementList<IChildNode> placeholders;
        private RowCollection sources;


        /// <summary>
        /// Caching is enabled only when there are no row sources. With sources, every Next clears
        /// the cache and runs the query again.
        /// </summary>
        public SubQueryList(ElementList<IRowSource> rowSources, FunctionCall call, string name, IParent parent, bool correlated, IContextFactory factory, IBinder binder) : base(call, name, parent, correlated, rowSources == null || rowSources.Size() == 0, factory, binder)
        {
            sources = new RowCollection(rowSources);
            foreach (IElementNode source in rowSources.Iterate())
            {
                IParent owner = source.GetParent();
                // The old parent swaps the source for this node, and the source then gets this
                // node as its child.
                if(owner != null) { owner.Relink(source, this); }
                source.AddChild(this);
            }

            if (rowSources.Size() == 0)
            {
                placeholders = new ElementList<IChildNode>();
                // With no sources, the placeholder ensures GetChildren and Relink have a child to
                // work with.
                placeholders.Add(new PlaceholderNode(new FunctionCall2("dummy", new ColumnCollection<IParameterValue>()), this, FilterBuilder.Parse("dummy").Build()));
            }
        }


        protected ElementList<IRowSource> CopyRows()
        {
            // A new list holding the same source objects, so copies share them.
            ElementList<IRowSource> copy = new ElementList<IRowSource>();
            foreach (IRowSource source in sources.Rows().Iterate()) { copy.Add(source); }
            return copy;
        }


        public override void Relink(IChildNode oldNode, IChildNode newNode)
        {
            // Replacements that are not element nodes are ignored. Otherwise every source is told
            // about the swap, and the first matching placeholder is replaced.
            if (!(newNode is IElementNode)) { return; }

            ElementList<IRowSource> rows = sources.Rows();
            for (int i = 0; i < rows.Size(); i++) { rows.Get(i).Relink(oldNode, newNode); }

            if (placeholders != null)
            {
                for (int i = 0; i < placeholders.Size(); i++) { if (oldNode == placeholders.Get(i)) { placeholders.Set(i, newNode); break; } }
            }
        }


        public override ElementList<IChildNode> GetChildren()
        {
            if (sources.Rows().Size() > 0)
            {
                ElementList<IChildNode> children = new ElementList<IChildNode>();
                // Each source must also be an element node, or the cast throws.
                foreach (IParent source in sources.Rows().Iterate()) { children.Add((IElementNode)source); }
                return children;
            }
            else { return placeholders; }
        }


        protected override NodeBase CreateNode(FunctionCall call, string name, IParent parent, bool correlated, IContextFactory factory, IBinder binder)
        {
            NodeBase node = new SubQueryList(CopyRows(), call, name, parent, correlated, factory, binder);
            return node;
        }


        public override bool IsRowBased()
        {
            return true;
        }


        public override void Bind(IBinder binder)
        {
            base.Bind(binder);
            sources.Bind(binder);
        }


        public override IValueNode Next(IRowValue row)
        {
            // Advancing first lets the sources expose the current row's values before the
            // sub-query runs.
            sources.Advance(row);
            return base.Next(row);
        }


        protected override IPathContext ExecuteSource(NativeCommand nativeCommand, RowCollection rows) {

            if (sources == null || sources.Rows() == null || sources.Rows().Size() == 0) {
                return base.ExecuteSource(nativeCommand, null);
            }

            // The matcher rewrites the command body. If every source's column was substituted, the
            // body runs alone with no rows; otherwise the original command runs with the sources
            // attached.
            CorrelationMatcher matcher = new CorrelationMatcher(sources);
            NativeCommand body = (NativeCommand)nativeCommand.GetBody();
            matcher.Rewrite(new ResultMetadata((CommandContext)body));
            if (matcher.AllMatched()) {
                return base.ExecuteSource(body, null);
            }
            return base.ExecuteSource(nativeCommand, sources);
        }


        protected override bool IsValidResult(QueryResult queryResult)
        {
            return queryResult != null;
        }


        protected override IValueNode CreateResult(QueryResult queryResult)
        {
            // Only checks whether a first row can be read; its values are not used.
            return queryResult.Read() ? BooleanValue.True : BooleanValue.False;
        }
    }

}
