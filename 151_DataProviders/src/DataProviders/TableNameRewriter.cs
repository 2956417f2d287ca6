/*
 * Rewrites table and column naming across a statement with the help of a ProviderBase. Table
 * references, including those inside pseudo-columns and column refs, have their GetRawText and
 * GetAliasName parts cleared unless the matching keep flag is set. Column definitions have their
 * V, X and b name parts resolved through Resolver. All other nodes go through the base walk.
 */
using System;

namespace DataProviders
{
    internal class TableNameRewriter : QueryRewriter
    {
        protected internal ProviderBase Resolver = null;
        private bool keepSchema = false;
        private bool keepName = false;

        public TableNameRewriter(ProviderBase defn, bool keepSchema, bool keepName)
        {
            this.Resolver = defn;
            this.keepSchema = keepSchema;
            this.keepName = keepName;
        }

        /// <summary>
        /// PseudoColumnNode and ColumnRef are always rebuilt as new objects, so the base class's
        /// reference checks count them as changed even when the name options alter nothing.
        /// </summary>
        protected override ExprNode RewriteRelation(ExprNode node)
        {
            ExprNode result;
            if (node is PseudoColumnNode)
            {
                PseudoColumnNode pseudoColumn = (PseudoColumnNode)node;
                result = new PseudoColumnNode(ApplyNameOptions(pseudoColumn.Mw()));
            }
            else if (node is ColumnRef)
            {
                ColumnRef column = (ColumnRef)node;
                // The h() test chooses the constructor that also carries column.j().
                if (column.h())
                {
                    result = new ColumnRef(ApplyNameOptions(column.Mw()), column.r(), column.j(), column.Mb());
                }
                else
                {
                    result = new ColumnRef(ApplyNameOptions(column.Mw()), column.r(), column.Mb());
                }
            }
            else
            {
                result = base.RewriteRelation(node);
            }
            return result;
        }

        protected override TableReference RewriteQuerySpec(TableReference reference)
        {
            // Name options are applied before the base walk, so the parent, arguments and join
            // spec are rewritten on the trimmed reference.
            return base.RewriteQuerySpec(ApplyNameOptions(reference));
        }

        protected override FieldInfo2 RewriteColumnRef(FieldInfo2 column)
        {
            // This is skipped when KeywordValidator.uh is true for V. When xU(kind) holds, X is
            // passed as both the first and the third part with no second part, and b is cleared;
            // otherwise X and b fill the second and third slots, and all three come back from the
            // resolver.
            if (!KeywordValidator.uh(column.V))
            {
                int kind = ProviderBase.xA(column.V);

                bool flag;
                if (ProviderBase.xN(kind))
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }

                if (ProviderBase.xU(kind))
                {
                    string[] s = ResolveNameParts(column.V, column.X, null, column.X, flag);

                    column.V = s[0];
                    column.X = s[2];
                    column.b = "";
                }
                else
                {
                    string[] s = ResolveNameParts(column.V, column.X, column.X, column.b, flag);

                    column.V = s[0];
                    column.X = s[1];
                    column.b = s[2];
                }
            }

            column = base.RewriteColumnRef(column);

            return column;
        }

        /// <summary>
        /// Each part goes through KeywordValidator.QR with -1 as the fallback before Resolver.a is
        /// called; callers read indices 0 to 2 of the result, so ProviderBase.N must return at
        /// least three entries.
        /// </summary>
        protected virtual string[] ResolveNameParts(string name, string first, string second, string third, bool flag)
        {
            int num1 = KeywordValidator.QR(first, 0 - 1);
            int num2 = KeywordValidator.QR(second, 0 - 1);
            int num3 = KeywordValidator.QR(third, 0 - 1);

            ColumnTypeInfo resolved = Resolver.a(name, num1, num2, num3, flag);

            return ProviderBase.N(resolved, num1, num2, num3);
        }

        /// <summary>
        /// A null reference is passed through, and the same reference is returned when QO is true
        /// for both the raw-text and the alias comparison; otherwise the builder copies every other
        /// part unchanged.
        /// </summary>
        private TableReference ApplyNameOptions(TableReference reference)
        {
            if (reference != null)
            {
                String o_schema = reference.GetRawText();
                String o_name = reference.GetAliasName();

                if (!keepSchema)
                {
                    o_schema = null;
                }
                if (!keepName)
                {
                    o_name = null;
                }

                if (!KeywordValidator.QO(o_schema, reference.GetRawText())
                    || !KeywordValidator.QO(o_name, reference.GetAliasName()))
                {
                    return TableReference.ForQualified(o_schema, o_name, reference.GetTableName())
                        .i(reference.GetSchemaName())
                        .N(reference.GetArguments())
                        .B(reference.GetParent())
                        .K(reference.GetSource())
                        .Y(reference.GetJoinSpec())
                        .U(reference.GetWindow())
                        .G(reference.GetOrdering())
                        .i();
                }
            }
            return reference;
        }
    }
}
