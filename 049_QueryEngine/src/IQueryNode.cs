/*
 * Base for parsed statement nodes: it holds the dialect, the main table, a schema name, alias and
 * option lists and any table references, and resolves names against them. FindColumn and
 * ResolveTableName first look up a qualifier with FindTableRef, which only checks the node's own
 * table, and descend into a nested query when that table has one. Subclasses supply columns,
 * extras and the visitor hook by overriding the virtual methods, whose defaults here are empty or
 * do nothing. CopyFrom gives a copy its own options list but shares the table and table reference
 * objects, and ToString renders the node through the default FormulaPrinter.
 */
using System;
using System.Data;

namespace QueryEngine
{
    abstract class IQueryNode : 
      IVisitable, IValueSource
    {
        protected SqlDialect2 dialect;
        protected ColumnList<String> aliases = new ColumnList<String>();
        protected String schema;
        protected QueryField table;
        protected ColumnList<ColumnRef> options = new ColumnList<ColumnRef>();
        protected int position = 0;
        /// <summary>
        /// Stays null until SetTableRefs is called, so GetTableRefs can return null.
        /// </summary>
        protected ColumnList<QueryField> tableRefs = null;

        protected IQueryNode(SqlDialect2 dialect)
        {
            this.dialect = dialect;
        }

        public SqlDialect2 GetDialect()
        {
            SqlDialect2 dialect = this.dialect;
            return dialect;
        }

		public virtual QueryField GetTable() {
			QueryField owner = this.table;
			return owner;
		}

		public ColumnList<String> GetAliases()
		{
			ColumnList<string> preExecQueries = this.aliases;
			return preExecQueries;
		}
		public abstract void Accept(IVisitor visitor);

		/// <summary>
		/// The default builds a new empty list on every call, so FindColumn finds nothing for a
		/// node that does not override this.
		/// </summary>
		public virtual ColumnList<ColumnBase> GetColumns() {
			ColumnList<ColumnBase> columns = new ColumnList<ColumnBase>();
			return columns;
		}

		public virtual void SetColumns(ColumnList<ColumnBase> columns) {
		}

		public virtual void SetTableRefs(ColumnList<QueryField> triggerTables) {
			this.tableRefs = triggerTables;
		}

		public virtual ColumnList<QueryField> GetTableRefs() {
			ColumnList<QueryField> triggerTables = this.tableRefs;
			return triggerTables;
		}

		/// <summary>
		/// By default there are no extras: GetExtras gives null, and SetExtras and MergeExtras do
		/// nothing unless a subclass overrides them.
		/// </summary>
		public virtual Expression GetExtras() {
			Expression destination = null;
			return destination;
		}

		public virtual void SetExtras(Expression destination) {
		}

		public virtual void MergeExtras(Expression destination) {
		}

		/// <summary>
		/// Returns the first column in list order that matches name and passes the owner test, or
		/// null when name is null or nothing matches.
		/// </summary>
		public ColumnBase FindColumn(string owner, string name)
		{
            if (name == null)
            {
                return null;
            }
            QueryField ownerRef = null;
            // A null or empty owner skips the lookup, and an owner that FindTableRef cannot
            // resolve leaves ownerRef null; in both cases every column passes the owner test
            // below.
            if (owner != null && owner.Length > 0)
            {
                ownerRef = FindTableRef(owner);
                // A qualifier that names a nested query is resolved inside that query with no
                // owner, so the column must come from the nested query's own list.
                if ((ownerRef != null) && ownerRef.HasNestedQuery())
                {
                    ColumnSource schemaRef = ownerRef.GetNestedQuery();
                    return schemaRef.FindColumn(null, name);
                }
            }
            ColumnList<ColumnBase> columns = GetColumns();
            for (int i = 0; i < columns.GetCount(); ++i)
            {
                ColumnBase columnRef = columns.GetItemAt(i);
                String columnName = columnRef.GetAlias();
                String fqName = columnRef.GetName();
                QueryField colRefOwnerRef = columnRef.GetSource();
                bool columnMatches = false;
                // The owner test passes when the owner text, the ref's column name or the ref's
                // alias equals the column source's column name or alias; a column with no source
                // always passes.
                if ((ownerRef != null))
                {
                    String refUnquoted = ownerRef.GetColumnName();
                    String refUnqualified = ownerRef.GetAlias();
                    if ((colRefOwnerRef != null))
                    {
                        if (owner.Equals(colRefOwnerRef.GetColumnName()) ||
                          owner.Equals(colRefOwnerRef.GetAlias()))
                        {
                            columnMatches = true;
                        }
                        else if (refUnquoted.Equals(colRefOwnerRef.GetColumnName()) ||
                          refUnquoted.Equals(colRefOwnerRef.GetAlias()))
                        {
                            columnMatches = true;
                        }
                        else if (refUnqualified.Equals(colRefOwnerRef.GetColumnName()) ||
                          refUnqualified.Equals(colRefOwnerRef.GetAlias()))
                        {
                            columnMatches = true;
                        }
                        else
                        {
                            columnMatches = false;
                        }
                    }
                    else
                    {
                        columnMatches = true;
                    }
                }
                else
                {
                    columnMatches = true;
                }

                // Result columns match name against their alias or their name, other columns only
                // against their name, both through StringUtil2.k.
                if (columnMatches)
                {
                    if (columnRef is ResultColumn)
                    {
                        if (StringUtil2.k(name, columnName) ||
                          StringUtil2.k(name, fqName))
                        {
                            return columnRef;
                        }
                    }
                    else if (StringUtil2.k(name, fqName))
                    {
                        return columnRef;
                    }
                }
            }
            return null;
		}

        /// <summary>
        /// Follows nested queries down to a table name: for a ref with a nested query that has a
        /// table, the lookup repeats inside it with that table's column name, and a plain ref gives
        /// its own column name. A missing ref, or a nested query with no table, returns the owner
        /// text unchanged.
        /// </summary>
        public String ResolveTableName(string owner)
        {
			QueryField schemaReference = FindTableRef(owner);
			if (schemaReference != null)
            {
				if (schemaReference.GetNestedQuery() != null)
                {
					QueryField ownerReference = schemaReference.GetNestedQuery().GetTable();
					if (ownerReference != null)
                    {
						return schemaReference.GetNestedQuery().ResolveTableName(ownerReference.GetColumnName());
					}
				}
                else
                {
					return (schemaReference.GetColumnName());
				}
			}
			return owner;
		}

        /// <summary>
        /// Only this node's own table is considered. With both a table and an owner, the table is
        /// returned when StringUtil.Qn matches the owner to its alias or column name, and null
        /// otherwise. A null owner returns the table as it is, and with no table the result is
        /// null.
        /// </summary>
        public virtual QueryField FindTableRef(string owner)
        {
			QueryField ownerReference = null;
			QueryField sourceReference = GetTable();
			if ((sourceReference != null) && owner != null)
            {
				if (StringUtil.Qn(owner, sourceReference.GetAlias()) ||
					StringUtil.Qn(owner, sourceReference.GetColumnName()))
                {
					ownerReference = sourceReference;
				}
			}
            else
            {
				ownerReference = sourceReference;
			}
			return ownerReference;
		}

		public ColumnList<ColumnRef> GetOptions()
		{
			ColumnList<ColumnRef> values = this.options;
			return values;
		}

		public void SetOptions(ColumnList<ColumnRef> valueList)
		{
			this.options = valueList;
		}

		public int GetPosition()
		{
			int actionCount = this.position;
			return actionCount;
		}

        /// <summary>
        /// Uses the schema when NodeParser.h(schema) holds. Otherwise it falls back to the column
        /// name of the table's root field, and to an empty string when there is no table, root
        /// field or name, so the fallback never yields null.
        /// </summary>
        public String GetSchemaOrName()
        {
			QueryField ownerReference;
			String returnString;

			if (!NodeParser.h(schema)) {
				if (GetTable() != null) {
					ownerReference = GetTable().GetRootField();
					if (ownerReference != null && ownerReference.GetColumnName() != null) {
						returnString = ownerReference.GetColumnName();
					} else {
						returnString = "";
					}
				} else {
					returnString = "";
				}
			} else {
				returnString = schema;
			}
			return returnString;
		}

		public virtual void SetTable(QueryField parentOwner) {
			this.table = parentOwner;
		}

		public void SetSchema(string sql)
		{
			this.schema = sql;
		}

		public virtual bool IsReadOnly() {
			bool traceEnabled = false;
			return traceEnabled;
		}

		/// <summary>
		/// The alias list is replaced by the result of its GetValue. The table and the table
		/// reference list are shared by reference, while options are added one by one to a fresh
		/// list, so adding options to either node later does not change the other.
		/// </summary>
		protected virtual void CopyFrom(IQueryNode command)
		{
			this.dialect = command.dialect;
			this.aliases = (command.aliases == null ? null : (ColumnList<String>)command.aliases.GetValue());
			this.schema = command.schema;
			this.table = command.table;
            this.tableRefs = command.tableRefs;
            // A null options list in the source stays null here rather than becoming an empty
            // list.
            if (command.options == null)
			{
				this.options = null;
			}
			else
			{
				this.options = new ColumnList<ColumnRef>();
				ItemSequence<ColumnRef> pe = command.options.GetItemEnumerator();
                try {
                    while (pe.MoveNext ()) {
                        ColumnRef initialValue = pe.Current;
                        this.options.Add(initialValue);
                    }
                } finally {
                    // The enumerator is disposed in finally even when an Add throws.
                    if (pe != null) {
                        ((IDisposable)pe).Dispose (); 
                    }
                }
			}
		}

		/// <summary>
		/// Any exception raised while getting the printer or building the SQL is caught, and the
		/// text from StringUtil.vb is returned instead of the SQL.
		/// </summary>
		public override String ToString()
		{
			try
			{
				FormulaPrinter context = FormulaPrinter.GetDefaultDialect();
				context.SetStatement(this);
				return context.BuildSql();
			}
			catch (Exception systemError)
			{
				String returnString = StringUtil.vb(systemError);
				return returnString;
			}
		}

        public abstract object GetValue();
    }
}
