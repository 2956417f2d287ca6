/*
 * Holds the parts of a select-style statement: selected columns, join and foreign-key conditions,
 * aliased expressions, GROUP BY items, table sources, and tableRefs, which Types.re derives from
 * the primary table. Accept hands a visitor the statement and then its parts in a fixed order, and
 * the alias checkers reach columns and sources that way. MatchTable resolves a name across the
 * primary table, the other sources and tableRefs, preferring matches on A() over matches on V().
 * SetTable, SetTableSources and CopyFrom each rebuild tableRefs from the new primary table, so
 * change sources only through them.
 */
namespace QueryRewriting
{
    ///<summary>select or subquery - expression in the FROM clause</summary>
    internal class Builder : JobHandle
    {
        ///<summary>The columns directly available in the select core.</summary>
        private ItemList<ColumnReference2> columns;
        ///<summary>Join condition</summary>
        private Condition joinCondition;
        ///<summary>Foreign key condition</summary>
        private Condition foreignKey;
        ///<summary>Aliased expressions</summary>
        private ItemList<AliasedExpression> columns2 = new ItemList<AliasedExpression>();
        ///<summary>GROUP BY items</summary>
        private ItemList<Expression> groupByItems = new ItemList<Expression>();
        ///<summary>Table sources</summary>
        private ItemList<SqlTable> tableSources = new ItemList<SqlTable>();
        ///<summary>Table references derived from the primary table</summary>
        private ItemList<SqlJoin> tableRefs = new ItemList<SqlJoin>();
        ///<summary>Aggregate flag</summary>
        private bool aggregate = false;
        ///<summary>Top-level flag</summary>
        private bool topLevel = false;
        public Builder(ConnectionOwner owner)
          : base(owner)
        {
        }

        /// <summary>
        /// Only the position is set; list fields keep their empty initializers and both conditions
        /// start null.
        /// </summary>
        public Builder(ConnectionOwner owner, int statementPosition)
          : base(owner)
        {
            position = statementPosition;
        }

        ///<summary>Override constructor</summary>
        public Builder(ItemList<ColumnReference2> columnList, Condition joinCond, Condition fkCondition, ItemList<AliasedExpression> aliasedColumns, ItemList<Expression> groupBy, bool isTopLevel, ItemList<SqlTable> sources, ItemList<Literal> optionList, bool isAggregate, Expression firstExpression, Expression secondExpression, bool distinct, ConnectionOwner owner)
          : base(owner)
        {
            this.columns = columnList;
            joinCondition = joinCond;
            foreignKey = fkCondition;
            columns2 = aliasedColumns;
            groupByItems = groupBy;
            topLevel = isTopLevel;
            // The caller's list instance is kept, so later AddTableSource calls change it too;
            // table comes from sources.d(0) and tableRefs is filled from that table through
            // Types.re.
            tableSources = sources;
            options = optionList;
            table = (sources).d(0);
            aggregate = isAggregate;
            first = firstExpression;
            this.second = secondExpression;
            isDistinct = distinct;
            Types.re(tableRefs, table);
        }

        ///<summary>Override constructor</summary>
        public Builder(ItemList<ColumnReference2> columnList, Condition joinCond, Condition fkCondition, ItemList<AliasedExpression> aliasedColumns, ItemList<Expression> groupBy, bool isTopLevel, SqlTable source, ItemList<Literal> optionList, bool isAggregate, Expression firstExpression, Expression secondExpression, bool distinct, ConnectionOwner owner)
          : base(owner)
        {
            this.columns = columnList;
            joinCondition = joinCond;
            foreignKey = fkCondition;
            columns2 = aliasedColumns;
            groupByItems = groupBy;
            topLevel = isTopLevel;
            table = source;
            // This overload appends the single source to the field's own initial list, so the list
            // and table start with the same source.
            tableSources.Add(source);
            options = optionList;
            aggregate = isAggregate;
            first = firstExpression;
            this.second = secondExpression;
            isDistinct = distinct;
            Types.re(tableRefs, table);
        }

        ///<summary>Visits the statement and its parts.</summary>
        public override void Accept(SqlVisitor visitor)
        {
            // The statement itself is visited before any of its parts.
            visitor.Visit(this);
            // selected columns
            if (columns != null)
            {
                foreach (ColumnReference2 column in columns)
                {
                    column.Accept(visitor);
                }
            }
            foreach (SqlTable source in tableSources)
            {
                source.Yh(visitor);
            }
            if (indexes != null)
            {
                foreach (ForeignKeyNode index in indexes)
                {
                    index.Yh(visitor);
                }
            }
            if (foreignKey != null)
            {
                foreignKey.Yh(visitor);
            }
            if (groupByItems != null)
            {
                foreach (Expression item in groupByItems)
                {
                    // Only column-reference GROUP BY items reach the visitor; other expressions
                    // are skipped.
                    if (item is ColumnReference2)
                    {
                        ((ColumnReference2)item).Accept(visitor);
                    }
                }
            }
            if (joinCondition != null)
            {
                joinCondition.Yh(visitor);
            }
            if (columns2 != null)
            {
                foreach (AliasedExpression item in columns2)
                {
                    // Only aliased expressions whose r() is a column reference are visited.
                    if (item.r() is ColumnReference2)
                    {
                        ((ColumnReference2)item.r()).Accept(visitor);
                    }
                }
            }
        }

