/*
 * Base for the parsed SQL statements. It holds the dialect options, the statement's table and
 * name, the column names, the binding parameters and any other table references. Lookups are built
 * in layers. FindTable matches the statement's own table. FindColumn uses FindTable either to move
 * into a subquery or to filter the select list by table qualifier. ResolveName follows subqueries
 * recursively down to a plain table name. Subclasses supply GetColumns, since the base one is
 * always empty, and Clone, which creates a blank instance and fills it through CopyFrom.
 */
using System;
using System.Globalization;

namespace DataProvider
{
	/// <summary>
	/// Abstract base for a parsed SQL statement.
	/// </summary>
	internal abstract class CacheScope : IVisitorHost, IBoxedValue
	{
		/// <summary>
		/// Dialect options given at construction; CallStatement and RenameOperation hand them to
		/// IdentifierParser while parsing names and columns.
		/// </summary>
		protected DialectOptions	database;

		/// <summary>
		/// Unlike the other reference fields, CopyFrom gives a copy its own cloned list of these
		/// names.
		/// </summary>
		protected Collection<String> columnNames = new Collection<string>();

		/// <summary>
		/// CallStatement stores the procedure name here and RenameOperation the table name;
		/// GetSchemaName returns it when IdentifierParser.E accepts it.
		/// </summary>
		protected String		    tableName;

		protected TableRef	table;

		/// <summary>
		/// Binding parameters in the order they were parsed; CallStatement appends one for each
		/// argument in its list.
		/// </summary>
		protected Collection<BindingExpression>	    parameters = new Collection<BindingExpression>();

		protected int				    index = 0;

		/// <summary>
		/// Stays null until SetTableRefs is called, so GetTableRefs can return null.
		/// </summary>
		protected Collection<TableRef>	    tableRefs = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		protected CacheScope(DialectOptions pTableProvider)
		{
			database = pTableProvider;
		}

		public abstract void Accept(IVisitor pVisitor);

		public abstract object Clone();

		public DialectOptions GetDatabase()
		{
			DialectOptions lRetVal = database;

			return lRetVal;
		}

		public virtual TableRef GetTable()
		{
			TableRef lRetVal = table;

			return lRetVal;
		}

		public Collection<String> GetColumnNames()
		{
			Collection<String> lRetVal = columnNames;

			return lRetVal;
		}

		/// <summary>Gets the columns in the select clause of this statement.
		/// </summary>
		public virtual Collection<ColumnDefinition> GetColumns()
		{
			// The base has no select clause, so each call returns a new empty list and FindColumns
			// and FindColumn find nothing unless a subclass overrides this.
			Collection<ColumnDefinition> lRetVal = new Collection<ColumnDefinition>();

			return lRetVal;
		}

		/// <summary>Sets the columns in the select clause of this statement.
		/// </summary>
		public virtual void SetColumns(Collection<ColumnDefinition> pList)
		{
		}

		/// <summary>
		/// Sets the other tables referenced in this statement.
		/// </summary>
		public virtual void SetTableRefs(Collection<TableRef> pTables)
		{
			tableRefs = pTables;
		}

		/// <summary>
		/// Gets the other tables referenced in this statement.
		/// </summary>
		public virtual Collection<TableRef> GetTableRefs()
		{
			Collection<TableRef> lRetVal = tableRefs;

			return lRetVal;
		}

	    public virtual JoinBase GetOwner()
	    {
			JoinBase lRetVal = null;

			return lRetVal;
		}

		public virtual void ApplyOwner(JoinBase pTopClause)
		{
		}

		public virtual void ApplyDefaults(JoinBase pDistinctFlag)
		{
		}

