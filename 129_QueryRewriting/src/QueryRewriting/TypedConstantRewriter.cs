/*
 * Only Binary predicates of the form column-versus-literal are considered. The column must have
 * data type code 5 in the field metadata, and only the > and <= operators are changed. The
 * operator is switched to match the shifted constant: col <= X becomes col < (next day), and col >
 * X becomes col >= (next day). Because only the date part of the next day is kept, a constant at
 * 14:00 on day D yields the start of day D+1.
 */
using System;

namespace QueryRewriting {
    /// <summary>
    /// A query modifier that rewrites comparisons between date columns and date-time
    /// constants in the WHERE clause, moving the constant to the start of the following day.
    /// </summary>
    internal sealed class TypedConstantRewriter : QueryRewriter {
        private ConfigurationProvider config;
        /// <summary>
        /// Loaded from the configuration on the first column-versus-literal predicate, using the
        /// node current at that time, then reused for every later predicate this instance handles.
        /// </summary>
        private KeyedMap<string, FieldSource> fieldSources;
        
        /// <summary>
        /// Initialize a new instance of TypedConstantRewriter.
        /// </summary>
        /// <param name="c">The configuration of the connection.</param>
        public TypedConstantRewriter(ConfigurationProvider c) {
            config = c;
            fieldSources = null;
        }

        protected override Condition RewritePredicate(Condition result) {
            if (result is Binary) {
                Binary filter = (Binary)result;
                Expression left = filter.GetLeft();
                Expression right = filter.GetRight();

                if (left is ColumnReference && right is Literal) {
                    ColumnReference2 g = (ColumnReference2)left;

                    if (fieldSources == null) {
                        fieldSources = config.GetFieldSources(CurrentNode);
                    }

                    SqlTable table_name = CurrentNode.MatchTable(g.GetTable() == null ? null : g.GetTable().GetAlias());
                    FieldSource i = fieldSources.Get(table_name.GetName().ToLower());
                    // The column must be found in its table's metadata by name or alias; other
                    // columns are left alone.
                    if (i != null && i.IndexOf(g.GetName(), g.GetAlias()) != -1) {
                        Column l = i.GetColumn(g.GetName());
                        if (l.GetDataType() == 5) {
                            Literal rightConstant = (Literal) right;

                            if (filter.GetOperator() == ComparisonOperator.GreaterThan || filter.GetOperator() == ComparisonOperator.LessThanOrEqual) {
                                Literal newConstant = null;
                                int type_code = rightConstant.GetTypeCode();
                                // Type code 16 carries the date as text and is parsed with
                                // Clock.Parse; codes 5 and 6 already hold a Clock value. Any other
                                // code leaves newConstant null and the predicate unchanged.
                                if (type_code == 16) {
                                    String value = rightConstant.GetText();
                                    Clock dt = Clock.Parse(value, false);
                                    dt.AddDays(1);
                                    // Rebuilding from year, month and day drops the time part.
                                    Clock mdt = new Clock(dt.GetYear(), dt.GetMonth(), dt.GetDay());
                                    newConstant = new Literal(LiteralKind.String, mdt.ToString());
                                }
                                else if (type_code == 5 || type_code == 6) {
                                    Clock dt = (Clock)rightConstant.GetValue();
                                    dt.AddDays(1);
                                    Clock mdt = new Clock(dt.GetYear(), dt.GetMonth(), dt.GetDay());
                                    newConstant = new Literal(rightConstant.GetName(), new ConstantInfo(rightConstant.GetTypeCode(), mdt, ConstantInfo.Default));
                                }

                                if (newConstant != null) {
                                    if (filter.GetOperator() == ComparisonOperator.LessThanOrEqual) {
                                        result = new Binary(left, ComparisonOperator.LessThan, newConstant);
                                    }
                                    else if (filter.GetOperator() == ComparisonOperator.GreaterThan) {
                                        result = new Binary(left, ComparisonOperator.GreaterThanOrEqual, newConstant);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Whether or not it was rewritten, the predicate still goes through the base rewriter.
            return base.RewritePredicate(result);
        }
    }
}
