/*
 * Prefixes the aliases of nested-query and parent-referencing fields in a query block with
 * ANONYMOUSALIAS__. It covers the block's primary field and every field reached through its chain
 * of table bindings. Visit first runs an ErrorCollectingVisitor over the node, then rebuilds the
 * chain and stores the result with SetPrimaryField.
 */
namespace QueryEngine
{
    using System;

    /// <summary>
    /// <c>AnonymousAliasRewriter</c> は、副問い合わせや親参照の別名に
    /// 接頭辞 ANONYMOUSALIAS__ を付け加える訪問者です。
    /// </summary>
    internal sealed class AnonymousAliasRewriter : ChainedVisitor
    {
        public AnonymousAliasRewriter(ChainedVisitor a, System.Collections.Generic.IList<System.Exception> b) : base(a, b)
        {
        }

        private readonly static string AliasPrefix = "ANONYMOUSALIAS__";

        public override void Visit(IQueryNode node, Context context)
        {
            if (!(node is ColumnSource))
            {
                return;
            }
            // A wrapped query is not treated as a block: its inner and right queries are each
            // visited directly through Visit, not Traverse, so the parent visitor does not run per
            // side.
            if (node is WrappedQuery)
            {
                this.Visit(((WrappedQuery)node).GetInnerQuery(), context);
                this.Visit(((WrappedQuery)node).GetRightQuery(), context);
                return;
            }
            var visitor = new ErrorCollectingVisitor(this, Errors, context);
            node.Accept(visitor);
            var block = (QueryBlock)node;
            if (block.GetPrimaryField() != null)
            {
                var primary = AddAliasPrefix(block.GetPrimaryField());
                var binding = primary.GetTableRef();
                // Each step continues from the prefixed field, which keeps the original table
                // reference, so every binding in the chain is checked once until it reaches null.
                while (binding != null)
                {
                    var field = binding.q();
                    var qualified = AddAliasPrefix(field);
                    if ((!(field == qualified)))
                    {
                        var replacement = new Binding(binding.J(), qualified, binding.O(), binding.n(), binding.v());
                        primary = TreeRewriter.ReplaceJoin(primary, binding, replacement);
                    }
                    binding = qualified.GetTableRef();
                }
                block.SetPrimaryField(primary);
            }
        }

        private QueryField AddAliasPrefix(QueryField a)
        {
            // A field is rebuilt only when ColumnRefHelper.h is false for its alias. For example,
            // alias t1 becomes ANONYMOUSALIAS__t1, and the column name, table reference and nested
            // query or parent field are kept.
            if (a.HasNestedQuery() == true && ColumnRefHelper.h(a.GetAlias()) == false)
            {
                a = new QueryField(null, null, a.GetColumnName(), (AliasPrefix + a.GetAlias()), a.GetTableRef(), null, a.GetNestedQuery(), null, null, null);
            }
            if (a.HasParent() == true && ColumnRefHelper.h(a.GetAlias()) == false)
            {
                a = new QueryField(null, null, a.GetColumnName(), (AliasPrefix + a.GetAlias()), a.GetTableRef(), a.GetParentField(), null, null, null, null);
            }
            var b = a;
            return b;
        }
    }
}
