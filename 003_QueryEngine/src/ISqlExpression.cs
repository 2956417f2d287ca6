/*
 * Base for parsed statements. It holds the connection, a primary table reference with its name,
 * optional extra tables and the name and spec lists, plus lookups that resolve table and column
 * names against them. Subclasses fill table and tableName while parsing and may override the
 * virtual accessors; the defaults here return an empty column list and a null constraint, and
 * their setters do nothing. FindColumn and ResolveName rely on FindTable, and both follow a table
 * backed by a subquery into that subquery's own lookups. A subclass Clone pairs with CopyFrom,
 * which copies the shared fields first.
 */
using System;


namespace QueryEngine
{
    /// <summary>
    /// Abstract class defining a single SQL statement.
    /// <p>
    /// Holds the connection, the primary table and the common lookups shared by
    /// all native SQL statements.
    /// </summary>
    abstract class ISqlExpression : IDescriptorWriter ,IValueHolder
    {
        /// <summary>
        /// Database connection reference.
        /// </summary>
        protected IQueryTranslator connection;

        /// Table name (when a SQL component queries a table)
        protected string tableName;

        /// Primary table reference.
        protected TableReference2 table;

        protected ExpressionList<string> names = new ExpressionList<string>();

        protected ExpressionList<ColumnDefinition2> specs= new ExpressionList<ColumnDefinition2>() ;

        /// <summary>
        /// Exposed through GetPosition; nothing in this class changes it from zero.
        /// </summary>
        protected int position = 0;

        /// Additional tables (when a SQL component queries more than one table).
        protected ExpressionList<TableReference2> tables = null ;

        protected ISqlExpression(IQueryTranslator connection) {
            this.connection = connection;
        }

        public abstract void Accept(IVisitor visitor);

        public abstract object Clone();

        public IQueryTranslator GetConnection() {
            return connection;
        }

        public virtual TableReference2 GetTable() {
            return table;
        }

        public ExpressionList<string> GetNames() {
            return names;
        }

        /// <summary>
        /// Returns a new empty list on each call, so callers may add to it without affecting the
        /// statement.
        /// </summary>
        public virtual ExpressionList<NamedExpression> GetColumns() {
            ExpressionList<NamedExpression> columns = new ExpressionList<NamedExpression>();
            return columns;
        }

        public virtual void SetColumns(ExpressionList<NamedExpression> columns) {
        }

        public virtual void SetTables(ExpressionList<TableReference2> tables) {
            this.tables = tables;
        }

        public virtual ExpressionList<TableReference2> GetTables() {
            return tables;
        }

        public virtual Condition GetConstraint() {
            Condition constraint = null;
            return constraint;
        }

        public virtual void SetConstraint(Condition constraint) {
        }

        public virtual void AddConstraint(Condition constraint) {
        }

        /// <summary>
        /// Collects each column whose Equals accepts the given name, or whose alias plus a trailing
        /// dot matches the alias argument under StringUtil2.Matches; either test alone is enough. A
        /// null argument skips its test, so with both null the result is empty.
        /// </summary>
        public ExpressionList<NamedExpression> FindColumns(string name, string alias) {
            ExpressionList<NamedExpression> matches = new ExpressionList<NamedExpression>();
            ExpressionList<NamedExpression> columns = GetColumns();
            if (columns != null)
            {
                foreach(NamedExpression column in columns)
                {
                    bool found = false;
                    if(name!=null)
                        found |=column.Equals(name) ;
                    if(alias!=null)
                    {
                        // The dot is appended so the column alias is compared in qualified form;
                        // for example, a column alias "t" is compared as "t.".
                        string columnAlias = column.Alias() + ".";
                        found |= StringUtil2.Matches(alias, columnAlias);
                    }
                    
                    if (found)
                    {
                        matches.Add(column);
                    }
                }
            }
            return matches;
        }

