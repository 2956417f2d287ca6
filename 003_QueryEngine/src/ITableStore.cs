/*
 * Database metadata contract. It resolves a catalog and a schema, reads named settings and tries
 * to set them, and lists tables, table details, views and columns for a catalog and schema. It
 * also fetches procedure parameters, registers functions, looks them up by name, and returns
 * custom functions.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface ITableStore
	{
		string ResolveCatalog();
		string ResolveSchema();
		ResultList<string> GetSettingNames();
		string GetStringSetting(string name);
		void TrySetSetting(string name, string value);
		SchemaObject[] GetTables(string catalog, string schema);
		SchemaObject[] GetTableDetails(string catalog, string schema);
		ColumnInfo[] GetColumns(string catalog, string schema, string table);
		TableReference[] GetViews(string catalog, string schema);
		ColumnSpec[] GetProcedureParameters(string catalog, string schema, string procedure);
		void RegisterFunction(IInvoker function);
		IInvoker FindFunction(string name);
		IConfigStore GetCustomFunctions();
	}
}
