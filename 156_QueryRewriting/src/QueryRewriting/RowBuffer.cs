/*
 * Buffers rows in one of two modes chosen at construction. Without a non-empty node set the rows
 * sit in the inherited list and are read back in order; with one, JoinFilterCache groups each
 * added row by its key values. ResetRows then selects the group whose keys equal a given row's
 * boundary values, and NextRow walks that group. TryAddRow reports whether the limit is not yet
 * reached, so callers fill the buffer until it returns false, and BuildFilter turns the stored key
 * values into an equality or IN condition over the key columns.
 */
using System.Collections.Generic;
using System.Linq;

namespace QueryRewriting
{
    internal class RowBuffer : ResultList<IItemList>
    {
        private int position = 0;
        /// <summary>
        /// Defaults to 1, so without SetLimit the first added row already makes TryAddRow return
        /// false.
        /// </summary>
        private int limit = 1;
        private IRevisionStore revisionStore = null;

        public RowBuffer(NodeSet nodeSet, ColumnInfo2[] keyColumns, ColumnInfo2[] boundaryColumns)
        {
            // Cache mode is chosen only when the node set has entries; a null or empty set leaves
            // revisionStore null and every method uses the plain list.
            if (nodeSet != null && ((SortedMap<DecisionNode, Disjunction>)nodeSet).GetCount() > 0)
            {
                revisionStore = new JoinFilterCache(nodeSet, keyColumns, boundaryColumns);
            }
        }

        public string BuildFilter(int maxDetails, string text, IConnectionHost host, IQueryTracer tracer)
        {
            // Null in list mode; in cache mode the cache itself also returns null when its details
            // limit is exceeded.
            string result = revisionStore != null ? ((JoinFilterCache)revisionStore).BuildJoinFilter(new CaseFilter(maxDetails, text, host), tracer) : null;
            return result;
        }

        public void ResetRows(IItemList row)
        {
            // In cache mode the row only selects the group matching its boundary values and no
            // rows are removed; position is reset for list mode so NextRow restarts from the first
            // row.
            if (revisionStore != null)
            {
                revisionStore.RemoveRevision(row);
            }

            this.position = 0;
        }

        public IItemList NextRow()
        {
            IItemList result;
            if (revisionStore != null)
            {
                result = revisionStore.GetCurrentRevision();
            }
            else if (this.position + 1 <= this.ra())
            {
                result = LB(this.position++);
            }
            else
            {
                result = null;
            }

            return result;
        }

        public bool TryAddRow(IItemList row)
        {
            bool result;
            if (row == null)
            {
                result = false;
            }
            else if (revisionStore != null)
            {
                revisionStore.AddRevision(row);
                // True while fewer than limit rows are stored: limit 3 gives true, true, false for
                // three rows. A null row is not stored and returns false.
                result = revisionStore.GetRevisionCount() < limit;
            }
            else
            {
                Add(row);
                result = this.ra() < limit;
            }

            return result;
        }

        public void SetLimit(int value)
        {
            // Zero or negative values are ignored and the previous limit stays.
            if (value > 0)
            {
                limit = value;
            }
        }

        public int CountRows()
        {
            int result = revisionStore != null ? revisionStore.GetRevisionCount() : this.ra();
            return result;
        }

        public override void Clear()
        {
            // Cache groups are cleared first, then the inherited list; in cache mode rows never
            // reach the list.
            if (revisionStore != null)
            {
                revisionStore.ClearRevisions();
            }

            base.Clear();
        }

        /// <summary>
        /// Represents a collection of value containers, each representing a value that comprises the key.
        /// Values within different containers are paired together to form a row of the context table.
        /// </summary>
        private class RowGroup : ExpressionList3, IHeadedList, IItemList, IList<IObjectHolder2>, ICollection<IObjectHolder2>, IEnumerable<IObjectHolder2>, System.Collections.IEnumerable
        {
            /// <summary>
            /// GetHead pre-increments, so Detach's -1 makes the next GetHead return index 0;
            /// RemoveRevision calls Detach before GetCurrentRevision reads.
            /// </summary>
            int cursor;
            /// <summary>
            /// Rows linked to this key set; the inherited items hold the key values themselves.
            /// </summary>
            private ResultList<IItemList> rows = new ResultList<IItemList>();


