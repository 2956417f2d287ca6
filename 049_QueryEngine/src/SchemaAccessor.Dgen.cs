/*
 * Base for schema readers. It holds connection settings, catalog and schema filters, restriction
 * flags and the lists of table and view types, and declares the get, set, query and execute
 * operations that subclasses implement. The constructor stores the settings and logger. Initialize
 * must run next to load the flags, filters and type lists; until then the filters and type arrays
 * are null and SupportedTypes is empty. ResolveCatalog and ResolveSchema combine those flags and
 * filters to pick a name, and Reset and Cancel both go through QueryObjects.
 */
#region Using directives

using System.Data.Common;

#endregion

namespace QueryEngine
{
	internal abstract class SchemaReaderBase : ICatalogProvider, IExecutor
	{
		protected internal IConnectionSettings Context;
		protected internal ILogSink Session;
		protected internal string CatalogFilter;
		protected internal bool CatalogRestricted;
		protected internal string SchemaFilter;
		protected internal bool SchemaRestricted;
		protected internal bool TableRestricted;
		protected internal string[] TableTypes;
		protected internal string[] ViewTypes;
		protected internal TypedList<string> SupportedTypes;

		protected internal SchemaReaderBase(IConnectionSettings localConnectionInfo)
		{
			Context = localConnectionInfo;
			// The settings object must also be an AdapterOptions, otherwise this cast throws
			// InvalidCastException.
			Session = ((AdapterOptions)localConnectionInfo).GetLogger();

			CatalogFilter = null;
			CatalogRestricted = false;
			SchemaFilter = null;
			SchemaRestricted = false;
			TableRestricted = false;
			TableTypes = null;
			ViewTypes = null;
			SupportedTypes = new TypedList<string>();
		}

		public virtual void Initialize()
		{
			this.CatalogRestricted = Context.GetBool(SettingKey.CatalogRestricted, false);
			this.SchemaRestricted = Context.GetBool(SettingKey.SchemaRestricted, false);
			this.TableRestricted = Context.GetBool(SettingKey.TableRestricted, false);

			// A filter is taken from the connection only when its level is not restricted;
			// otherwise it stays null.
			if (!CatalogRestricted) CatalogFilter = ((AdapterOptions)Context).GetCatalogName();
			if (!SchemaRestricted) SchemaFilter = ((AdapterOptions)Context).GetSchemaName();

			// Without an ITableListProvider service, the type lists default to a single TABLE and
			// a single VIEW.
			ITableListProvider etype = (ITableListProvider)Context.GetService(typeof(ITableListProvider));
			if (etype != null)
			{
				this.TableTypes = etype.GetTableTypes();
				this.ViewTypes = etype.GetViewTypes();
			}
			else
			{
				this.TableTypes = new string[] { "TABLE" };
				this.ViewTypes = new string[] { "VIEW" };
			}

			// Table types come before view types in SupportedTypes. Entries are appended without
			// clearing, so calling Initialize again adds them a second time.
			string tableType;
			foreach (string tabType in this.TableTypes)
			{
				tableType = tabType;
				this.SupportedTypes.Add(tableType);
			}
			foreach (string tabType in this.ViewTypes)
			{
				tableType = tabType;
				this.SupportedTypes.Add(tableType);
			}
		}

		public abstract void Reset2();

		public void Reset()
		{
			// Calls QueryObjects with no catalog, schema or table name, with type ROOT and
			// parameter *.
			QueryObjects(null, null, null, "ROOT", "*");
		}

		public void Cancel(QueryField table)
		{
			// Passes the field's schema, table and column names, in that order, as QueryObjects's
			// first three arguments, with type TABLE and parameter *.
			QueryObjects(table.GetSchemaName(), table.GetTableName(), table.GetColumnName(), "TABLE", "*");
		}

		protected internal string ResolveCatalog(string cmte)
		{
			string ret;

			// Example: with schema and table both restricted, the result is null whatever is
			// passed. Otherwise a null input with an unrestricted catalog yields CatalogFilter,
			// and any other input is returned unchanged.
			if (this.SchemaRestricted && this.TableRestricted)
			{
				ret = null;
			}
			else if (cmte == null && !this.CatalogRestricted)
			{
				ret = CatalogFilter;
			}
			else
			{
				ret = cmte;
			}

			return ret;
		}

		protected internal string ResolveSchema(string cmte)
		{
			string ret;

			// Mirrors ResolveCatalog with the roles swapped: catalog plus table restriction forces
			// null, and a null input falls back to SchemaFilter only when schemas are not
			// restricted.
			if (this.CatalogRestricted && this.TableRestricted)
			{
				ret = null;
			}
			else if (cmte == null && !SchemaRestricted)
			{
				ret = SchemaFilter;
			}
			else
			{
				ret = cmte;
			}

			return ret;
		}

		public abstract void QueryObjects(string catalogName, string schemaName, string tableName, string type, string param);

		public abstract TypeNameKey[] GetSchemas();
		public abstract NamedDescriptor[] GetColumns(string catalogName);
		public abstract CacheKey[] GetForeignKeys(string catalogName, string schemaName, string tableName, string[] columnNames);

		public abstract ModuleDescriptor[] GetTriggers(string catalogName, string schemaName, string tableName);
		public abstract ColumnMetadata[] GetRoutines(string catalogName, string schemaName, string tableName);
		public abstract ScanSettings[] GetConstraints(string catalogName, string schemaName, string tableName);

		public abstract ColumnSpec[] GetChecks(string catalogName, string schemaName, string tableName);
		public abstract IndexDefinition[] GetUsers(string catalogName, string schemaName, string tableName);

		public abstract FieldDefinition[] GetPrivileges(string catalogName, string schemaName, string tableName, int kind);

		public abstract void SetSchemas(TypeNameKey[] schemas);
		public abstract void SetColumns(string catalogName, NamedDescriptor[] columns);
		public abstract void SetForeignKeys(string catalogName, string schemaName, string tableName, string[] columnNames, CacheKey[] keys);

		public abstract void SetTriggers(string catalogName, string schemaName, string tableName, ModuleDescriptor[] triggers);
		public abstract void SetRoutines(string catalogName, string schemaName, string tableName, ColumnMetadata[] routines);
		public abstract void SetConstraints(string catalogName, string schemaName, string tableName, ScanSettings[] constraints);

		public abstract void SetChecks(string catalogName, string schemaName, string tableName, ColumnSpec[] checks);
		public abstract void SetUsers(string catalogName, string schemaName, string tableName, IndexDefinition[] users);
		public abstract void SetPrivileges(string catalogName, string schemaName, string tableName, int kind, FieldDefinition[] privileges);

		public abstract void Execute(CacheKey field);

		public abstract void Dispatch(QueryField table, ColumnMetadata[] columns);

		public abstract void Close();
		public abstract object ExecuteQuery(string catalogName, string schemaName, string tableName, string text);
		public abstract object ExecuteCommand(string catalogName, string schemaName, string tableName, string text);

		public abstract long GetRowCount();
	}
}
