/*
 * Extends key slicing to composite keys, where each subquery row contributes a tuple of column
 * values instead of one value. CollectKeys builds one tuple per row into a LenientExpressionSet.
 * That set is rendered as literal tuples, as generated rows, or as a row-value IN list; the list
 * is built from the generated rows rather than directly from the keys. The cursor, cap and
 * null-safety handling come from KeySliceSource unchanged.
 */
using System;
using System.Collections.Generic;
namespace QueryRewriting
{
    internal class MultiKeySliceSource : KeySliceSource
    {
        /// <summary>
        /// Expected number of key columns; the row shape check compares against it, and child
        /// sources inherit it.
        /// </summary>
        private readonly int columnCount;
        internal MultiKeySliceSource(ProcedureCall call, string name, FilterPredicate2 predicate, bool negated, IJsonSession session, IWriterCursor writer, KeySliceSource.SliceEligibility eligibility, int columnCount)
            : base(call, name, predicate, negated, session, writer, eligibility)
        {
            this.columnCount = columnCount;
        }
        protected override ColumnRef2 CreateChild(ProcedureCall call, string name, ITreeNode node, bool negated, IJsonSession session, IWriterCursor writer)
        {
            // Children carry the same eligibility and column count, so nested predicates slice the
            // same way.
            ColumnRef2 child = new MultiKeySliceSource(call, name, (FilterPredicate2)(object)node, negated, session, writer, this.GetEligibility(), this.columnCount);
            return child;
        }
        protected override bool HasSingleColumn(IItemCollection rows)
        {
            bool result = rows.GetItemCount() == this.columnCount;
            return result;
        }
        protected override IObjectHolder2 CollectKeys(IItemCollection rows)
        {
            IObjectHolder2 result;
            bool hasRows = rows != null;
            if (!hasRows)
            {
                result = null;
            }
            else
            {
                // Tuples are added with TryAdd, but unlike the single-key path its result is not
                // used and no fetch-order list is kept.
                LenientExpressionSet keys = new LenientExpressionSet(this.GetContext());
                ColumnInfo2[] columns = rows.GetAllItems();
                int count = 0;
                bool more = this.TryAdvance(rows);
                while (more && this.IsWithinLimit(count))
                {
                    bool allNull = true;
                    ISortedItemList tuple = new ListCriteriaBuilder();
                    int index = 0;
                    int length = columns.Length;
                    // Every column the rows report is read, not just columnCount, and each value
                    // is wrapped with its own column's data type.
                    while (index < length)
                    {
                        object value = rows.GetItemAt(index);
                        allNull = allNull && value == null;
                        tuple.AddItem(new ValueNode2(value, columns[index].GetDataType(), this.GetContext().IsEmpty()));
                        index++;
                    }
                    // Advances before deciding inclusion; as in the single-key path, stopping at
                    // the cap leaves the cursor on an unread row that SetCursor keeps pending.
                    more = rows.IsReadOnly();
                    // A row is dropped only when all its values are null and the predicate is not
                    // null-safe, so a partly null tuple such as (1, NULL) is kept. Only kept rows
                    // count toward the cap.
                    bool include = !allNull || this.IsNullSafe();
                    if (include)
                    {
                        keys.TryAdd(tuple);
                        count++;
                    }
                }
                this.SetCursor(more, rows);
                result = keys;
            }
            return result;
        }
        protected override ResultList<Expression[]> BuildKeyTuples(IObjectHolder2 holder)
        {
            LenientExpressionSet keys = (LenientExpressionSet)(object)holder;
            ResultList<Expression[]> tuples = new ResultList<Expression[]>();
            // Tuples follow the set's key order; the native-order list of the single-key path
            // plays no part here.
            using (SortedDictionary<IObjectHolder2, object>.KeyCollection.Enumerator enumerator = keys.Keys.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyBase key = (KeyBase)(object)enumerator.Current;
                    Expression[] tuple = new Expression[key.GetCount()];
                    int index = 0;
                    using (RowEnumerator<IObjectHolder2> values = ((ResultList<IObjectHolder2>)key).Enumerate())
                    {
                        while (values.MoveNext())
                        {
                            IObjectHolder2 value = values.Current;
                            bool isNull = value.IsHeldObjectEmpty();
                            if (isNull)
                            {
                                // A null part becomes a NULL-kind literal, so the tuple keeps its
                                // full width.
                                tuple[index++] = new VariableExpression(new SqlValue(ValueKind.Null, "NULL"));
                            }
                            else
                            {
                                string text = this.GetContext().Push(false).FormatValue(value.GetHeldObject());
                                tuple[index++] = new VariableExpression(new SqlValue(ValueKind.String, text));
                            }
                        }
                    }
                    tuples.Add(tuple);
                }
            }
            return tuples;
        }
        protected override string BuildInClause(bool refetch)
        {
            // Renders from the generated rows, whose cells already hold formatted text, so no
            // further formatting is done here.
            ResultList<ColumnExpression2[]> slices = this.GetSlices(refetch);
            bool empty = slices == null || slices.IsEmpty();
            string clause;
            if (empty)
            {
                clause = null;
            }
            else
            {
                ConditionOperator kind = ((FilterPredicate2)(object)this.Copy()).GetKind();
                string prefix = kind.Equals(ConditionOperator.In) ? "IN (" : kind.Equals(ConditionOperator.IsNotDistinctFrom) ? "IS NOT DISTINCT FROM (" : "IS DISTINCT FROM (";
                TextBuilder builder = new TextBuilder();
                builder.Append(prefix);
                TextBuilder rowBuilder = new TextBuilder();
                int start = builder.GetLength();
                bool rowSeparator = false;
                using (RowEnumerator<ColumnExpression2[]> enumerator = slices.Enumerate())
                {
                    while (enumerator.MoveNext())
                    {
                        ColumnExpression2[] row = enumerator.Current;
                        bool separator = false;
                        rowBuilder.SetLength(0);
                        int index = 0;
                        int length = row.Length;
                        while (index < length)
                        {
                            ColumnExpression2 cell = row[index];
                            bool isNull = cell.IsHeldObjectEmpty();
                            if (isNull)
                            {
                                if (this.IsNullSafe())
                                {
                                    rowBuilder.Append(separator ? ",NULL" : "NULL");
                                    separator = true;
                                }
                            }
                            else
                            {
                                // Cells hold the formatted text that BuildSliceRows set; single
                                // quotes are doubled as in the single-key list.
                                string text = (string)cell.GetHeldObject();
                                rowBuilder.Append(separator ? ",'" : "'").Append(text == null ? null : text.Replace("'", "''")).Append("'");
                                separator = true;
                            }
                            index++;
                        }
                        bool rowEmpty = rowBuilder.GetLength() == 0;
                        if (!rowEmpty)
                        {
                            // Example: rows ('a','b') and ('c',NULL) under IS NOT DISTINCT FROM
                            // give IS NOT DISTINCT FROM (('a','b'),('c',NULL)). A row that wrote
                            // nothing is skipped.
                            builder.Append(rowSeparator ? "," : "").Append('(').Append(rowBuilder).Append(')');
                            rowSeparator = true;
                        }
                    }
                }
                // If no row wrote anything, the clause is null rather than an empty list.
                bool nothingAdded = start == builder.GetLength();
                if (nothingAdded)
                {
                    clause = null;
                }
                else
                {
                    builder.Append(")");
                    clause = builder.ToString();
                }
            }
            return clause;
        }
        protected override ResultList<ColumnExpression2[]> BuildSliceRows(bool refetch)
        {
            ExpressionSet keys = (ExpressionSet)(object)this.FetchKeys(refetch);
            bool empty = keys == null || keys.GetCount() == 0;
            ResultList<ColumnExpression2[]> rows;
            if (empty)
            {
                rows = null;
            }
            else
            {
                ResultList<ColumnExpression2[]> list = new ResultList<ColumnExpression2[]>();
                using (SortedDictionary<IObjectHolder2, object>.KeyCollection.Enumerator enumerator = keys.Keys.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        KeyBase key = (KeyBase)(object)enumerator.Current;
                        // Unlike the single-key version, null values are kept as SQL NULL
                        // literals, so every row has one column per tuple part.
                        ColumnExpression2[] row = new ColumnExpression2[key.GetCount()];
                        int index = 0;
                        using (RowEnumerator<IObjectHolder2> values = ((ResultList<IObjectHolder2>)key).Enumerate())
                        {
                            while (values.MoveNext())
                            {
                                IObjectHolder2 value = values.Current;
                                VariableExpression literal;
                                bool isNull = value.IsHeldObjectEmpty();
                                if (isNull)
                                {
                                    literal = new VariableExpression(SqlValue.CreateNull());
                                }
                                else
                                {
                                    string text = this.GetContext().Push(false).FormatValue(value.GetHeldObject());
                                    literal = new VariableExpression(new SqlValue(ValueKind.String, text));
                                }
                                GeneratedColumn column = new GeneratedColumn(literal, this.Copy(), this.GetNodeText());
                                column.Attach(this.GetContext());
                                row[index++] = column;
                            }
                        }
                        list.Add(row);
                    }
                }
                rows = list.IsEmpty() ? null : list;
            }
            return rows;
        }
    }
}