            public RowGroup(int count) : base(count) { }

            public void Detach()
            {
                this.cursor = -1;
            }

            public IItemList GetHead()
            {
                // Each call advances by one; past the last linked row it returns null, and every
                // further call does too.
                this.cursor++;
                IItemList result;
                if (this.cursor < rows.ra())
                {
                    result = rows.LB(this.cursor);
                }
                else
                {
                    result = null;
                }
                return result;
            }

            public void Link(IItemList row)
            {
                rows.Add(row);
            }

            public void AddEntry(IObjectHolder2 value)
            {
                AddItem(value);
            }

            /// <summary>
            /// The hash comes from ExpressionList3; JoinFilterCache uses it as a slot number and
            /// tells equal hashes apart with SameKeys.
            /// </summary>
            public override int GetHashCode()
            {
                int getResult = base.GetHashCode();
                return getResult;
            }
        }

        /// <summary>
        /// Represents a dictionary of value containers. A value container is added to
        /// the dictionary every time a new row resolves a hash.
        /// </summary>
        private sealed class JoinFilterCache : PropertyDictionary<int, IHeadedList>, IRevisionStore
        {
            /// <summary>
            /// Node set keys copied once in enumeration order; position i here is position i in
            /// every per-key array and in the entries CollectKeys builds.
            /// </summary>
            ResultList<DecisionNode> keys;
            NodeSet nodeSet;
            /// <summary>
            /// Group chosen by the last RemoveRevision and read by GetCurrentRevision.
            /// </summary>
            IHeadedList current;
            int[] boundaryIndexes;
            int[] boundaryCounts;
            int[] keyIndexes;
            int[] keyCounts;
            /// <summary>
            /// Counts added rows, not groups.
            /// </summary>
            int revisionCount = 0;

            public JoinFilterCache(NodeSet set, ColumnInfo2[] keyColumns, ColumnInfo2[] boundaryColumns)
            {
                ResultList<DecisionNode> list = new ResultList<DecisionNode>();

                foreach (DecisionNode key in set.Keys)
                {
                    list.Add(key);
                }

                keys = list;
                nodeSet = set;

                // Must run after keys and nodeSet are set, since both collectors read them.
                InitializeBounds(keyColumns, boundaryColumns);
            }

            void InitializeBounds(ColumnInfo2[] keyColumns, ColumnInfo2[] boundaryColumns)
            {
                // boundaryIndexes is still null here, so neither collector applies NodeBase.c; the
                // raw values supply the indexes and counts stored below.
                IItemList target = ToContainer(boundaryColumns);
                IItemList source = ToContainer(keyColumns);

                IHeadedList boundaries = CollectBoundaries(target);

                IHeadedList keyValues = CollectKeys(source);
                // Requires one boundary entry per key; a key whose disjunction yields no entry
                // makes the counts differ and fails here.
                Check.W(boundaries.Count == keyValues.Count);

                int count = boundaries.Count;
                this.boundaryIndexes = new int[count];
                boundaryCounts = new int[count];
                keyIndexes = new int[count];
                this.keyCounts = new int[count];

                for (int index = 0; index < count; index++)
                {
                    IObjectHolder2 boundary = boundaries.GetItemAt(index);


                    // The boundary's index and count fill the key arrays and the key's fill the
                    // boundary arrays. CollectBoundaries and CollectKeys both read boundaryIndexes,
                    // so both sides are adjusted to the key's type and hash alike.
                    keyIndexes[index] = boundary.GetHeldIndex();
                    this.keyCounts[index] = boundary.GetHeldCount();
                    IObjectHolder2 key = keyValues.GetItemAt(index);
                    this.boundaryIndexes[index] = key.GetHeldIndex();
                    boundaryCounts[index] = key.GetHeldCount();
                }
            }

