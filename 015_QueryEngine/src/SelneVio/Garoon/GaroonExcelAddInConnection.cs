/*
 * A connection class that reports the provider's display name and version, builds its native
 * connection lazily from the ConnectionParams given at construction, and reshapes schema
 * collections for callers. DataConnection creates the native connection on first access.
 * CreateStatement and GetStatementFactory go through DataConnection, so the first statement forces
 * initialization. GetSchema turns TABLES, VIEWS and COLUMNS results into fixed column sets and
 * passes any other collection through unchanged.
 */
using System;

using System.Data;

using QueryEngine;

namespace SelneVio.Garoon {
	public class GaroonExcelAddInConnection : ProviderConnectionBase {

		private const int METADATA_CALL_INFO = 5;

		private const string TABLE_TABLE_NAME = "TableName";

		private const string COL_COLUMNNAME = "ColumnName";

		private const string COL_ISKEY = "IsKey";

		private const string COL_COLUMNSIZE = "ColumnSize";

		private const string COL_DATATYPE = "DataType";

		private const string COL_ISREADONLY = "IsReadOnly";

		private const string COL_DESCRIPTION = "Description";



		/// <summary>
		/// Taken from the native connection once and kept for the life of this object; a later
		/// Initialize replaces conn but not this factory.
		/// </summary>
		private IColumnBinder _statementFactory;
		private ConnectionParams _connParams;

		internal GaroonConnectionStringBuilder connStringBuilder = null;

		/// <summary>
		/// Only stores the parameters; no native connection exists until DataConnection or
		/// Initialize is used.
		/// </summary>
		public GaroonExcelAddInConnection(ConnectionParams connParams)
			: base() {
			_connParams = connParams;
			_connectionString = "";
		}

		public override String DataSource { 
			get { return ProviderDefaults.ProductDisplayName; }
		}

		public override String ServerVersion { 
			get { return ProviderDefaults.ProductVersion; }
		}


		/// <summary>
		/// Creates the native connection through Initialize the first time it is read while conn is
		/// null.
		/// </summary>
		internal override ConnectionBase DataConnection {
			get {
				if ( ( conn == null ) ) {
					Initialize();
				}
				return conn;
            }
		}

		internal override System.Data.Common.DbConnectionStringBuilder ConnString {
			get {
				if ((connStringBuilder == null)) {
					connStringBuilder = new GaroonConnectionStringBuilder();
				}
				return connStringBuilder;
            }
		}

		/// <summary>
		/// For TABLES and VIEWS the restrictions argument is not used; the TABLES collection is
		/// queried with only the fourth restriction set, to "BASE TABLE" or "VIEW". Columns added
		/// by name alone are string-typed, so only IsKey and IsReadOnly are Boolean.
		/// </summary>
		internal DataTable GetSchema(String collection, String[] restrictions) {
			DataTable schema = new DataTable();

			if ((StringHelper.EqualsIgnoreCase(collection, "TABLES") || StringHelper.EqualsIgnoreCase(collection, "VIEWS"))) {
				String type = StringHelper.EqualsIgnoreCase(collection, "TABLES") ? "BASE TABLE" : "VIEW";
				DataTable data = GetSchemaCollection("TABLES", new String[] { null, null, null, type });
				schema.Columns.Add(TABLE_TABLE_NAME);
				schema.Columns.Add("TABLE_NAME");
				schema.Columns.Add("TABLE_CATALOG");
				schema.Columns.Add("TABLE_SCHEMA");

				foreach (DataRow dataRow in data.Rows) {
					DataRow row = schema.NewRow();
					// TableName and TABLE_NAME carry the same value.
					row[TABLE_TABLE_NAME] = dataRow["TABLE_NAME"];
					row["TABLE_NAME"] = dataRow["TABLE_NAME"];
					row["TABLE_CATALOG"] = dataRow["TABLE_CATALOG"];
					row["TABLE_SCHEMA"] = dataRow["TABLE_SCHEMA"];
					schema.Rows.Add(row);
				}
			} else if (StringHelper.EqualsIgnoreCase(collection, "COLUMNS")) {
				DataTable data = GetSchemaCollection(collection, restrictions);
				schema.Columns.Add(COL_COLUMNNAME);
				schema.Columns.Add(COL_ISKEY, Type.GetType("System.Boolean"));
				schema.Columns.Add(COL_COLUMNSIZE);
				schema.Columns.Add(COL_DATATYPE);
				schema.Columns.Add(COL_ISREADONLY, Type.GetType("System.Boolean"));
				schema.Columns.Add(COL_DESCRIPTION);

				foreach (DataRow dataRow in data.Rows) {
					DataRow row = schema.NewRow();
					row[COL_COLUMNNAME] = dataRow["COLUMN_NAME"];
					row[COL_ISKEY] = dataRow["IS_KEY"];
					// ColumnSize is filled from CHARACTER_MAXIMUM_LENGTH.
					row[COL_COLUMNSIZE] = dataRow["CHARACTER_MAXIMUM_LENGTH"];
					row[COL_DATATYPE] = dataRow["DATA_TYPE"];
					row[COL_ISREADONLY] = dataRow["IS_READONLY"];
					row[COL_DESCRIPTION] = dataRow["COLUMN_COMMENT"];
					schema.Rows.Add(row);
				}
			} else {
				// The collection is returned exactly as GetSchemaCollection built it.
				schema = GetSchemaCollection(collection, restrictions);
			}
			return schema;
		}

		internal CommandBase CreateStatement(int commandType, String sql) {
			// Going through DataConnection means the first call initializes the native connection.
			return GetStatementFactory().BindColumn(DataConnection, commandType, sql);
		}

		internal void Initialize() {
			// Each call assigns a new NativeConnection tagged with ClientName and applies the
			// stored parameters, replacing any existing conn.
			conn = new NativeConnection(ProviderDefaults.ClientName);
			conn.ApplyParameters(_connParams);
		}

		private IResultSet ExecuteMetaQuery(String query, String paramName, String paramValue) {
			CommandBase stmt = CreateStatement(1, query);
			if (!(string.IsNullOrEmpty(paramName) && !string.IsNullOrEmpty(paramValue))) {
				ParameterList paramsList = new ParameterList();
				paramsList.Add(new QueryParameter2(paramName, paramValue));
				stmt.SetParameters(paramsList);
			}
			return stmt.ExecuteReader(stmt.GetCommandText());
		}

		private IColumnBinder GetStatementFactory() {
			if ((_statementFactory == null)) {
				_statementFactory = DataConnection.GetStatementFactory();
			}
			return _statementFactory;
		}
	}
}