        ///<summary>Get column collection</summary>
        public override ItemList<ColumnReference2> GetColumns()
        {
            // Never returns null: a missing list yields a new empty list each time, so adding to
            // that result does not change the statement.
            return ((columns == null) ? new ItemList<ColumnReference2>() : columns);
        }

        ///<summary>Gets the foreign key condition</summary>
        public override Condition GetForeignKey()
        {
            return foreignKey;
        }

        ///<summary>Sets the foreign key condition</summary>
        public override void ApplyForeignKey(Condition condition)
        {
            foreignKey = condition;
        }

        public override bool IsAggregate()
        {
            return aggregate;
        }

        public override void SetAggregate(bool isAggregate)
        {
            aggregate = isAggregate;
        }

        ///<summary>Gets the first table source</summary>
        public override SqlTable GetTable()
        {
            // Prefers tableSources.d(0) when the list is non-null and V() is above zero, otherwise
            // falls back to the table field.
            return ((tableSources != null) && (tableSources.V() > 0)) ? tableSources.d(0) : table;
        }

        public override ItemList<Expression> GetGroupByItems()
        {
            return groupByItems;
        }

        public override bool IsTopLevel()
        {
            return topLevel;
        }

        public override void SetColumns2(ItemList<AliasedExpression> aliasedColumns)
        {
            columns2 = aliasedColumns;
        }

        public override ItemList<AliasedExpression> GetColumns2()
        {
            return columns2;
        }

        /// <summary>
        /// Table name reference lookup preferring an exact alias match
        /// </summary>
        public override SqlTable MatchTable(string name)
        {
            // The base result is returned at once only when Compare.yO accepts the name; otherwise
            // it is discarded and the local search decides.
            SqlTable table = base.MatchTable(name);
            if ((Compare.yO(name)) && (table != null))
            {
                // an exact match always found first if not null
                return table;
            }
            // matches[0] holds an A() match and matches[1] a V() match; the array is shared by
            // every CollectMatches call below, so a V() match from an earlier source survives
            // later searches.
            SqlTable[] matches = new SqlTable[2];
            CollectMatches(GetTable(), name, matches);
            // look at the other table sources unless an exact match was found
            if ((matches[0] == null) && (GetTableSources() != null))
            {
                foreach (SqlTable source in GetTableSources())
                {
                    CollectMatches(source, name, matches);
                    if (matches[0] != null)
                    {
                        break; // exact name match is already there no point in continuing so quit
                    }
                }
            }
            if ((matches[0] == null) && (GetTableRefs() != null))
            {
                foreach (SqlJoin join in GetTableRefs())
                {
                    CollectMatches(join.V(), name, matches);
                    if (matches[0] != null)
                    {
                        break; // exact name match is already there no point in continuing so quit
                    }
                }
            }
            // An A() match anywhere beats any V() match: a first source with V() "orders" and a
            // later joined table with A() "orders" return the joined table, given Compare.sm
            // accepts both; with neither, the result is null.
            if (matches[0] != null)
            {
                return matches[0];
            }
            else
            {
                return matches[1]; // otherwise best effort
            }
        }

        ///<summary>table name helper method to establish exact and best-effort matches</summary>
        private void CollectMatches(SqlTable source, string name, SqlTable[] matches)
        {
            // Walks the source and each table reached through c().V() while SF() is true, stopping
            // at the first A() match.
            while (source != null)
            { // allow grabbing nested table children
                if (Compare.sm(name, source.A()))
                {
                    matches[0] = source;
                    // this is an exact match
                    break;
                }
                else if (matches[1] == null && Compare.sm(name, source.V()))
                {
                    // On walked sources only the first V() match is kept.
                    matches[1] = source; // this is a best-effort match save while we continue to look for an exact match
                }
                // check the child table too
                if (source.n() != null)
                {
                    SqlTable child = source.n();
                    if (Compare.sm(name, child.A()))
                    {
                        matches[0] = source.n();
                        break;
                    }
                    else if (Compare.sm(name, child.V()))
                    {
                        // Unlike walked sources, a child's V() match replaces any earlier
                        // matches[1], so the last such child wins.
                        matches[1] = source.n(); // this is a best-effort match we need it
                    }
                }
                if (source.SF())
                {
                    source = source.c().V(); // go to the next joined table at the current select level
                }
                else
                {
                    source = null; // no more sources to match move on
                }
            }
        }