            /// <summary>Creates a set of comparable values.</summary>
            /// <param name="content">The table columns.</param>
            private IItemList ToContainer(ColumnInfo2[] content)
            {
                IItemList getResult = new ExpressionList3(0);

                foreach (ColumnInfo2 column in content)
                {
                    // One value per column, in column order, built by NodeBase.k from column.m()
                    // and the node set's comparer.
                    IObjectHolder2 value = NodeBase.k(column.m(), nodeSet.GetComparer());

                    getResult.AddItem(value);
                }

                return getResult;
            }

            /// <summary>Creates a set of comparable values from the boundaries of the keys.</summary>
            /// <param name="content">The row values.</param>
            private IHeadedList CollectBoundaries(IItemList content)
            {
                RowGroup group = new RowGroup(0);

                int index = 0;

                // For each key only the first entry of the first conjunction in its disjunction is
                // read; both breaks stop after it. A key with an empty disjunction or conjunction
                // adds nothing, and index then counts entries added, not keys.
                foreach (DecisionNode key in keys)
                {
                    Disjunction disjunction = nodeSet.GetValue22(key);

                    foreach (Conjunction conjunction in (ResultList<Conjunction>)disjunction)
                    {
                        foreach (NodeEntry entry in conjunction)
                        {
                            ColumnExpression2 node = entry.GetNode().Y();
                            Check.W(node != null
                            && (node.Co() || node.GetNodeIndex() >= 0),
                            "Incorrect boundaries");

                            IObjectHolder2 value = node.vM(content);

                            if (this.boundaryIndexes != null)
                            {
                                // Applied only after construction; the same step in CollectKeys
                                // lets boundary values be hashed and compared against stored key
                                // values.
                                value = NodeBase.c(value, this.boundaryIndexes[index], boundaryCounts[index], nodeSet.GetComparer());
                                index++;
                            }

                            group.AddEntry(value);
                            break;
                        }

                        break;
                    }
                }

                IHeadedList result = group;

                return result;
            }

            /// <summary>Creates a set of comparable values from the keys.</summary>
            /// <param name="content">The row values.</param>
            private IHeadedList CollectKeys(IItemList content)
            {
                RowGroup group = new RowGroup(0);

                int index = 0;

                // Unlike boundaries, every key adds exactly one entry and needs a non-negative
                // node index; Co() nodes are not accepted here.
                foreach (DecisionNode key in keys)
                {
                    ColumnExpression2 node = key.Y();

                    Check.W(node != null && node.GetNodeIndex() >= 0, "Incorrect keys");

                    IObjectHolder2 value = key.Y().vM(content);

                    if (this.boundaryIndexes != null)
                    {
                        value = NodeBase.c(value, this.boundaryIndexes[index], boundaryCounts[index], nodeSet.GetComparer());
                        index++;
                    }

                    group.AddEntry(value);
                }

                IHeadedList result = group;

                return result;
            }

            /// <summary>
            /// Keeps a hash of the row's keys and adds the row to the set corresponding to that hash.
            /// </summary>
            /// <param name="content">The row.</param>
            public void AddRevision(IItemList content)
            {
                // Rows are grouped by hash code, probed forward until the key values match, so
                // only equal key sets share one group.
                IHeadedList group = CollectKeys(content);
                // Slot 42 holding different key values sends the probe to 43; a later row with the
                // same values follows the same path and joins that group.
                int hashCode = group.GetHashCode();
                while (this.ContainsKey(hashCode) && !SameKeys(Y(hashCode), group)) hashCode++;
                if (!this.ContainsKey(hashCode))
                {
                    // The group is stored under the slot found, not the raw hash, so lookups must
                    // repeat the same probing.
                    base.W(hashCode, group);
                }
                else
                {
                    group = Y(hashCode);
                }

                // The row is linked to the existing or new group; the group's own entries stay
                // those of the first row with these keys.
                group.Link(content);

                this.revisionCount++;
            }

