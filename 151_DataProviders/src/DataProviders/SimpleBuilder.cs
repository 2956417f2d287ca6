/*
 * A builder that owns one document context for its whole life; every creation path returns that
 * same context after preparing or visiting the given node with it.
 */
namespace DataProviders {
    internal class SimpleBuilder : TypedBuilder<IDocumentContext, ISession> {
        private IDocumentContext context;
        internal SimpleBuilder(ISession session) : base(session) {
        }
        protected override void Initialize(ISession session) {
            // Runs from the TypedBuilder constructor, so the context exists before any Build call,
            // and its VL flag starts out false.
            context = new MUx(session);
            SetFlag(false);
        }
        public override IDocumentContext Build() {
            IDocumentContext result = this.context;
            return result;
        }
        private void SetFlag(bool value) {
            Build().VL(value);
        }
        /// <summary>
        /// Always returns the same shared context. It is only prepared first when the source is a
        /// TreeNode&lt;ISession&gt;.
        /// </summary>
        protected override IDocumentContext CreateFromSource(IVisitorTarget<ISession> source, ISession session) {
            IDocumentContext result;
            bool notNode = !(source is TreeNode<ISession>);
            if (!notNode) {
                ((TreeNode<ISession>)source).Prepare(Build());
            }
            result = Build();
            return result;
        }
        protected override IDocumentContext CreateFromWrapper(TreeNode<ISession> node, ISession session) {
            // The node visits the shared context through Accept before it is returned, so whatever
            // the visit changes is seen by every later caller.
            node.Accept(Build());
            IDocumentContext result = Build();
            return result;
        }
    }
}