        /// <param name="primaryTable">the canonical table name to search.</param>
        /// <param name="columnNameOrAlias">the column name or alias to find</param>
        /// <returns></returns>
        public NamedExpression FindColumn(string primaryTable, string columnNameOrAlias) {
            
            
            // A null name can match nothing.
            if (columnNameOrAlias == null) 
                return null;

            TableReference2 primary = null;
            // The null-conditional yields null for a null primaryTable, and a comparison with null
            // is false, so both null and empty names skip the table lookup.
            if (0 < primaryTable?.Length) 
            {
                primary = FindTable(primaryTable);
                // When the named table is a subquery, the search moves into that subquery with no
                // table filter, and its answer is final.
                if ( primary!=null && primary.HasSubquery() ) 
                {
                    IQueryTarget subquery = primary.GetSubquery();
                   return subquery.FindColumn(null ,columnNameOrAlias);
                }
            }

            // check first for equality with alias.  At the same time check to see if
            // its at least the same as the column name.
            foreach (NamedExpression column in GetColumns() )
            {
                string columnName = column.Name();
                string columnAlias = column.Alias();
                TableReference2 columnTable = column.TableName();
                bool matchesTable = false;
                if (primary != null)
                {
                    string primaryName = primary.GetTableName();
                    string primaryAlias = primary.GetAlias();
                    // Once a primary table has been found, a column with no table reference never
                    // matches and is skipped.
                    if (columnTable != null)
                    {
                        // The column's table matches when its name or alias equals the requested
                        // name, the primary's canonical name or the primary's alias. For example,
                        // FindColumn("u", "id") with primary table users aliased u accepts a
                        // column whose table reference is named users.
                        if (primaryTable.Equals(columnTable.GetTableName()) || primaryTable.Equals(columnTable.GetAlias()))
                        {
                            matchesTable = true;
                        }
                        else if (primaryName.Equals(columnTable.GetTableName()) || primaryName.Equals(columnTable.GetAlias()))
                        {
                            matchesTable = true;
                        }
                        else if (primaryAlias.Equals(columnTable.GetTableName()) || primaryAlias.Equals(columnTable.GetAlias()))
                        {
                            matchesTable = true;
                        }
                        else
                        {
                            matchesTable = false;
                        }
                    }
                }
                else
                {
                    // With no table to filter on, every column is a candidate.
                    matchesTable = true;
                }

                if (!matchesTable)
                {
                    continue;
                }
                
                if (StringUtil2.Matches(columnNameOrAlias, columnName) || StringUtil2.Matches(columnNameOrAlias, columnAlias))
                {
                    // The first match in column order wins, and a clone is returned so the caller
                    // cannot change the statement's own column.
                    return (NamedExpression)column.Clone();
                }
            }

            return null;
        }
        /// <summary>
        /// Resolves a table name or alias to the canonical name of the table,
        /// looking through a subquery when the table is one. Returns the given
        /// name when nothing can be resolved.
        /// </summary>
        public string ResolveName(string name) {

            // For example, with primary table users aliased u, ResolveName("u") gives "users". For
            // a subquery, resolution recurses with the subquery's own primary table name, so
            // nested subqueries are unwound to the innermost table. A subquery without a primary
            // table, or no match at all, returns the name unchanged.
            TableReference2 match = FindTable(name);
            if (match != null)
            {
                if (match.GetSubquery() != null)
                {
                    TableReference2 inner = match.GetSubquery().GetTable();
                    if (inner != null)
                    {
                        return match.GetSubquery().ResolveName(inner.GetTableName());
                    }
                }
                else {
                    return match.GetTableName();
                }
            }
            return name;
        }

        public virtual TableReference2 FindTable(string name) {
            TableReference2 result = null;
            // Only the primary table is searched. If either the name or the primary table is null,
            // the primary table itself is returned, so a null name resolves to the primary table
            // rather than to nothing.
            if ((GetTable() != null) && (name != null))
            {
                TableReference2 primary = GetTable();
                if (MetadataHelper.NamesEqual(name , primary.GetTableName()) || MetadataHelper.NamesEqual(name , primary.GetAlias()))
                {
                    result = primary;
                }
                else 
                {
                    result = null;
                }
            }
            else
            {
                result = GetTable();
            }
            return result;
        }

        public ExpressionList<ColumnDefinition2> GetSpecs() {
            return specs;
        }

        public int GetPosition() {
            return position;
        }

        /// Retrieves the primary table name of this SQL component.
        public string GetTableName() {
            // When tableName has no text, the name falls back to the root of the primary table's
            // reference, and then to an empty string.
            if( !ParameterKind.HasText(tableName) ) 
            {
                if( GetTable() != null ) 
                {
                    TableReference2 root = GetTable().GetRootTable();
                    if( root != null &&  root.GetTableName()!=null ) 
                    {
                        return root.GetTableName();
                    }
                }
                return "";
            } 

            return tableName;
        }

        public virtual void SetTable(TableReference2 table) {
            this.table = table;
        }

        public void SetTableName(string name) {
            tableName = name;
        }

        public bool HasColumns() {
            // True only for a SelectQuery that has at least one join; every other statement type
            // gives false.
            return (this is SelectQuery) && (((SelectQuery) this).GetJoins() != null)
                    && (((SelectQuery) this).GetJoins().GetCount() > 0);
        }

        protected virtual void CopyFrom(ISqlExpression other) {
            connection = other.connection;
            // The names list is cloned, so the copy has its own list; the strings in it are
            // shared.
            names = other.names ==null? null :(ExpressionList<string>) other.names.Clone();
            tableName = other.tableName;
            // table and tables are shared references, not copies, so changes to those objects show
            // in both statements.
            table = other.table;
            tables = other.tables;
            if (other.specs == null)
            {
                specs = null;
            }
            else
            {
                // specs gets a new list holding the same entries, so adding or removing items is
                // independent, but each entry is shared.
                specs = new ExpressionList<ColumnDefinition2>();
                foreach (ColumnDefinition2 spec in other.specs)
                {
                    specs.Add(spec);
                }
            }
        }
    }
}