            /// <summary>
            /// Rewinds the value container corresponding to a hash of the row's boundaries.
            /// Subsequent calls to <see cref="GetCurrentRevision"/> return its rows.
            /// </summary>
            /// <param name="content">The row.</param>
            public void RemoveRevision(IItemList content)
            {
                // With no stored rows the lookup is skipped and current keeps its previous value,
                // which after ClearRevisions is null.
                if (GetRevisionCount() == 0)
                { return; }

                IHeadedList group = CollectBoundaries(content);
                // Probing stops at the first free slot; entries are only removed all together by
                // ClearRevisions, so a chain has no gaps and a stored match is found before any
                // free slot.
                int hashCode = group.GetHashCode();
                while (this.ContainsKey(hashCode) && !SameKeys(Y(hashCode), group)) hashCode++;

                if (this.ContainsKey(hashCode))
                {
                    current = Y(hashCode);
                    // Detach rewinds the group so GetCurrentRevision starts at its first row;
                    // selecting the same group again restarts it.
                    current.Detach();
                }
                else
                {
                    // No group with these values, so GetCurrentRevision and NextRow return null.
                    current = null;
                }
            }

            private static bool SameKeys(IHeadedList a, IHeadedList b)
            {
                // Entries are compared position by position on their held objects with
                // object.Equals, so two nulls count as equal.
                if (a.Count != b.Count) return false;
                for (int index = 0; index < a.Count; index++)
                {
                    if (!object.Equals(a.GetItemAt(index).GetHeldObject(), b.GetItemAt(index).GetHeldObject())) return false;
                }

                return true;
            }

            /// <summary>
            /// Gets the next row of the current container.
            /// </summary>
            public IItemList GetCurrentRevision()
            {
                IItemList result;
                if (current == null)
                {
                    result = null;
                }
                else
                {
                    result = current.GetHead();
                }

                return result;
            }

            /// <summary>Clears the stored rows and prepares this instance to accept another set.</summary>
            public void ClearRevisions()
            {
                // Each group is cleared before the dictionary, then the count and current
                // selection are reset, so RemoveRevision finds nothing until rows are added again.
                foreach (IHeadedList group in this.Values)
                {
                    group.Clear();
                }

                this.Clear();
                this.revisionCount = 0;
                this.current = null;
            }

            /// <summary>Gets the number of rows currently stored.</summary>
            public int GetRevisionCount()
            {
                int getResult = this.revisionCount;
                return getResult;
            }

