/*
 * Presents a CSV source through the metadata interface. Catalogue queries, schema info, query
 * plans, Connect and Disconnect are all handed straight to the object in v, so this class adds
 * little logic of its own. It also supplies a fixed reserved-word list and a fixed source name,
 * returns null from its reader, writer, column-name and default-value hooks, and builds a cursor
 * helper lazily. Static keys name the properties the source reads.
 */
using EvdeFen.Raldebex.System.IO;
using EvdeFen.Raldebex.System.Data;
using EvdeFen.Raldebex.System.Data.Common;
using EvdeFen.Raldebex;
using EvdeFen.Raldebex.System;
using uip4;
using gic;
using dts0Q;
using dqA0h;
using dcL0y;
using dcg0J;
using dds230n;
using dde0y;
using dup0E;
using ddx0r;
using dgB0n;
using dbR0j;
using dzF0m;
using dqp0p;
using down0b;
using dqx0K;
using dqR0s;
using dve05;
using dvs0V;
using dbP0I;
using ehE0A;
using EvdeFen.Raldebex.System.Reflection;
namespace QueryEngine {
	internal class CsvDataSource : DatabaseMetaDataBase {
		// Fields
		public static readonly string PreferredDateFormatsKey;

		/// <summary>
		/// The key constants are assigned in the static constructor; all are lower case, and only
		/// ConnectionKey begins with an underscore.
		/// </summary>
		public static readonly string FilenameKey;

		public static readonly string ConnectionKey;

		public static readonly string DelimiterKey;

		public static readonly string OutputBomKey;

		// Methods
		public override ConnectionContext GetReservedKeywords() {
			// Each call builds a new context with a new five-element array in its g field, so
			// changing one caller's array does not affect later calls.
			ConnectionContext context = new ConnectionContext();
			ConnectionContext target = context;
			ConnectionContext result;
			string[] keywords = new string[5];
			keywords[0] = "CREATE";
			keywords[1] = "DROP";
			keywords[2] = "ALTER";
			keywords[3] = "INSERT";
			keywords[4] = "BULKINSERT";
			target.g = keywords;
			result = context;
			return result;
		}
		public override DataTypeEntry[] GetTables() {
			DataTypeEntry[] result = this.v.GetTables();
			return result;
		}
		public override IIndexInfo[] GetColumns(string table) {
			IIndexInfo[] result = this.v.GetColumns(table);
			return result;
		}
		public override ITableEntry[] GetForeignKeys(string catalog, string schema, string table, string[] types) {
			ITableEntry[] result = this.v.GetForeignKeys(catalog, schema, table, types);
			return result;
		}
		public override IColumnInfo[] GetProcedures(string catalog, string schema, string table, string column) {
			// The column argument is not forwarded here; null is passed to v in its place.
			IColumnInfo[] result = this.v.GetProcedures(catalog, schema, table, null);
			return result;
		}
		public override IForeignKeyInfo[] GetViews(string catalog, string schema, string table, int kind) {
			IForeignKeyInfo[] result = this.v.GetViews(catalog, schema, table, kind);
			return result;
		}
		public override IIndexEntry[] GetSequences(string catalog, string schema, string table) {
			IIndexEntry[] result = this.v.GetSequences(catalog, schema, table);
			return result;
		}
		public override IProcedureInfo[] GetTriggers(string catalog, string schema, string name) {
			IProcedureInfo[] result = this.v.GetTriggers(catalog, schema, name);
			return result;
		}
		public override IProcedureParameter[] GetRoutines(string catalog, string schema, string name) {
			IProcedureParameter[] result = this.v.GetRoutines(catalog, schema, name);
			return result;
		}
		public override IRemoteHandle GetSchemaInfo(IResultCursor cursor) {
			IRemoteHandle result = this.v.GetSchemaInfo(cursor);
			return result;
		}
		public override DataReader GetQueryPlan(IResultCursor cursor, ExecutionContext context, int options) {
			DataReader result = this.v.GetQueryPlan(cursor, context, options);
			return result;
		}
		public override string GetSourceName() {
			string name = "CSV";
			return name;
		}
		protected internal override string GetColumnNames(SyncHashtable<string, string> properties) {
			// The column-name, reader, writer and default-value hooks all return null for this
			// source, so base logic that calls them gets no value back.
			string result = null;
			return result;
		}
		protected internal override ConnectionProvider CreateReader(string first, string second, SyncHashtable<string, string> properties) {
			ConnectionProvider result = null;
			return result;
		}
		protected internal override SchemaRenamingRewriter CreateWriter() {
			SchemaRenamingRewriter result = null;
			return result;
		}
		public override object GetDefaultValue(object value, int type, int size) {
			object result = null;
			return result;
		}
		public override void Connect() {
			this.v.Connect();
		}
		public override void Disconnect() {
			this.v.Disconnect();
		}
		public override TableAlterResult CreateCursor(DataReader reader, TableInfo table, SyncOptions options) {
			TableAlterResult result;
			// The first call builds a GDt bound to this source and stores it in q; every later
			// call reuses that same instance.
			bool exists = !(this.q == null);
			if (!exists) {
				this.q = new GDt(this);
			}

			result = this.q.lJ(reader, table, options);
			return result;
		}
		/// <summary>
		/// Runs once, before the class is first used, so the key fields are set before any instance
		/// code reads them.
		/// </summary>
		static CsvDataSource() {
			CsvDataSource.PreferredDateFormatsKey = "preferreddateformats";
			CsvDataSource.FilenameKey = "filename";
			CsvDataSource.ConnectionKey = "_connection";
			CsvDataSource.DelimiterKey = "delimiter";
			CsvDataSource.OutputBomKey = "outputbom";
		}
	}
}
