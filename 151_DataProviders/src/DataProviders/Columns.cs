/*
 * Keeps ordered sets of object nodes, a column-bound group that reads a single value, and a
 * visitable tree of nodes. OrderedSet sorts its items with OrderComparer, which places empty items
 * ahead of all others and compares the rest through the session. With kind 16 it first replaces
 * each non-empty item by an EntryValue built from its mapped key. BoundGroup takes a result from
 * the first row of a one-column reader and keeps that column for later slot lookups. TreeNode
 * first defines its depth and own table reference on a document context, then applies visitors to
 * its children before itself.
 */
using DataProviders;
namespace DataProviders
{
    //-----------------------------------------------------------------
    internal class OrderedSet : OrderedSetBase<IObjectNode, object>, IObjectNode
    {
        /// <summary>
        /// Items are stored as keys and all share the one Marker value, so the underlying map acts
        /// as a set.
        /// </summary>
        public OrderedSet(int kind, ISession session) : base(new OrderComparer(session))
        {
            this.kind = kind; this.session = session;
        }
        /// <summary>
        /// With kind 16, a non-empty item is looked up by an EntryValue wrapping its key as mapped
        /// by the session's key mapper. Other kinds, and empty items, are looked up as given.
        /// </summary>
        public virtual bool ContainsItem(IObjectNode a)
        {
            if (((kind == 16) && !a.IsEmpty()))
            {
                a = new EntryValue(session.GetKeyMapper(false).MapKey(a.GetKey()));
            }
            bool result = ContainsKey(a);
            return result;
        }
        /// <summary>
        /// The mapping runs twice, once inside ContainsItem and again here, because ContainsItem
        /// does not return the mapped item. The entry stored is the same form that lookups search
        /// for.
        /// </summary>
        public void AddIfAbsent(IObjectNode a)
        {
            if (!ContainsItem(a))
            {
                if (((kind == 16) && !a.IsEmpty()))
                {
                    a = new EntryValue(session.GetKeyMapper(false).MapKey(a.GetKey()));
                }
                AddEntry(a, Marker);
            }
        }
        public object GetKey()
        {
            object result = null;
            return result;
        }
        public void OnAttach(object newId) { }
        public void OnDetach(object oldId) { }
        /// <summary>
        /// The set counts as empty only when it holds no entries.
        /// </summary>
        public bool IsEmpty()
        {
            bool result = (GetCount() == 0);
            return result;
        }
        public int CompareWith(IObjectNode a, ISession options)
        {
            int result = 0;
            return result;
        }
        public int ResolveLimit()
        {
            int result = Config.Current.Limits.GetValue();
            return result;
        }
        public int DefaultRank()
        {
            int result = -99;
            return result;
        }
        public sealed class OrderComparer : System.Collections.Generic.IComparer<IObjectNode>
        {
            private ISession session;
            public OrderComparer(ISession session) { this.session = session; }
            /// <summary>
            /// Both empty gives 0. An empty left gives a large negative value and an empty right
            /// gives int.MaxValue, so empty items sort before all non-empty ones. Only when both
            /// items are non-empty does CompareWith decide the order, using the session.
            /// </summary>
            public int Compare(IObjectNode left, IObjectNode right)
            {
                int result = (left.IsEmpty() ? (right.IsEmpty()) ? 0 : (-2147483647) : (right.IsEmpty()) ? int.MaxValue : left.CompareWith(right, session));
                return result;
            }
        }
        int kind; ISession session; static object Marker = new object();
    }
    /// <summary>
    /// With kind -99 no key mapping is applied, and this override also makes lookups skip the
    /// mapped path.
    /// </summary>
    internal sealed class DirectOrderedSet : OrderedSet
    {
        public DirectOrderedSet(ISession session) : base(-99, session) { }
        public override bool ContainsItem(IObjectNode a)
        {
            bool result = ContainsKey(a);
            return result;
        }
    }
    //-----------------------------------------------------------------
    internal class BoundGroup : GroupBase
    {
        internal BoundGroup(ScopeLink link, string name, ITreeNode node, bool flag, IContextFactory factory, ISession session) :
            base(link, name, node, flag, true, factory, session)
        { }
        protected override GroupNode CreateInstance(ScopeLink link, string name, ITreeNode node, bool flag, IContextFactory factory, ISession session)
        {
            GroupNode result = new BoundGroup(link, name, node, flag, factory, session);
            return result;
        }
        protected override bool HasSingleChild(IBlockReader reader)
        {
            // True only for exactly one column with an initial row index of 0 or 1. For example, 1
            // column starting at row 2 gives false.
            bool result = ((reader.GetColumnCount() == 1) && (!(reader.GetInitialRowIndex() > 1)));
            return result;
        }
        /// <summary>
        /// Binds column 0 and keeps it for GetSlot. When a row is present, that row's value is read
        /// at the column's declared length. With no row, Sentinels.Empty is returned.
        /// </summary>
        protected override IObjectNode BuildResult(IBlockReader reader)
        {
            ColumnInfo f = reader.GetColumns()[0];
            boundColumn = BindColumn(0, f);
            int length = f.GetLength();
            IObjectNode result = reader.MoveNext() ? new EntryValue(reader.GetValue(0, length), length, GetOwner().GetOptions()) : Sentinels.Empty;
            return result;
        }
        /// <summary>
        /// The session argument is not used; Reset(false) is called whatever it is.
        /// </summary>
        public override void Invalidate(ISession session)
        {
            Reset(false);
        }
        /// <summary>
        /// Once BuildResult has bound a column, that column is returned for every col and nrowb.
        /// </summary>
        public override ColumnInfo GetSlot(int col, int nrowb)
        {
            ColumnInfo result = (boundColumn != null) ? boundColumn : base.GetSlot(col, nrowb);
            return result;
        }
        private ColumnInfo boundColumn;
    }
    //-----------------------------------------------------------------
    internal abstract class TreeNode<TPayload> : NodeBase<TPayload>
    {
        protected TreeNode(TPayload payload, CommandParameters scope, IVisitorTarget<TPayload> parent) : base(parent) { children = new ItemList<IVisitorTarget<TPayload>>(); this.scope = scope; this.payload = payload; }
        private TableReference ResolveOwnSlot()
        {
            TableReference result = this.ResolveSlot(GetScope());
            return result;
        }
        internal TPayload GetPayload()
        {
            TPayload result = payload;
            return result;
        }
        public ItemList<IVisitorTarget<TPayload>> GetChildren()
        {
            ItemList<IVisitorTarget<TPayload>> result = children;
            return result;
        }
        public CommandParameters GetScope()
        {
            CommandParameters result = scope;
            return result;
        }
        /// <summary>
        /// Counts the ancestors. A root gives 0 and a grandchild of the root gives 2.
        /// </summary>
        protected int CountLinks()
        {
            int result = 0;
            var t = GetParentNode();
            while (t != null)
            {
                t = t.GetParentNode();
                ++result;
            }
            return result;
        }
        /// <summary>
        /// Any exception thrown while clearing is caught and dropped, so a failing ClearChildren
        /// override leaves the node as it is.
        /// </summary>
        protected void TryClear()
        {
            try { ClearChildren(children); }
            catch (System.Exception) { }
        }
        protected virtual void ClearChildren(ItemList<IVisitorTarget<TPayload>> cvc)
        {
            cvc.Clear();
        }
        /// <summary>
        /// Post-order: each child accepts the mapper before Create222 runs for this node.
        /// </summary>
        protected override void VisitChildren<TResult>(IMapper<TResult, TPayload> mapper)
        {
            IVisitorTarget<TPayload> a;
            using (ItemEnumerator<IVisitorTarget<TPayload>> enumerator = GetChildren().GetItemEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    a = enumerator.Current;
                    a.AcceptMapper<TResult>(mapper);
                }
            }
            mapper.Create222(this, GetPayload());
        }
        /// <summary>
        /// Prepare has to run first so the context holds this node's depth and references.
        /// SetComplete is called only after the whole traversal finishes.
        /// </summary>
        public void Accept(IDocumentContext ret)
        {
            Prepare(ret);
            VisitDepth(0, ret);
            ret.SetComplete(true);
        }
        public void Prepare(IDocumentContext ret)
        {
            ItemList<TableReference> xg = this.CollectSelf(ret, GetScope());
            ret.Define(this.CountLinks(), xg);
        }
        /// <summary>
        /// Only children that are TreeNodes are descended into, each one level deeper than this
        /// node. Children of other types are skipped. ApplyVisitor runs after all descendants, so
        /// the deepest nodes are handled first. Here i counts levels from the node where Accept
        /// began, not from the root.
        /// </summary>
        private void VisitDepth(int i, IDocumentContext ret)
        {
            IVisitorTarget<TPayload> a;
            using (ItemEnumerator<IVisitorTarget<TPayload>> enumerator = GetChildren().GetItemEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    a = enumerator.Current;
                    if (a is TreeNode<TPayload>)
                    {
                        (a as TreeNode<TPayload>).VisitDepth(i + 1, ret);
                    }
                }
            }
            ApplyVisitor(i, ret);
        }
        /// <summary>
        /// Returns a list holding this node's resolved reference, or an empty list when ResolveSlot
        /// gives null.
        /// </summary>
        protected virtual ItemList<TableReference> CollectSelf(IDocumentContext ret, CommandParameters a)
        {
            ItemList<TableReference> xg = new ItemList<TableReference>();
            TableReference b = this.ResolveOwnSlot();
            if (b != null)
                xg.Add(b);
            return xg;
        }
        protected virtual TableReference ResolveSlot(CommandParameters a)
        {
            TableReference result = a.ToReference();
            return result;
        }
        protected abstract void ApplyVisitor(int i, IDocumentContext ret);
        private ItemList<IVisitorTarget<TPayload>> children;
        private CommandParameters scope;
        private TPayload payload;
    }
}
