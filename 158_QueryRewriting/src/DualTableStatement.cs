/*
 * Answers queries on the DUAL table with a one-row result built locally, without calling the data
 * source. PrepareForExecution records the object name, builds ColumnMap (with the dual columns
 * only when the name is DUAL) and may rewrite the query through PlanRewriter. CreateStatement then
 * pairs a single null row with the dual columns inside a DirectResultSetReader. The column
 * descriptors are held in a static field that all instances share under LockObject.
 */
using us.sk;
using cdo32k;
using System;
using cdo19x;
using cdo32k.arc;
using cdo94k;
using cdo108k;
using cdo130k;

namespace QueryRewriting
{    
    internal class DualTableStatement : QueryCommandBase
    {
		/// <summary>
		/// Filled on first use by GetDualColumns. The prefix, suffix and name of that first call
		/// decide its contents for every later caller, including CreateStatement's call with null
		/// prefix and suffix.
		/// </summary>
		private static ColumnDescriptor[] dualColumns;
		protected internal static object LockObject = new object();
		protected internal MappingSpec DualTable;

		public DualTableStatement():base()
		{
		}

		public override void PrepareForExecution()
		{
            base.PrepareForExecution();
            ApplyColumnSelection(CurrentQuery);
			DualTable = GetObjectName();
			ColumnMap = CreateDualMap("", "", DualTable.M(), null);
			// The rewrite is skipped when uu holds for the table name or when the query has no B()
			// part.
			if(!(StringUtil.uu(DualTable.M()) || CurrentQuery.B() == null))
				ReplaceQuery(PlanRewriter.k(CurrentQuery, this));
		}

		public override DataReaderWrapper CreateStatement()
		{
			SourceItem source = CurrentQuery.B();
			// When wd() holds, the table alias replaces the schema name in the third field of each
			// column.
			string alias = DualTable.wd() ? DualTable.v() : null;
			
			ColumnMapping dualMap = GetDualColumns(null, null, "dual");
			ColumnMapping columns = new ColumnMapping();
			foreach (ColumnDescriptor column in dualMap.F())
				columns.F(ErrorInfo.FromErrorData(column.GetOrdinal(), column.GetSchemaName(), StringUtil.uu(alias) ? column.GetSchemaName() : alias, column.GetNativeTypeName(), column.GetNativeTypeName(), column));

			StringList2 rows = new StringList2();
			// One row holding null gives exactly one result row.
			rows.Add((object)null);
			DataReaderWrapper result = new ResultSetBuilder(ActiveConnection, null).WithColumn(columns.F(), rows).GetCurrent();
			CreateDefaultStore store = new  CreateDefaultStore(ActiveConnection, null, new  ColumnDescriptor[0]);
			// Row caching is disabled on the store before it becomes the reader's cursor.
			store.j(ConnectionFlag.RowCaching, "Disable");
			DirectResultSetReader reader = new  DirectResultSetReader(ActiveConnection, source, result);
			reader.SetFieldResolver(new Qje(result.pd()));
			reader.SetCursor(store);
			reader.SetUseAliases(false);
			reader.Initialize();
			return reader;
		}

		protected internal virtual LookupTable<string, ColumnMapping> CreateDualMap(string prefix, 
			string suffix, string name, ValueList<Binding> bindings)
		{
			LookupTable<string, ColumnMapping> map = new LookupTable<string, ColumnMapping>();
			// Only a name equal to DUAL gets the dual columns registered; other names get an empty map.
			if (StringSlice.F(name, "DUAL"))
				map.j(name.ToLower(), GetDualColumns(prefix, suffix, name.ToLower()));
			return map;
		}

		private ColumnMapping GetDualColumns(string prefix, string suffix, string name)
		{
			bool lockTaken = false;
			try
			{
				// The lockTaken form means Exit runs only if Enter actually acquired the lock.
				System.Threading.Monitor.Enter(LockObject, ref lockTaken);
				if (dualColumns == null)
					dualColumns = DefaultValues2.B(prefix, suffix, name);
			}
			finally
			{
				if (lockTaken)
					System.Threading.Monitor.Exit(LockObject);
			}
			// Each call wraps the shared array in a new ColumnMapping.
			return new ColumnMapping(dualColumns);
		}
	}
}
