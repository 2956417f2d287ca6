/*
 * Turns a tree node into a linked chain of container nodes, one for each Mid item that the
 * document context returns from Vo(0). The context factory makes the nodes and each is linked to
 * the previous one with tJ. The head then gets width, height and limits through nk, and yc
 * attaches it to the context. Build only returns what the last CreateFromWrapper call produced,
 * and it is null before any such call.
 */
using System;
using System.Collections.Generic;

namespace DataProviders {
    internal class ChainBuilder : TypedBuilder<IContainerNode, ISession> {
        private IDocumentContext context;
        private IContainerNode result;
        private IContextFactory factory;
        public override IContainerNode Build() {
            IContainerNode built = this.result;
            return built;
        }
        /// <summary>
        /// Initialize runs from the base constructor before these fields are assigned, so an
        /// override of it must not use factory or context.
        /// </summary>
        internal ChainBuilder(ISession session, IContextFactory contextFactory, IDocumentContext documentContext) : base(session) {
            factory = contextFactory;
            context = documentContext;
        }
        private IContainerNode BuildAndAttach(TreeNode<ISession> node) {
            try {
                this.result = BuildChain(node);
                // yc runs only after the whole chain has been built and configured.
                result.yc(context, 0, null);
                return this.result;
            } catch (Exception) {
                throw;
            }
        }
        private void ConfigureChain(IContainerNode head, TreeNode<ISession> node) {
            // Width is forced to 1 when WL.po holds for the context's wS() value; otherwise the
            // overridable ResolveWidth supplies it.
            int width = WL.po(context.Et().wS()) ? 1 : this.ResolveWidth(node);
            int height = this.ResolveHeight(node);
            int limit = MsZ.d;
            int extra = context.Et().wq().s();
            head.nk(width, height, limit, extra);
        }
        protected virtual IContainerNode BuildChain(TreeNode<ISession> node) {
            // At least one item is needed, because items[0] is read unconditionally.
            System.Collections.Generic.IList<Mid> items = context.Vo(0);
            Mid first = items[0];
            JoinNode join = first.GetArguments();
            IContainerNode head = CreateNode(node.GetScope(), node.GetPayload(), first, MergeMode.None);
            IContainerNode current = head;
            for (int index = 1; index < items.Count; index++) {
                // Each link's merge mode comes from the previous item's arguments, so every item
                // except the last needs a non-null GetArguments; the head always uses
                // MergeMode.None.
                MergeMode mode = join.e();
                Mid item = items[index];
                IContainerNode next = CreateNode(node.GetScope(), node.GetPayload(), item, mode);
                current.tJ(next);
                current = next;
                join = item.GetArguments();
            }
            IContainerNode chain;
            ConfigureChain(head, node);
            chain = head;
            return chain;
        }
        protected virtual int ResolveWidth(TreeNode<ISession> node) {
            // Throws InvalidCastException if the node's scope is not a QueryScope; ResolveHeight
            // has the same rule.
            QueryScope scope = (QueryScope)node.GetScope();
            int width = scope.W();
            return width;
        }
        protected virtual int ResolveHeight(TreeNode<ISession> node) {
            QueryScope scope = (QueryScope)node.GetScope();
            int height = scope.Y();
            return height;
        }
        private IContainerNode CreateNode(CommandParameters parameters, ISession session, Mid item, MergeMode mode) {
            IContainerNode created = factory.na(parameters, session, item, mode);
            return created;
        }
        protected override IContainerNode CreateFromWrapper(TreeNode<ISession> node, ISession session) {
            IContainerNode created = BuildAndAttach(node);
            return created;
        }
        protected override IContainerNode CreateFromSource(IVisitorTarget<ISession> source, ISession session) {
            // Source-based creation builds nothing and returns null.
            IContainerNode created = null;
            return created;
        }
        protected override void Initialize(ISession session) {
        }
    }
}