		/// <summary>Searches for all columns in the select clause that match the table or column
		/// name which is passed in.
		/// </summary>
		public Collection<ColumnDefinition> FindColumns(String pTable, String pColumn)
		{
			Collection<ColumnDefinition> lRetVal = new Collection<ColumnDefinition>();
			Collection<ColumnDefinition> searchList = GetColumns();
			ColumnDefinition     clm;

			if (null != searchList)
			{
				Enumerator2<ColumnDefinition> iter = searchList.Enumerate();

				try
				{
					while (iter.MoveNext()) 
					{
						clm = (ColumnDefinition) iter.Current;

						// A column is kept if it matches either argument: its own Equals against
						// pTable, or a case-insensitive invariant-culture comparison of pColumn
						// with its alias. A null argument is skipped, so two null arguments give
						// an empty list.
						bool lContinue = false;
						if (null != pTable) lContinue |= clm.Equals(pTable);
						if (null != pColumn)
						{
							String  lActualColumnName = clm.GetAlias();
							lContinue |= (String.Compare(pColumn, lActualColumnName, true, CultureInfo.InvariantCulture) == 0);
						}

						if (lContinue) lRetVal.Add(clm);
					}
				}
				finally 
				{
					if (null != iter) ((IDisposable)iter).Dispose(); 
				}
			}

			return lRetVal;
		}

		/// <summary>Searches for the first column in the select clause that matches the table and column
		/// name which is passed in.
		/// </summary>
		public ColumnDefinition FindColumn(String pTable, String pColumn)
		{
			ColumnDefinition lRetVal;

			// A null column name returns null without any search.
			if (null == pColumn) 
			{
				lRetVal = null;
			}
			else
			{
				TableRef lTableObj = null;
				// Only a non-empty qualifier is looked up. If it names a table backed by a
				// subquery, the search moves into that subquery's select list without a qualifier,
				// and its answer is returned as is.
				if (null != pTable && 0 < pTable.Length) 
				{
					lTableObj = FindTable(pTable);
					if (null != lTableObj && lTableObj.HasSubquery())
					{
						SourceNode2 lTableObjExtra = lTableObj.GetSubquery();
						lRetVal = lTableObjExtra.FindColumn(null, pColumn);
						return lRetVal;
					}
				}

				Collection<ColumnDefinition> searchList = GetColumns();
				Enumerator2<ColumnDefinition> iter = searchList.Enumerate();

				try
				{
					while (iter.MoveNext()) 
					{
						ColumnDefinition			clm = (ColumnDefinition) iter.Current;
						String		lActualName = clm.GetName();
						String		lActualColumnName = clm.GetAlias();
						TableRef		lActualTableNameObj = clm.GetTableRef();
						bool    lContinue = false;

						// An unresolved qualifier leaves lTableObj null, so every column passes.
						// Otherwise a column passes if it has no table of its own, or if its
						// table's name or alias equals the qualifier, the resolved table's name,
						// or the resolved table's alias (when not null). Example: if FindTable
						// resolves "o" to a table named orders, a column tied to orders passes the
						// second test.
						if (null != lTableObj)
						{
							String  lActualShortName =	lTableObj.GetTableName();
							String  lActualLongName =	lTableObj.GetAlias();

							if (null != lActualTableNameObj)
							{
								if (false 
									|| pTable.Equals(lActualTableNameObj.GetTableName())
									|| pTable.Equals(lActualTableNameObj.GetAlias())
									) 
								{
									lContinue=true;
								}
								else if (
									false
									|| lActualShortName.Equals(lActualTableNameObj.GetTableName())
									|| lActualShortName.Equals(lActualTableNameObj.GetAlias())
									) 
								{
									lContinue=true;
								}
								else if (
									false
									|| (null != lActualLongName
										&& lActualLongName.Equals(lActualTableNameObj.GetTableName()))
									|| (null != lActualLongName
										&& lActualLongName.Equals(lActualTableNameObj.GetAlias()))
									) 
								{
									lContinue=true; 
								}
								else 
								{
									lContinue=false;
								}
							}
							else
							{
								lContinue=true;
							}
						}
						else
						{
							lContinue=true;
						}

						if (lContinue)
						{
							// The first passing column whose name or alias satisfies
							// ColumnDefinitionBuilder.W is returned as a clone, so callers can
							// change it without touching this statement's columns.
							if (ColumnDefinitionBuilder.W(pColumn, lActualName) || ColumnDefinitionBuilder.W(pColumn, lActualColumnName))
							{
								lRetVal = (ColumnDefinition) clm.Clone();
								return lRetVal;
							}
						}
					}
				}
				finally 
				{
					if (null != iter) ((IDisposable)iter).Dispose(); 
				}
			
				lRetVal = null;
			}

			return lRetVal;
		}

