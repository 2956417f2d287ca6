/*
 * Adjusts comparisons between a column and a literal when the column's GetColumnSize is 5: a
 * GreaterThan or LessThanOrEqual test against a literal of type 16, 5 or 6 gets a rebuilt literal,
 * and the operator becomes GreaterThanOrEqual or LessThan. The column mappings come from
 * settings.lO on first need and are reused after that. EXISTS subqueries are visited, so
 * comparisons inside them are reached too.
 */
using System;

#pragma warning disable CS1591

namespace QueryRewriting {
    internal sealed class LiteralTypeCoercer : BaseRewriter {
        private ConfigSource settings;

        private LookupTable<string, ColumnMapping> tableColumns;

        public LiteralTypeCoercer(ConfigSource settings) {
            this.settings = settings;
            // The mappings start unset and are loaded from the current node in the first
            // comparison that needs them, then kept for the life of this instance.
            tableColumns = null;
        }

        protected override NamedReference Rewrite(NamedReference column) {
            if (column is ExistsPredicate) {
                SourceItem source = ((ColumnReference)column.GetParentNode()).i();
                // When VisitNode returns true, a new ExistsPredicate is built around a fresh
                // ColumnReference to the same source, keeping the alias and the delimited flag;
                // otherwise the original node is kept.
                if (VisitNode((DbObject)source)) {
                    return new ExistsPredicate(column.GetAlias(), column.IsDelimited(), new ColumnReference(source));
                }
                return column;
            }
            return base.Rewrite(column);
        }

        protected override TableRef Rewrite(TableRef condition) {
            if (condition is ComparisonExpression) {
                ComparisonExpression comparison = (ComparisonExpression)condition;
                SchemaNode left = comparison.D();
                SchemaNode right = comparison.L();
                // Only a column on the left with a literal on the right is handled; the reversed
                // order is left alone.
                if (left is NamedExpression && right is RowMatch) {
                    NamedReference column = (NamedReference)left;
                    if (tableColumns == null) {
                        tableColumns = settings.lO(currentNode);
                    }
                    MappingSpec table = currentNode.ResolveObjectByName(column.GetOwner() == null ? null : column.GetOwner().v());
                    ColumnMapping mapping = tableColumns.t(table.M().ToLower());
                    if (mapping != null && mapping.M(column.GetName(), column.GetAlias()) != -1) {
                        ColumnDescriptor descriptor = mapping.B(column.GetName());
                        if (descriptor.GetColumnSize() == 5) {
                            RowMatch literal = (RowMatch)right;
                            ComparisonOp op = comparison.W();
                            // Only GreaterThan and LessThanOrEqual are changed; other operators
                            // keep the literal as it is.
                            if (op == ComparisonOp.GreaterThan || op == ComparisonOp.LessThanOrEqual) {
                                RowMatch replacement = null;
                                int literalType = literal.P();
                                // A type 16 literal is parsed from its text and replaced by a
                                // String literal of the new value; types 5 and 6 reuse the
                                // literal's value object and keep its type. In both cases L(1) is
                                // applied and a new DateTimeParameterValue is built from the u(),
                                // v() and o() parts.
                                if (literalType == 16) {
                                    string text = literal.k();
                                    DateTimeParameterValue value = DateTimeParameterValue.r(text, false);
                                    value.L(1);
                                    DateTimeParameterValue date = new DateTimeParameterValue(value.u(), value.v(), value.o());
                                    replacement = new RowMatch(LiteralKind.String, date.ToString());
                                } else if (literalType == 5 || literalType == 6) {
                                    DateTimeParameterValue value = (DateTimeParameterValue)literal.F();
                                    value.L(1);
                                    DateTimeParameterValue date = new DateTimeParameterValue(value.u(), value.v(), value.o());
                                    replacement = new RowMatch(literal.q(), new LiteralValue(literal.P(), date, LiteralValue.e));
                                }
                                // For other literal types replacement stays null and the
                                // comparison is unchanged; when it is set, GreaterThan becomes
                                // GreaterThanOrEqual and LessThanOrEqual becomes LessThan against
                                // the replacement.
                                if (replacement != null) {
                                    if (op == ComparisonOp.LessThanOrEqual) {
                                        condition = new ComparisonExpression(left, ComparisonOp.LessThan, (SchemaNode)replacement);
                                    } else if (op == ComparisonOp.GreaterThan) {
                                        condition = new ComparisonExpression(left, ComparisonOp.GreaterThanOrEqual, (SchemaNode)replacement);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The condition, replaced or not, still goes to the base rewriter so that its children
            // are walked.
            return base.Rewrite(condition);
        }
    }
}
