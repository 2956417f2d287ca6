/*
 * An expression node whose alias comes from a bound qualified name once Bind has set one, and from
 * its kind until then. Copies carry the binding with them.
 */
namespace DataProvider {
    using System;

    internal class AliasedOperator
     : NodeBase
     , IHandleNode
     , ITypeNode
     , IBaseNode
     , IExpression
     , IMatchable
     , IElement
     {
        /// <summary>
        /// Shared default alias that the expression constructor hands to the base for every
        /// instance built that way.
        /// </summary>
        private static QualifiedName
        DefaultAlias = QualifiedName.Begin(ColumnExprBase.P).U();
        private QualifiedName
        boundName;
        internal AliasedOperator(ValueExpression value, IExpression parent, String name) : this((Expression)value, parent, name, name)
        {
        }

        protected AliasedOperator(Expression expression, IExpression parent, String name, String label) : base(expression, expression, name, AliasedOperator.DefaultAlias, label, ColumnExprBase.P, parent)
        {
        }

        protected AliasedOperator(AliasedOperator other) : base((ITypeNode)other)
        {
            // The copy keeps the same bound name reference, so it resolves to the same alias as
            // its source.
            this.boundName = other.boundName;
        }

        protected override ColumnExprBase CreateCopy()
        {
            ColumnExprBase copy = new AliasedOperator(this);
            return copy;
        }

        protected String ResolveAlias()
        {
            // Until Bind supplies a name, the alias is whatever GetKind() returns.
            String alias = this.boundName == null ? this.GetKind() : this.boundName.GetAlias();
            return alias;
        }

        public void Bind(QualifiedName name)
        {
            this.boundName = name;
        }
    }
}