		/// <summary>Resolves a table reference name, following a subquery to its own table.
		/// </summary>
		public string ResolveName(string pSqlName)
		{
			// A subquery-backed table resolves to whatever its subquery resolves for its own
			// table, and a plain table yields its table name. An unknown name, or a subquery
			// without a table, returns pSqlName unchanged.
			TableRef lSqlName = FindTable(pSqlName);
			string lRetVal;

			if (null != lSqlName)
			{
				if (null != lSqlName.GetSubquery())
				{
					TableRef lInner = lSqlName.GetSubquery().GetTable();

					if (null != lInner)
					{
						lRetVal = lSqlName.GetSubquery().ResolveName(lInner.GetTableName());
						return lRetVal;
					}
				}
				else
				{
					lRetVal = lSqlName.GetTableName();
					return lRetVal;
				}
			}
			lRetVal = pSqlName;

			return lRetVal;
		}

		/// <summary>Gets the table of this statement if the name matches it.
		/// </summary>
		public virtual TableRef FindTable(String pSqlName)
		{
			TableRef lRetVal = null;

			// With no table or a null name, the own table (possibly null) is returned without
			// comparison. Otherwise that table is returned only when NameUtil.TF accepts pSqlName
			// against its name or alias.
			if (null != GetTable() && null != pSqlName)
			{
				TableRef lOurTable = GetTable();
				if (NameUtil.TF(pSqlName, lOurTable.GetTableName()) || NameUtil.TF(pSqlName, lOurTable.GetAlias()))
				{
					lRetVal = lOurTable;
				}
			}
			else
			{
				lRetVal = GetTable();
			}
			return lRetVal;
		}

		public Collection<BindingExpression> GetParameters()
		{
			Collection<BindingExpression> lRetVal = parameters;

			return lRetVal;
		}

		public int GetIndex()
		{
			int lRetVal = index;

			return lRetVal;
		}

		public string GetSchemaName()
		{
			string lRetVal;

			// When IdentifierParser.E(tableName) is true, tableName itself is returned. Otherwise
			// the table name of the own table's GetRoot is used when both exist. Every other path
			// returns an empty string.
			if ((false == IdentifierParser.E(tableName)))
			{
				if (null != GetTable()) 
				{
					TableRef lFrom = GetTable().GetRoot();

					if (null != lFrom && null != lFrom.GetTableName())
					{
						lRetVal = lFrom.GetTableName();
						return lRetVal;
					}
				}
			}
			else
			{
				lRetVal = tableName;
				return lRetVal;
			}

			lRetVal = "";

			return lRetVal;
		}

		public virtual void SetTable(TableRef pSqlTable)
		{
			table = pSqlTable;
		}

		public void SetTableName(String pSpName)
		{
			tableName = pSpName;
		}

		public bool IsSelectable()
		{
			bool lRetVal;

			// Only SelectStatement instances can give true; RenameOperation's own IsSelectable
			// hides this one rather than overriding it.
			if (this is SelectStatement)
			{
				lRetVal = IdentifierParser.o((SelectStatement) this);
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
		}

		/// <summary>Copies the state of another statement into this one.
		/// </summary>
		protected virtual void CopyFrom(CacheScope pOther)
		{
			// database, table and tableRefs are shared with pOther. columnNames gets a cloned
			// list, and parameters a new list holding the same BindingExpression objects, so
			// adding to one statement's parameters leaves the other's list unchanged.
			database =		pOther.database;
			columnNames =		pOther.columnNames == null ? null : (Collection<String>) pOther.columnNames.Clone();
			tableName =		pOther.tableName;
			table =		pOther.table;
			tableRefs =		pOther.tableRefs;

			// A null parameter list stays null in the copy.
			if (null == pOther.parameters)
			{
				parameters = null;
			}
			else
			{
				parameters = new Collection<BindingExpression>();

				Enumerator2<BindingExpression> iter = pOther.parameters.Enumerate();
				
				try
				{
					while (iter.MoveNext()) parameters.Add((BindingExpression) iter.Current);
				}
				finally 
				{
					if (null != iter) ((IDisposable)iter).Dispose(); 
				}
			}
		}
	}
}
