/*
 * Checks that column qualifiers in a parsed statement name a table in scope, and throws when they
 * do not. AliasChecker is a visitor built over a list of in-scope tables. For a table source it
 * walks the chain of joins, collecting each joined source's references and running a
 * RelationChecker over every join condition. That checker gets the references gathered so far and
 * those of the current join. RelationChecker validates column-to-column binary conditions through
 * the shared static ValidateAlias. Its CheckRelations re-enters AliasChecker for nested
 * statements, so the two visitors recurse into each other, and failures inside nested visits are
 * rewrapped as ConnectorException.
 */
using System;
using System.Collections.Generic;
using System.Collections;
namespace QueryRewriting
{
    ///<summary>SQL statement alias validation visitor</summary>
    internal sealed class AliasChecker : SqlVisitor
    {
        ///<summary>Table references</summary>
        private ItemList<SqlTable> tables;
        ///<summary>SqlQueryChecker</summary>
        public AliasChecker(ItemList<SqlTable> tableList)
        {
            // The list is held by reference, not copied, so each visit sees whatever the caller's
            // list holds at that time.
            tables = tableList;
        }

        ///<summary>Table source relation checker</summary>
        public void Visit(SqlTable table)
        {
            //Table references
            ItemList<SqlTable> references = new ItemList<SqlTable>();
            //Reference names visitor
            ResultCollector collector = new ResultCollector(references, new ExpressionCollector());
            // The source is checked for nested statements before its references are collected;
            // this call is outside the try, so its ConnectorException propagates without another
            // wrap.
            RelationChecker.CheckRelations(table);
            try
            {
                // references starts empty and is the list given to this collector, so it reflects
                // only this source plus whatever is later passed through references.y.
                table.Yh(collector);
            }
            catch (Exception e)
            {
                throw new ConnectorException("SqlQueryChecker", Compare.le(e));
            }
            //Walk the joined table sources.
            while (table.SF())
            {
                // The loop runs while SF() is true on the current table and moves table to
                // join.V() at the end of each pass, so it stops at the first source in the chain
                // for which SF() is false.
                SqlJoin join = table.c();
                // A fresh list per join lets the RelationChecker below keep this join's references
                // apart from everything collected before it.
                ItemList<SqlTable> joinReferences = new ItemList<SqlTable>();
                ResultCollector joinCollector = new ResultCollector(joinReferences, new ExpressionCollector());
                try
                {
                    join.V().Yh(joinCollector);
                }
                catch (Exception e)
                {
                    throw new ConnectorException("SqlQueryChecker", Compare.le(e));
                }
                // A join whose A() is null skips the condition check, but its source is still
                // checked for nested statements and its references still passed on.
                if (join.A() != null)
                {
                    // The left list holds the first source plus earlier joins, the right list this
                    // join's references; ValidateAlias searches the left one first, so a name
                    // found in both resolves to the earlier table.
                    RelationChecker relationChecker = new RelationChecker(references, joinReferences);
                    try
                    {
                        join.A().Yh(relationChecker);
                    }
                    catch (Exception e)
                    {
                        throw new ConnectorException("SqlQueryChecker", Compare.le(e));
                    }
                }
                table = join.V();
                RelationChecker.CheckRelations(table);
                // This runs after the condition check, so this join's RelationChecker was built
                // before joinReferences were handed to references.y.
                references.y((ICollection<SqlTable>)joinReferences);
            }
        }

        ///<summary>Relation checker</summary>
        public void Visit(TableStatement statement)
        {
        }

        ///<summary>Relation checker</summary>
        public void Visit(ColumnReference2 column)
        {
            // The type tests run in this order, so a column matching several of these types takes
            // the first branch.
            if (column is PlaceholderItem)
            {
                ItemList<SqlTable> scopeTables = (ItemList<SqlTable>)tables.lq();
                ResultCollector collector = new ResultCollector(scopeTables, new TableCollector());
                JobHandle subquery = ((GroupExpression)column.GetChild()).y();
                try
                {
                    // Collection must run before the nested AliasChecker, because that checker
                    // validates qualifiers against scopeTables as they stand after the collecting
                    // pass.
                    subquery.Accept(collector);
                    subquery.Accept(new AliasChecker(scopeTables));
                }
                catch (Exception e)
                {
                    throw new ConnectorException("SqlQueryChecker", Compare.le(e));
                }
            }
            else if (column is Call)
            {
                ItemList<Expression> arguments = ((Call)column).I();
                foreach (Expression argument in arguments)
                {
                    CheckExpression(argument);
                }
            }
            else if (column is Aliased)
            {
                // The child is cast to Join, so any other child type throws InvalidCastException
                // here; a null side is skipped.
                Join join = (Join)column.GetChild();
                if (join.V() != null)
                {
                    CheckExpression(join.V());
                }
                if (join.A() != null)
                {
                    CheckExpression(join.A());
                }
            }
            else
            {
                // Plain columns are resolved only against the in-scope tables, with no join list.
                ValidateAlias(column, tables, null);
            }
        }

