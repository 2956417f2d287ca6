/*
 * Builds an EF Core scaffolding DatabaseModel from a live connection: table names come from the
 * provider's Tables schema collection, and columns, indexes and foreign keys come from SELECT
 * queries against sys_tablecolumns, sys_indexes and sys_foreignkeys. Create resets the Connection
 * and Model fields, opens the connection if it is closed, and loads each table's columns and
 * indexes as the table is found. Foreign keys load only after every table exists. The connection
 * is closed only if Create opened it. Subclasses supply the provider connection through
 * CreateConnection, and because one build's state lives in fields, concurrent Create calls on one
 * instance would share it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace Annotations {
	public abstract class RelationalDatabaseModelFactory : DatabaseModelFactory {
		protected DbConnection Connection;
		protected DatabaseModel Model;
		/// <summary>
		/// Null when the parameterless constructor is used.
		/// </summary>
		private readonly IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger;

		public RelationalDatabaseModelFactory () : this (null) {
		}

		public RelationalDatabaseModelFactory (IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger) {
			this.logger = logger;
		}

		public IDiagnosticsLogger<DbLoggerCategory.Scaffolding> GetLogger () {
			return logger;
		}

		/// <summary>
		/// The connection created here is disposed when this method returns, after the model is
		/// fully built.
		/// </summary>
		public override DatabaseModel Create (string connectionString, DatabaseModelFactoryOptions options) {
			using DbConnection connection = CreateConnection (connectionString);
			return Create (connection, options);
		}

		public override DatabaseModel Create (DbConnection connection, DatabaseModelFactoryOptions options) {
			Reset ();
			Connection = connection;
			// Records whether the caller passed an open connection, so that the finally block
			// closes only a connection opened here.
			bool wasOpened = Connection.State == ConnectionState.Open;
			if (!wasOpened)
				Connection.Open ();
			try {
				Model.DatabaseName = Connection.Database;
				// A null or empty schema list makes a single pass with a null schema restriction,
				// filtering by table name only.
				if (options.Schemas == null || options.Schemas.Count () == 0)
					LoadTables (null, options.Tables);
				else {
					foreach (string schema in options.Schemas)
						LoadTables (schema, options.Tables);
				}
				// Foreign keys wait until all schemas are loaded so that a principal table in any
				// loaded schema can be found; references to tables that were not loaded are
				// dropped.
				foreach (var t in Model.Tables)
					LoadForeignKeys (t);
			}
			finally {
				if (!wasOpened)
					Connection.Close ();
			}
			return Model;
		}

		protected abstract DbConnection CreateConnection (string connectionString);

		private void Reset () {
			Connection = null;
			Model = new DatabaseModel ();
		}

		/// <summary>
		/// A row is kept only when CaseInsensitiveLookup.ContainsIgnoreCase accepts its TABLE_NAME
		/// against tableName; when a schema is given, TABLE_SCHEMA must also equal it ignoring
		/// case, even though the schema was already passed as a GetSchema restriction.
		/// </summary>
		private void LoadTables (string schemaName, IEnumerable<string> tableName) {
			DataTable schemaTable = Connection.GetSchema ("Tables", new string[] { null, schemaName });
			for (int i = 0; i < schemaTable.Rows.Count; i++) {
				DataRow tableRow = schemaTable.Rows[i];
				string tableNameValue = Convert.ToString (tableRow["TABLE_NAME"]);
				string schemaNameValue = Convert.ToString (tableRow["TABLE_SCHEMA"]);
				if (schemaName == null) {
					if (!CaseInsensitiveLookup.ContainsIgnoreCase (tableName, tableNameValue))
						continue;
				} else {
					if (!schemaName.Equals (schemaNameValue, StringComparison.OrdinalIgnoreCase) || !CaseInsensitiveLookup.ContainsIgnoreCase (tableName, tableNameValue))
						continue;
				}
				DatabaseTable tableModel = new DatabaseTable () {
					Database = Model,
					Schema = Convert.ToString (tableRow["TABLE_SCHEMA"]),
					Name = tableNameValue
				};
				Model.Tables.Add (tableModel);
				// GetSchema returns a filled DataTable, so commands can run here for each table
				// without a reader still open over the table list.
				LoadColumnsAndIndexes (tableModel);
			}
		}

		private void LoadColumnsAndIndexes (DatabaseTable t) {
			Dictionary<string, string> parameters;
			DbCommand command;
			DbDataReader dataReader;

			parameters = new Dictionary<string, string> {
				{ "SchemaName", t.Schema },
				{ "TableName", t.Name },
			};
			command = this.CreateSelectCommand ("sys_tablecolumns", parameters);
			using (dataReader = command.ExecuteReader ()) {
				while (dataReader.Read ()) {
					DatabaseColumn column = new DatabaseColumn () {
						Table = t,
						Name = dataReader.GetString (dataReader.GetOrdinal ("ColumnName")),
						StoreType = this.GetStoreType (dataReader),
						IsNullable = this.ToBoolean (dataReader.GetValue (dataReader.GetOrdinal ("IsNullable")), true),
					};
					// IsNullable defaults to true and these three flags default to false when the
					// reader gives DBNull or a non-bool value.
					bool isPrimaryKey = this.ToBoolean (dataReader.GetValue (dataReader.GetOrdinal ("IsKey")), false);
					bool isGeneratedValue = this.ToBoolean (dataReader.GetValue (dataReader.GetOrdinal ("IsGeneratedColumn")), false);
					bool isReadOnlyValue = this.ToBoolean (dataReader.GetValue (dataReader.GetOrdinal ("IsReadOnly")), false);
					// A generated or read-only key column becomes OnAdd, a generated or read-only
					// non-key column becomes OnAddOrUpdate, and every other column becomes Never;
					// for example, IsKey false with IsReadOnly true gives OnAddOrUpdate.
					if (isGeneratedValue || isReadOnlyValue) {
						if (isPrimaryKey)
							column.ValueGenerated = ValueGenerated.OnAdd;
						else
							column.ValueGenerated = ValueGenerated.OnAddOrUpdate;
					}
					else
						column.ValueGenerated = ValueGenerated.Never;
					t.Columns.Add (column);
					if (isPrimaryKey) {
						// The first key column creates the key, named after the table with
						// _PRIMARYKEY appended (Orders gives Orders_PRIMARYKEY); later key columns
						// join it in row order.
						if (t.PrimaryKey == null) {
							DatabasePrimaryKey primaryKey = new DatabasePrimaryKey () {
								Name = t.Name + "_PRIMARYKEY",
								Table = t,
							};
							t.PrimaryKey = primaryKey;
						}
						t.PrimaryKey.Columns.Add (column);
					}
				}
			}

			// Reuses the same schema and table filter for the index query; each row names one
			// index and one of its columns.
			command = CreateSelectCommand ("sys_indexes", parameters);
			using (dataReader = command.ExecuteReader ()) {
				while (dataReader.Read ()) {
					bool isUnique = dataReader.GetBoolean (dataReader.GetOrdinal ("IsUnique"));
					string indexName = dataReader.GetString (dataReader.GetOrdinal ("IndexName"));
					string columnName = dataReader.GetString (dataReader.GetOrdinal ("ColumnName"));
					// An exact name match is tried before a case-insensitive one, so when names
					// differ only in case the exact one wins; rows whose column was not loaded are
					// skipped.
					DatabaseColumn column = t.Columns.FirstOrDefault<DatabaseColumn> ((DatabaseColumn x) => x.Name == columnName)
						?? t.Columns.FirstOrDefault<DatabaseColumn> ((DatabaseColumn x) => x.Name.Equals (columnName, StringComparison.OrdinalIgnoreCase));
					if (column != null) {
						DatabaseIndex index = t.Indexes.FirstOrDefault<DatabaseIndex> ((DatabaseIndex x) => x.Name == indexName)
							?? t.Indexes.FirstOrDefault<DatabaseIndex> ((DatabaseIndex x) => x.Name.Equals (indexName, StringComparison.OrdinalIgnoreCase));
						// IsUnique is taken from the first row of an index; later rows only append
						// their column in row order.
						if (index == null) {
							index = new DatabaseIndex ();
							index.Table = t;
							index.Name = indexName;
							index.IsUnique = isUnique;
							index.Columns.Add (column);
							t.Indexes.Add (index);
						}
						else
							index.Columns.Add (column);
					}
				}
			}
		}

		private void LoadForeignKeys (DatabaseTable t) {
			Dictionary<string, string> parameters;
			DbCommand command;
			DbDataReader dataReader;

			parameters = new Dictionary<string, string> {
				{ "SchemaName", t.Schema },
				{ "TableName", t.Name },
			};
			command = this.CreateSelectCommand ("sys_foreignkeys", parameters);
			using (dataReader = command.ExecuteReader ()) {
				while (dataReader.Read ()) {
					string columnName = dataReader.GetString (dataReader.GetOrdinal ("ColumnName"));
					string referencedSchemaName = dataReader.GetString (dataReader.GetOrdinal ("ReferencedSchemaName"));
					string referencedTableName = dataReader.GetString (dataReader.GetOrdinal ("ReferencedTableName"));
					string referencedColumnName = dataReader.GetString (dataReader.GetOrdinal ("ReferencedColumnName"));
					// The principal table is searched in the whole model, trying an exact schema
					// and name match first and then one that ignores case.
					DatabaseTable referencedTable = Model.Tables.FirstOrDefault<DatabaseTable> ((DatabaseTable x) => x.Schema == referencedSchemaName && x.Name == referencedTableName)
						?? Model.Tables.FirstOrDefault<DatabaseTable> ((DatabaseTable x) => x.Schema.Equals (referencedSchemaName, StringComparison.OrdinalIgnoreCase) && x.Name.Equals (referencedTableName, StringComparison.OrdinalIgnoreCase));
					if (referencedTable != null) {
						DatabaseColumn referencedColumn = referencedTable.Columns.FirstOrDefault<DatabaseColumn> ((DatabaseColumn x) => x.Name == referencedColumnName)
							?? referencedTable.Columns.FirstOrDefault<DatabaseColumn> ((DatabaseColumn x) => x.Name.Equals (referencedColumnName, StringComparison.OrdinalIgnoreCase));
						DatabaseColumn column = t.Columns.FirstOrDefault<DatabaseColumn> ((DatabaseColumn x) => x.Name == columnName)
							?? t.Columns.FirstOrDefault<DatabaseColumn> ((DatabaseColumn x) => x.Name.Equals (columnName, StringComparison.OrdinalIgnoreCase));
						// Rows sharing a foreign key name add their columns to one key in row order. The row is skipped
						// unless both ends resolve to loaded columns.
						if (column != null && referencedColumn != null) {
							string foreignKeyName = dataReader.GetString (dataReader.GetOrdinal ("ForeignKeyName"));
							// A foreign key is identified by both its name and its principal
							// table, so the same name pointing at two tables yields two keys.
							var foreignKey = t.ForeignKeys.FirstOrDefault<DatabaseForeignKey> ((DatabaseForeignKey x) => x.Name == foreignKeyName && x.PrincipalTable == referencedTable);
							if (foreignKey == null) {
								foreignKey = new DatabaseForeignKey ();
								foreignKey.Table = t;
								foreignKey.PrincipalTable = referencedTable;
								foreignKey.Name = foreignKeyName;
								t.ForeignKeys.Add (foreignKey);
							}
							foreignKey.Columns.Add (column);
							foreignKey.PrincipalColumns.Add (referencedColumn);
						}
					}
				}
			}
		}

		private DbCommand CreateSelectCommand (string tableName, Dictionary<string, string> parameters) {
			DbCommand command = Connection.CreateCommand ();
			StringBuilder commandText = new StringBuilder ();
			commandText.Append ("SELECT * FROM ").Append (tableName);
			int i = 0;
			bool isFirst = true;
			foreach (string parameterName in parameters.Keys) {
				string key = parameterName;
				string parameterValue = parameters[parameterName];
				if (string.IsNullOrEmpty (parameterValue)) {
					i++;
					continue;
				}
				if (isFirst) {
					commandText.Append (" WHERE ");
					isFirst = false;
				}
				commandText.Append (key).Append (" = ").Append ("@").Append (key);
				// The decision to add AND uses the key's position, and i counts skipped keys as
				// well as used ones.
				if (i + 1 < parameters.Keys.Count)
					commandText.Append (" AND ");
				DbParameter parameter = command.CreateParameter ();
				parameter.ParameterName = key;
				parameter.Value = parameterValue;
				command.Parameters.Add (parameter);
				i++;
			}
			command.CommandText = commandText.ToString ();
			command.CommandType = CommandType.Text;
			return command;
		}

		/// <summary>
		/// Returns value only when the reader produced an actual bool; DBNull or any other type,
		/// such as an integer flag, gives defaultValue.
		/// </summary>
		private bool ToBoolean (object value, bool defaultValue) {
			if (value != DBNull.Value && value is bool)
				return (bool) value;
			return defaultValue;
		}

		/// <summary>
		/// Adds size details to DataTypeName according to the DataType code: codes 7 and 21 get
		/// (precision, scale) with a null scale written as 0, so precision 10 with no scale gives
		/// name(10, 0); codes 1 and 16 get (length); any other code keeps the bare name.
		/// NumericPrecision and Length are read with GetString, so those columns must come back as
		/// text.
		/// </summary>
		private string GetStoreType (DbDataReader dataReader) {
			string dataType = dataReader.GetString (dataReader.GetOrdinal ("DataTypeName"));
			int index = dataReader.GetInt32 (dataReader.GetOrdinal ("DataType"));
			switch (index) {
				case 7:
				case 21:
					string precision = dataReader.GetString (dataReader.GetOrdinal ("NumericPrecision"));
					object scale = dataReader.GetValue (dataReader.GetOrdinal ("NumericScale"));
					dataType = string.Format ("{0}({1}, {2})", dataType, precision, scale is DBNull ? "0" : scale.ToString ());
					break;
				case 1:
				case 16:
					string length = dataReader.GetString (dataReader.GetOrdinal ("Length"));
					dataType = string.Format ("{0}({1})", dataType, length);
					break;
			}
			return dataType;
		}
	}
}
