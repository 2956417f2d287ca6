/*
 * Rewrites parsed SQL predicate trees and holds a plain column descriptor record.
 * FunctionCallRewriter works in the WHERE phase. There it drops result columns that the located
 * table does not mark as hidden or valid in a WHERE clause, then prunes the comparisons and binary
 * nodes that lose an operand. ComparisonRewriter turns > and <= comparisons on columns whose
 * metadata precision is 5 into >= and < against a date-only bound built from the compared value.
 * Both extend SqlTreeRewriter and read its currentPhase and currentNode state to know where in the
 * query they are working.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// Describes a column: its name, alias, position, size and type information.
    /// </summary>
    internal sealed class ColumnDescriptor2
    {
        public string Name;
        public int Position;
        public int Size;
        public string Alias;
        public Expression2 TypeInfo;
        public string Description;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnDescriptor2"/> class.
        /// </summary>
        public ColumnDescriptor2(string name, int position, int size) : this(name, name, position, size) { }
        /// <summary>
        /// Both shorter constructors chain to the six-argument one. The name-only form also passes
        /// the name as the alias, and neither sets TypeInfo or Description, so both stay null.
        /// </summary>
        public ColumnDescriptor2(string name, string alias, int position, int size) : this(name, alias, position, size, null, null) { }

        public ColumnDescriptor2(string name, string alias, int position, int size, Expression2 typeInfo, string description)
        {
            this.Name = name;
            this.Size = size;
            this.Position = position;
            this.Alias = alias;
            this.TypeInfo = typeInfo;
            this.Description = description;
        }
    }

    internal class FunctionCallRewriter : SqlTreeRewriter
    {
        /// <summary>
        /// Maps a normalized column name to the located table's columns; Rewrite(ColumnBase) uses
        /// it to find column metadata.
        /// </summary>
        private readonly SynchronizedTable<string, ColumnCollection2> tables;
        /// <summary>
        /// When false, invalid columns are still checked but never removed.
        /// </summary>
        private readonly bool restrict;
        /// <summary>
        /// Its column name selects which entry of tables is consulted.
        /// </summary>
        private readonly QueryField column;

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionCallRewriter"/> class.
        /// </summary>
        /// <param name="tables">The located tables.</param>
        /// <param name="column">The located column.</param>
        /// <param name="restrict">Whether columns not valid in a WHERE clause are removed.</param>
        public FunctionCallRewriter(SynchronizedTable<string, ColumnCollection2> tables, QueryField column, bool restrict)
        {
            this.tables = tables;
            this.restrict = restrict;
            this.column = column;
        }

        /// <summary>
        /// Visits the column expression.
        /// </summary>
        /// <param name="exp">The exp.</param>
        /// <returns></returns>
        protected override ColumnBase Rewrite(ColumnBase exp)
        {
            // Only result columns in the WHERE phase are checked; every other column, in any
            // phase, goes straight to the base rewrite.
            if (currentPhase == ResolveMode.Where && exp is ResultColumn)
            {
                string column = StringUtil.Normalize(this.column.GetColumnName());
                // If the normalized name has no entry in tables, the column is kept.
                if (tables.ContainsKey(column))
                {
                    var locatedTable = tables.GetItem(column);
                    ColumnMetadata actualColumnInfo = locatedTable.GetColumnByName(exp.GetName());
                    bool isValid = false;
                    // A column counts as valid if it is hidden or its IsValidInWhere facet reads
                    // as true. A missing facet defaults to false, and a column not found by name
                    // is treated as invalid.
                    if (actualColumnInfo != null && (actualColumnInfo.IsHidden() || StringUtil.ToBoolean(actualColumnInfo.GetFacetValue("IsValidInWhere"), false)))
                    {
                        isValid = true;
                    }

                    if (!isValid && restrict)
                    {
                        // Returning null removes the column; the predicate overload below sees the
                        // changed operand and prunes around it.
                        return null;
                    }
                }
            }

            return base.Rewrite(exp);
        }


        /// <summary>
        /// Visits the predicate.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        /// <returns></returns>
        protected override Expression Rewrite(Expression predicate)
        {
            // Binary nodes keep whatever survives of their operands, while leaf comparisons need
            // both operands or are dropped whole, so a removal climbs from a column up through the
            // tree.
            if (predicate is BinaryExpression)
            {
                BinaryExpression bp = (BinaryExpression)predicate;

                // Process operands of the predicate
                ExpressionBase left = Rewrite(bp.GetLeft());
                ExpressionBase right = Rewrite(bp.GetRight());

                // Reference comparison detects whether either operand was replaced or removed; an
                // untouched node is returned as is, without a base rewrite.
                if ((object)left != bp.GetLeft() || (object)right != bp.GetRight())
                {
                    if (left != null && right != null)
                    {
                        // Both sides survived but at least one changed, so a new node is built
                        // with the same operator.
                        return new BinaryExpression(left, bp.GetOperator(), right);
                    }
                    else if (left != null)
                    {
                        // With one side gone the node collapses to the remaining side; for
                        // example, (A AND B) with B removed becomes A.
                        return (Expression)left;
                    }
                    else if (right != null)
                    {
                        return (Expression)right;
                    }
                    else
                    {
                        // With both sides removed the whole node disappears, and its parent
                        // handles the null in turn.
                        return null;
                    }
                }
                else
                {
                    return bp;
                }
            }
            else
            {
                if (predicate is LeafExpression)
                {
                    LeafExpression inpredicate = (LeafExpression)predicate;
                    ExpressionBase left = Rewrite(inpredicate.GetLeft());
                    ExpressionBase right = Rewrite(inpredicate.GetRight());
                    // A comparison with a removed operand cannot stand alone, so it is dropped
                    // rather than collapsed.
                    if ((object)left != inpredicate.GetLeft() || (object)right != inpredicate.GetRight())
                    {
                        if (left != null && right != null)
                        {
                            return new LeafExpression(left, inpredicate.GetOperator(), right);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return inpredicate;
                    }
                }
                else
                {
                    // Other predicate kinds are left to the base rewriter.
                    return base.Rewrite(predicate);
                }
            }
        }
    }

    internal sealed class ComparisonRewriter : SqlTreeRewriter
    {
        private IConnectionSettings settings;
        /// <summary>
        /// Fetched lazily from settings on the first qualifying comparison and reused for every
        /// later one, so it reflects the node that was current at that moment.
        /// </summary>
        private SynchronizedTable<string, ColumnCollection2> tables;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComparisonRewriter"/> class.
        /// </summary>
        /// <param name="settings">The connection settings.</param>
        public ComparisonRewriter(IConnectionSettings settings)
        {
            this.settings = settings;
            tables = null;
        }

        /// <summary>
        /// Visits the predicate.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        /// <returns></returns>
        protected override Expression Rewrite(Expression predicate)
        {
            if (predicate is LeafExpression)
            {
                LeafExpression inpredicate = (LeafExpression)predicate;
                ExpressionBase left = inpredicate.GetLeft();
                ExpressionBase right = inpredicate.GetRight();

                // Only comparisons of a result column against a ColumnRef are considered; anything
                // else goes straight to the base rewrite.
                if (left is ResultColumn && right is ColumnRef)
                {
                    ColumnBase expLeft = (ColumnBase)left;

                    if (tables == null)
                    {
                        tables = settings.GetTableMap(currentNode);
                    }

                    // The column's table alias, or null when it has none, selects the field whose
                    // lowercased column name keys the table map.
                    QueryField col = currentNode.ResolveField(expLeft.GetTable() == null ? null : expLeft.GetTable().GetAlias());
                    ColumnCollection2 table = tables.GetItem(col.GetColumnName().ToLower());
                    // Nothing changes if no table is found or the table lacks the column under
                    // this name and qualifier.
                    if (table != null && table.IndexOfColumn(expLeft.GetName(), expLeft.GetQualifier()) != -1)
                    {
                        ColumnMetadata column = table.GetColumnByName(expLeft.GetName());

                        // Only columns whose metadata precision is 5 are rewritten.
                        if (column.GetPrecision() == 5)
                        {
                            ColumnRef expRight = (ColumnRef)right;

                            AtomKind predicateOperator = inpredicate.GetOperator();
                            // Only > and <= are rewritten; < and >= comparisons are left alone.
                            if (predicateOperator == AtomKind.GreaterThan || predicateOperator == AtomKind.LessThanOrEqual)
                            {
                                ColumnRef inRight = null;

                                int value = expRight.GetDataType();
                                // A string value is parsed, and the new bound is emitted as a raw
                                // ColumnRef built from the bound's text.
                                if (value == (int)ValueKind.String)
                                {
                                    string strValue = expRight.GetText();
                                    DateTimeValue dt = DateTimeValue.Parse(strValue, false);
                                    dt.AddDays(1);
                                    // The bound keeps only the year, month and day of dt after
                                    // AddDays(1), so any time part is dropped.
                                    DateTimeValue tt = new DateTimeValue(dt.GetYear(), dt.GetMonth(), dt.GetDay());

                                    inRight = new ColumnRef(ValueKind.Raw, tt.ToString());
                                }
                                else if (value == (int)ValueKind.Date || value == (int)ValueKind.DateTime)
                                {
                                    // Date and DateTime values are used directly, and the new
                                    // ColumnRef keeps the original value kind and data type.
                                    DateTimeValue dt = (DateTimeValue)expRight.GetValue();
                                    dt.AddDays(1);
                                    DateTimeValue tt = new DateTimeValue(dt.GetYear(), dt.GetMonth(), dt.GetDay());

                                    inRight = new ColumnRef(expRight.GetValueKind(), new ColumnMeta(expRight.GetDataType(), tt, ColumnMeta.Default));
                                }

                                // Any other data type leaves inRight null and the predicate
                                // unchanged.
                                if (inRight != null)
                                {
                                    // With B as the date-only bound built above, col <= X becomes
                                    // col < B and col > X becomes col >= B; the left operand is
                                    // reused as is.
                                    if (predicateOperator == AtomKind.LessThanOrEqual)
                                        predicate = new LeafExpression(left, AtomKind.LessThan, inRight);
                                    else if (predicateOperator == AtomKind.GreaterThan)
                                        predicate = new LeafExpression(left, AtomKind.GreaterThanOrEqual, inRight);
                                }
                            }
                        }
                    }
                }
            }

            // The predicate, replaced or not, still goes through the base rewrite.
            return base.Rewrite(predicate);
        }
    }
}