        ///<summary>Relation checker</summary>
        public void Visit(Condition condition)
        {
            // Only Binary conditions are inspected, and of those only operands that are column
            // references; an operand that is itself a condition is not descended into.
            if (condition is Binary)
            {
                Binary binary = (Binary)condition;
                if (binary.s() is ColumnReference2)
                {
                    Visit((ColumnReference2)binary.s());
                }
                if (binary.O() is ColumnReference2)
                {
                    Visit((ColumnReference2)binary.O());
                }
            }
        }

        ///<summary>Relation checker</summary>
        public void Visit(ForeignKeyNode foreignKey)
        {
        }

        ///<summary>column qualifier validation helper method</summary>
        public static void ValidateAlias(ColumnReference2 column, ItemList<SqlTable> tableList, ItemList<SqlTable> joinTables)
        {
            // An unqualified column has nothing to validate and passes.
            if (column.GetTable() == null)
            {
                // at this point only inspecting column qualifiers because this method 
                // only supports column qualifier validation
                return;
            }
            // qualifier and alias both come from A() of the same column table; qualifier drives
            // the lookup, alias fills the messages and the Sx check.
            string qualifier = column.GetTable().A();
            SqlTable table = null;
            // tableList is searched before joinTables, so a hit there wins even when joinTables
            // also matches; a null list is skipped.
            if (tableList != null)
            {
                table = FindTable(qualifier, tableList);
            }
            if (table == null && joinTables != null)
            {
                table = FindTable(qualifier, joinTables);
            }
            SqlTable columnTable = column.GetTable();
            string alias = columnTable.A();
            if (table == null)
            {
                throw ErrorFactory.c("SqlQueryChecker", "No table found with the alias '{0}'.", alias);
            }
            // When Sx() is false on the found table, no further checks run and the column passes.
            if (table.Sx())
            {
                if (Compare.sm(table.A(), alias))
                {
                    // With matching names, Compare.yO must accept both d() and H() of the
                    // qualifier, otherwise extra leading identifiers are reported.
                    if (!Compare.yO(columnTable.d()) || !Compare.yO(columnTable.H()))
                    {
                        throw ErrorFactory.c("SqlQueryChecker", "The {0} qualifier is invalid because it has extra identifiers before the table alias identifier.", column.GetQualifiedName());
                    }
                }
                else
                {
                    // Reached when FindTable matched the table, for example in its third pass
                    // through V(), but Compare.sm rejects the qualifier against the table's A().
                    throw ErrorFactory.c("SqlQueryChecker", "The {0} qualifier is invalid because an alias is specified for the {1} table.", column.GetQualifiedName(), table.x());
                }
            }
        }

        ///<summary>Gets a table by the name of an unaliased table or by alias, and otherwise by any name or alias</summary>
        private static SqlTable FindTable(string name, ItemList<SqlTable> tableList)
        {
            // First pass: candidates with Sx() false whose V() satisfies Compare.sK; there is no
            // break, so among duplicates the last one is kept.
            SqlTable byName = null;
            foreach (SqlTable candidate in tableList)
            {
                if (!candidate.Sx() && Compare.sK(name, candidate.V()))
                {
                    byName = candidate;
                }
            }
            // Second pass: candidates with Sx() true whose A() satisfies Compare.sK, again keeping
            // the last one.
            SqlTable byAlias = null;
            foreach (SqlTable candidate in tableList)
            {
                if (candidate.Sx() && Compare.sK(name, candidate.A()))
                {
                    byAlias = candidate;
                }
            }
            SqlTable result = null;
            // A first-pass hit beats a second-pass hit: with T1 (Sx false, V accepted) and T2 (Sx
            // true, A accepted) the result is T1 in either list order.
            if (byName != null)
            {
                result = byName;
            }
            else if (byAlias != null)
            {
                result = byAlias;
            }
            else
            {
                // Fallback when both passes miss: the first candidate whose V() or A() is
                // accepted, testing V() before A() on each, regardless of Sx(); an empty list or
                // no match gives null.
                foreach (SqlTable candidate in tableList)
                {
                    if (Compare.sK(name, candidate.V()))
                    {
                        result = candidate;
                        break;
                    }
                    if (Compare.sK(name, candidate.A()))
                    {
                        result = candidate;
                        break;
                    }
                }
            }
            return result;
        }