            /// <summary>
            /// Builds a filter expression that compares the key columns with the stored key values.
            /// </summary>
            /// <param name="filter">The filter settings.</param>
            /// <param name="tracer">The tracer for logging.</param>
            /// <returns>The filter text or <b>null</b> if the limit of details is exceeded.</returns>
            public string BuildJoinFilter(CaseFilter filter, IQueryTracer tracer)
            {
                // limit of details is triggered
                if (filter.GetPosition() >= 0 && this.Y() > filter.GetPosition())
                {
                    // The check applies only when GetPosition is non-negative and compares it with
                    // this.Y(); the null return reaches BuildFilter's caller as no filter.
                    IQueryTracer log = tracer;
                    log.Qa("Detailed joining filter cannot be built since the number of master table's rows [" + this.Y()
                    + "] exceeded the value of maxDetails or LIMIT [" + filter.GetPosition() + "]", LogLevel.Info);
                    return null;
                }

                ResultList<Expression> results = new ResultList<Expression>();
                int[] indexes = new int[keys.ra()];
                int keyNumber = 0;

                // Mirrors CollectBoundaries' choice of the first entry of the first conjunction
                // per key. Keys whose node reports Co() keep -1 in indexes and get no identifier,
                // so their values are left out of every tuple; the others record their key index,
                // which also marks the case-handled columns.
                foreach (DecisionNode key in keys)
                {
                    Disjunction disjunction = nodeSet.GetValue22(key);
                    indexes[keyNumber] = -1;

                    foreach (Conjunction conjunction in (ResultList<Conjunction>)disjunction)
                    {
                        foreach (NodeEntry entry in conjunction)
                        {
                            ColumnExpression2 node = entry.GetNode().Y();

                            Check.W(node != null && (node.Co() || node.GetNodeIndex() >= 0), "Incorrect boundaries");

                            if (!node.Co())
                            {
                                results.Add(node.GetNodeB());
                                indexes[keyNumber] = this.keyIndexes[keyNumber];
                            }

                            break;
                        }

                        break;
                    }

                    keyNumber++;
                }

                // identifiers lists only non-skipped keys, in key order, so it lines up with the
                // values kept in each row.
                Expression[] identifiers = results.Y(typeof(Expression));

                ResultList<ResultList<Expression>> rows = new ResultList<ResultList<Expression>>();

                foreach (IHeadedList group in this.Values)
                {
                    ResultList<Expression> row = new ResultList<Expression>();

                    // k1 runs over the group's entries up to GetRank() and is used as a key
                    // position into indexes, keyIndexes and keyCounts.
                    for (int k1 = 0; k1 < group.GetRank(); k1++)
                    {
                        if (indexes[k1] < 0)
                        {
                            continue;
                        }

                        IObjectHolder2 item = group.GetItemAt(k1);
                        if (keyIndexes != null)
                        {
                            // Stored key values pass through NodeBase.c with keyIndexes and
                            // keyCounts before being turned into text.
                            item = NodeBase.c(item, this.keyIndexes[k1], this.keyCounts[k1], nodeSet.GetComparer());
                        }

                        // Every value becomes a string-kind SQL value holding the text from the
                        // comparer's Push(false) converter, whatever its original type.
                        string text = nodeSet.GetComparer().Push(false).ToText(item.GetHeldObject());

                        Expression value = new VariableExpression(new SqlValue(ValueKind.String, text));

                        // Values in columns whose recorded index equals NodeBase.OA.s.l() get
                        // filter.ApplyCase when the filter has one; the matching identifiers are
                        // wrapped below.
                        Expression condition = filter.HasFilter() && indexes[k1] == NodeBase.OA.s.l() ? filter.ApplyCase(value) : value;

                        row.Add(condition);
                    }

                    rows.Add(row);
                }

                ArgumentHolder[] tuples = new ArgumentHolder[rows.ra()];

                for (int wu = 0; wu < rows.ra(); wu++)
                {
                    ResultList<Expression> row = rows.LB(wu);
                    Expression[] values = row.Y(typeof(Expression));

                    tuples[wu] = new ArgumentHolder(values);
                }

                if (filter.HasFilter())
                {
                    ExpressionList<Expression> arguments = new ExpressionList<Expression>();
                    int column = 0;
                    // column counts only kept identifiers, so it stays aligned with identifiers
                    // while k1 runs over all keys.
                    for (int k1 = 0; k1 < indexes.Length; k1++)
                    {
                        if (indexes[k1] < 0)
                        {
                            continue;
                        }

                        if (indexes[k1] == NodeBase.OA.s.l())
                        {
                            arguments.Clear();
                            arguments.Add(identifiers[column]);
                            // The identifier is wrapped in a call named by filter.GetValueText(),
                            // so the column side is transformed wherever the values were.
                            AliasedColumn call = new AliasedColumn(filter.GetValueText(), arguments);

                            identifiers[column] = call;
                        }

                        column++;
                    }
                }

                BinaryExpression comparison;
                // One key column and one stored group give an equality; any other shape, e.g. two
                // keys and three groups, gives an IN comparison of the identifier tuple against
                // three value tuples. Zero groups also take the IN branch.
                if (identifiers.Length == 1 && tuples.Length == 1)
                {
                    comparison = new BinaryExpression(identifiers[0], ConditionOperator.Equal, (Expression)tuples[0]);
                }
                else
                {
                    ArgumentHolder right = new ArgumentHolder(tuples);
                    ArgumentHolder left = new ArgumentHolder(identifiers);

                    comparison = new BinaryExpression((Expression)left, ConditionOperator.In, (Expression)right);
                }

                // The printed comparison is wrapped in parentheses before being returned.
                string sql = "(" + Printer.b().Ck(comparison) + ")";
                return sql;
            }
        }
    }
}