        ///<summary>Gets the table references</summary>
        public override ItemList<SqlJoin> GetTableRefs()
        {
            return tableRefs;
        }

        public override bool IsMaterialized()
        {
            bool materialized = Types.b(this);
            return materialized;
        }

        public override bool IsIfNotExists()
        {
            bool ifNotExists = Types.c(this);
            return ifNotExists;
        }

        ///<summary>Adds a table source</summary>
        public void AddTableSource(SqlTable source)
        {
            tableSources.Add(source);
        }

        /// <summary>
        /// Adds a condition, combined with the existing one.
        /// </summary>
        public override void RemoveForeignKey(Condition condition)
        {
            // Combines rather than removes: a null condition is replaced, otherwise the new one is
            // joined on the right with ConditionKind.And; adding A, then B, then C gives
            // Pair(Pair(A, And, B), And, C).
            if (foreignKey == null)
            {
                foreignKey = condition;
            }
            else
            {
                foreignKey = new Pair(foreignKey, ConditionKind.And, condition);
            }
        }

        ///<summary>Get source collection</summary>
        public ItemList<SqlTable> GetTableSources()
        {
            return tableSources;
        }

        ///<summary>Set source collection</summary>
        public void SetTableSources(ItemList<SqlTable> sources)
        {
            // sources must not be null, since V() is called on it; the instance is kept, not
            // copied.
            tableSources = sources;
            if (tableSources.V() > 0)
            {
                // table and explicitName follow sources.d(0); an empty list sets both to null.
                table = tableSources.d(0);
                explicitName = (table != null) ? table.V() : null;
            }
            else
            {
                table = null;
                explicitName = null;
            }
            // Clearing first keeps tableRefs from holding entries derived from the previous
            // primary table.
            tableRefs.Clear();
            Types.re(tableRefs, table);
        }

        ///<summary>Set the first table</summary>
        public override void SetTable(SqlTable source)
        {
            // An empty list gets the source appended; otherwise tableSources.t(0, source) is
            // called, and the V() test alone chooses between the two.
            if (tableSources.V() == 0)
            {
                tableSources.Add(source);
            }
            else
            {
                tableSources.t(0, source);
            }
            table = source;
            // A null source is allowed and leaves explicitName null.
            explicitName = (source != null) ? source.V() : null;
            tableRefs.Clear();
            Types.re(tableRefs, table);
        }

        ///<summary>Gets the join condition</summary>
        public Condition IsEmpty()
        {
            return joinCondition;
        }

        ///<summary>Set column collection</summary>
        public override void SetColumns(ItemList<ColumnReference2> columnList)
        {
            this.columns = columnList;
        }

        ///<summary>Sets the join condition</summary>
        public void SetJoinCondition(Condition condition)
        {
            joinCondition = condition;
        }

        ///<summary>Sets the index collection</summary>
        public void SetOrderBy(ItemList<ForeignKeyNode> indexList)
        {
            indexes = indexList;
        }

        ///<summary>Sets the GROUP BY items and the top-level flag</summary>
        public void SetGroupBy(ItemList<Expression> groupBy, bool isTopLevel)
        {
            topLevel = isTopLevel;
            groupByItems = groupBy;
        }

        public override object Clone()
        {
            Builder copy = new Builder(null);
            copy.CopyFrom(this);
            return copy;
        }

        protected override void CopyFrom(TableStatement source)
        {
            base.CopyFrom(source);
            // The cast throws InvalidCastException when source is not a Builder.
            Builder other = (Builder)source;
            // Each non-null list or condition is replaced by the result of its lq() call; null
            // members stay null.
            columns = (other.columns == null) ? null : (ItemList<ColumnReference2>)other.columns.lq();
            joinCondition = (other.joinCondition == null) ? null : (Condition)other.joinCondition.lq();
            foreignKey = (other.foreignKey == null) ? null : (Condition)other.foreignKey.lq();
            columns2 = (other.columns2 == null) ? null : (ItemList<AliasedExpression>)other.columns2.lq();
            groupByItems = (other.groupByItems == null) ? null : (ItemList<Expression>)other.groupByItems.lq();
            tableSources = (other.tableSources == null) ? null : (ItemList<SqlTable>)other.tableSources.lq();
            // tableRefs is not taken from the source: it becomes a new empty list rebuilt through
            // Types.re from tableSources.d(0) when there is at least one source, and stays null
            // only when the source's tableRefs was null.
            tableRefs = (other.tableRefs == null) ? null : new ItemList<SqlJoin>();
            if ((tableSources != null) && (tableSources.V() > 0))
            {
                Types.re(tableRefs, tableSources.d(0));
            }
            aggregate = other.aggregate;
            topLevel = other.topLevel;
        }
    }
}