        ///<summary>column qualifier validation helper method</summary>
        private void CheckExpression(Expression expression)
        {
            // Column references are validated, Binary expressions go to the condition visitor, and
            // any other expression type is ignored.
            if (expression is ColumnReference2)
            {
                Visit((ColumnReference2)expression);
                return;
            }
            if (expression is Binary)
            {
                Visit((Condition)expression);
            }
        }
    }

    ///<summary>SQL statement table/join validation visitor</summary>
    internal sealed class RelationChecker : SqlVisitor
    {
        ///<summary>Table sources</summary>
        private ItemList<SqlTable> tables;
        ///<summary>Table and join sources</summary>
        private ItemList<SqlTable> joinTables;
        ///<summary>SqlTableRelationChecker</summary>
        public RelationChecker(ItemList<SqlTable> tableList, ItemList<SqlTable> joinTableList)
        {
            // ValidateAlias searches tables before joinTables for every column this checker sees.
            tables = tableList;
            joinTables = joinTableList;
        }

        ///<summary>Relation checker.</summary>
        public void Visit(SqlTable table)
        {
            // nothing to do
        }

        ///<summary>Relation checker</summary>
        public void Visit(TableStatement statement)
        {
            // nothing to do
        }

        ///<summary>Relation checker</summary>
        public void Visit(ColumnReference2 column)
        {
            // nothing to do
        }

        ///<summary>Relation checker</summary>
        public void Visit(Condition condition)
        {
            if (condition is Binary)
            {
                Binary binary = (Binary)condition;
                // Both operands must be column references; a comparison with any other operand
                // returns without checking either side.
                if (!(binary.s() is ColumnReference2))
                {
                    return;
                }
                if (!(binary.O() is ColumnReference2))
                {
                    return;
                }
                ColumnReference2 left = (ColumnReference2)binary.s();
                ColumnReference2 right = (ColumnReference2)binary.O();
                // Both sides use the same two lists, so a condition may name tables from either
                // side of the join in either position.
                AliasChecker.ValidateAlias(left, tables, joinTables);
                AliasChecker.ValidateAlias(right, tables, joinTables);
            }
        }

        ///<summary>Relation checker</summary>
        public void Visit(ForeignKeyNode foreignKey)
        {
        }

        ///<summary>Checks the references of a subquery or derived table source</summary>
        public static void CheckRelations(SqlTable table)
        {
            // SH() is tested before SV(); a source for which neither is true is not checked at
            // all.
            if (table.SH())
            {
                JobHandle statement = table.F();
                try
                {
                    VerifyReferences(statement);
                }
                catch (Exception e)
                {
                    // Any exception, including a ConnectorException from the nested AliasChecker,
                    // is wrapped again with the tag SqlTableRelationChecker.
                    throw new ConnectorException("SqlTableRelationChecker", Compare.le(e));
                }
            }
            else if (table.SV())
            {
                SqlTable innerTable = table.n();
                try
                {
                    ItemList<ColumnReference2> columns = new ItemList<ColumnReference2>();
                    columns.Add(new AllColumnsRef());
                    // A minimal Builder selecting AllColumnsRef from the inner table, with null
                    // conditions and owner and empty lists, lets the inner source go through the
                    // same VerifyReferences path as the first branch.
                    Builder select = new Builder(columns, null, null, new ItemList<AliasedExpression>(), new ItemList<Expression>(), false, innerTable, new ItemList<Literal>(), false, null, null, false, null);
                    VerifyReferences(select);
                }
                catch (Exception e)
                {
                    throw new ConnectorException("SqlTableRelationChecker", Compare.le(e));
                }
            }
        }

        ///<summary>Table reference validation helper method</summary>
        private static void VerifyReferences(JobHandle statement)
        {
            // A fresh list keeps each nested statement's scope apart from the caller's; the
            // AliasChecker below is built over it only after the collecting pass has run, so the
            // two Accept calls must stay in this order.
            ItemList<SqlTable> references = new ItemList<SqlTable>();
            ResultCollector collector = new ResultCollector(references, new TableCollector());
            //Find references
            statement.Accept(collector);
            //Verify references
            statement.Accept(new AliasChecker(references));
        }
    }
}
