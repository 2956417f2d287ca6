/*
 * An ExprNode whose GetTarget returns the ScopeLink it was built with. The name goes to both base
 * name positions, or nulls are used when only a link is passed. Equals(string) and IsWildcard both
 * always return false.
 */
namespace DataProviders
{
	internal sealed class NamedReference : ExprNode, IVisitorAccept
    {
        private readonly ScopeLink target;
        public NamedReference(ScopeLink link) : base(null, null, false)
        {
            this.target = link;
        }
        public NamedReference(string name, bool flag, ScopeLink link) : base(name, name, flag)
        {
            this.target = link;
        }
        public NamedReference(string name, ScopeLink link) : this(name, true, link)
        {
        }
        public override SqlExpr GetTarget()
        {
            SqlExpr result = this.target;
            return result;
        }
        /// <summary>
        /// The copy is built from j() and h() and gets the same ScopeLink instance; CopyState then
        /// copies the remaining state.
        /// </summary>
        public override object Mk()
        {
            NamedReference copy = new NamedReference(this.j(), this.h(), this.target);
            copy.CopyState(this);
            return copy;
        }
        public override bool Equals(string other)
        {
            bool result = false;
            return result;
        }
        public override bool IsWildcard()
        {
            bool result = false;
            return result;
        }
        public override LiteralFactory GetDescriptor()
        {
            return LiteralFactory.W();
        }
    }
}
