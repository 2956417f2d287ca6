/*
 * Builds an EF Core scaffolding DatabaseModel by reading schema metadata over a DbConnection that
 * a subclass supplies through CreateConnection. Create resets the per-call Model and opens the
 * connection if needed. It then loads matching tables from GetSchema("Tables") and, for each one,
 * reads columns, primary key and indexes from the sys_tablecolumns and sys_indexes views. Only
 * after every table is loaded does it read sys_foreignkeys for each table, since foreign keys
 * resolve their principal tables and columns from the finished Model. All view queries go through
 * CreateViewCommand, which turns a name-to-value filter map into a parameterised WHERE clause.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.EntityFrameworkCore.Storage;
using DbLoggerCategory = Microsoft.EntityFrameworkCore.DbLoggerCategory;

namespace Dto.TypeMappings {
	///<summary> A class for reverse engineering the database.</summary>
	public abstract class DiagnosticsLoggerBase : DatabaseModelFactory {
		/// <summary>
		/// Set by Create for the duration of one call and read by every loader; Reset clears it to
		/// null first.
		/// </summary>
		protected DbConnection Connection;
		/// <summary>
		/// Replaced with a fresh DatabaseModel on each Create, filled by the loaders and returned
		/// to the caller.
		/// </summary>
		protected DatabaseModel Model;
		private readonly IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger;

		///<summary> Create a new DbConnection object.</summary>
		///<param name="connectionString">Connection string</param>
		protected abstract DbConnection CreateConnection(string connectionString);
		
	/// <summary>
	/// Null when the parameterless constructor was used.
	/// </summary>
	public IDiagnosticsLogger<DbLoggerCategory.Scaffolding> GetLogger() => logger;
		/// <summary>
		/// Create a new instance of <see cref="DiagnosticsLoggerBase"/>.
		/// </summary>
		public DiagnosticsLoggerBase()
			: this(null) {
		}
		/// <summary>
		/// Create a new instance of <see cref="DiagnosticsLoggerBase"/>.
		/// </summary>
		/// <param name="logger">A logger to write information about reverse engineering to.</param>
		public DiagnosticsLoggerBase(IDiagnosticsLogger<DbLoggerCategory.Scaffolding>? logger) {
			this.logger = logger;
		}
		///<summary> Create a DatabaseModel instance describing the schema of the database matching the connection string.</summary>
		///<param name="connectionString">Connection string</param>
		///<param name="options">Options for the factory.</param>
		///<returns> A database schema model.</returns>
		public override DatabaseModel Create(string connectionString, DatabaseModelFactoryOptions options) {
			// The connection is created here and disposed once the model has been built, so the
			// caller never holds it.
			using var connection = this.CreateConnection(connectionString);
			return this.Create(connection, options);
		}
		///<summary> Create a DatabaseModel instance describing the schema of the database matching the connection string.</summary>
		///<param name="connection">Connection instance</param>
		///<param name="options">Options for the factory.</param>
		///<returns> A database schema model.</returns>
		public override DatabaseModel Create(DbConnection connection, DatabaseModelFactoryOptions options) {
			// Reset must run first so that a repeated Create starts from an empty model instead of
			// adding to the previous call's tables.
			this.Reset();
			Connection = connection;
			// Records whether the caller handed over an open connection; only a connection opened
			// here is closed again in the finally block, leaving the caller's connection state as
			// it was.
			var b = Connection.State == ConnectionState.Open;
			if (!b) {
				Connection.Open();
			}
			try {
				Model.DatabaseName = Connection.Database;
				// With no schemas given, one pass loads tables from every schema, filtered by name
				// alone; otherwise there is one pass per schema.
				if (options.Schemas == null || options.Schemas.Count() == 0) {
					this.LoadTables(null, options.Tables);
				}
				else {
					foreach (var c in options.Schemas) {
						this.LoadTables(c, options.Tables);
					}
				}
				// Foreign keys are loaded in a second loop after all tables exist, because
				// LoadForeignKeys looks principal tables up in Model.Tables and skips references
				// to tables not yet added.
				foreach (var d in Model.Tables) {
					this.LoadForeignKeys(d);
				}
				return Model;
			}
			finally {
				if (!b) {
					Connection.Close();
				}
			}
		}
		private void Reset() {
			Connection = null;
			Model = new DatabaseModel();
		}
		private void LoadTables(string? schema, IEnumerable<string> tables) {
			// The restriction array leaves the first position null and puts the schema, possibly
			// null, in the second; a null entry places no restriction on that position.
			var dataTable = Connection.GetSchema("Tables", [null, schema]);
			for (var rowIndex = 0; rowIndex < dataTable.Rows.Count; rowIndex++) {
				var row = dataTable.Rows[rowIndex];
				var tableName = Convert.ToString(row["TABLE_NAME"]);
				var tableSchema = Convert.ToString(row["TABLE_SCHEMA"]);
				// Rows are still filtered here: with no schema only the table name must appear in
				// tables, otherwise the schema must also match ignoring case.
				if (schema == null) {
					if (!CaseInsensitiveMatcher.ContainsIgnoreCase(tables, tableName)) {
						continue;
					}
				}
				else if (!schema.Equals(tableSchema, StringComparison.OrdinalIgnoreCase)
				         || !CaseInsensitiveMatcher.ContainsIgnoreCase(tables, tableName)) {
					continue;
				}
				var databaseTable = new DatabaseTable {
					Database = Model,
					Schema = Convert.ToString(row["TABLE_SCHEMA"]),
					Name = tableName
				};
				Model.Tables.Add(databaseTable);
				// Columns and indexes are read right away, so every table is complete before the
				// foreign key pass.
				this.LoadColumnsAndIndexes(databaseTable);
			}
		}

		private void LoadColumnsAndIndexes(DatabaseTable b) {
			
			// The table's schema and name become equality filters on the metadata views; a null or
			// empty schema adds no condition (see CreateViewCommand).
			var filters = new Dictionary<string, string>();
			filters["SchemaName"] = b.Schema;
			filters["TableName"] = b.Name;
			
			using (var cmd = this.CreateViewCommand("sys_tablecolumns", filters))
			using (var reader = cmd.ExecuteReader()) {
				while (reader.Read()) {
					{
						// IsNullable defaults to true when the view returns DBNull or a non-bool,
						// while the flags read below default to false.
						var column = new DatabaseColumn {
							Table = b,
							Name = reader.GetString(reader.GetOrdinal("ColumnName")),
							StoreType = this.GetStoreType(reader),
							IsNullable = ToBoolean(reader.GetValue(reader.GetOrdinal("IsNullable")), true
							)
						};
						var isKey = ToBoolean(reader.GetValue(reader.GetOrdinal("IsKey")));
						var isGenerated = ToBoolean(
							reader.GetValue(reader.GetOrdinal("IsGeneratedColumn")));
						var isReadonly = ToBoolean(
							reader.GetValue(reader.GetOrdinal("IsReadOnly")));
						// Generated or read-only columns get OnAdd when they are key columns and
						// OnAddOrUpdate otherwise; all other columns get Never.
						if (isGenerated || isReadonly) {
							if (isKey) {
								column.ValueGenerated = ValueGenerated.OnAdd;
							}
							else {
								column.ValueGenerated = ValueGenerated.OnAddOrUpdate;
							}
						}
						else {
							column.ValueGenerated = ValueGenerated.Never;
						}
						b.Columns.Add(column);
						if (isKey) {
							// The primary key is created on the first key column seen and named
							// after the table, e.g. table Orders gives Orders_PRIMARYKEY; later
							// key columns join it in row order.
							if (b.PrimaryKey == null) {
								var primaryKeyName = b.Name + "_PRIMARYKEY";
								var primaryKey = new DatabasePrimaryKey {
									Name = primaryKeyName, 
									Table = b, 
								};
								b.PrimaryKey = primaryKey;
							}
							b.PrimaryKey.Columns.Add(column);
						}
					}
				}
			}
			
			using (var cmd2 = this.CreateViewCommand("sys_indexes", filters))
			using (var reader2 = cmd2.ExecuteReader()) {
				while (reader2.Read()) {
					var isUnique = reader2.GetBoolean(reader2.GetOrdinal("IsUnique"));
					var indexName = reader2.GetString(reader2.GetOrdinal("IndexName"));
					var columnName = reader2.GetString(reader2.GetOrdinal("ColumnName"));
					// Column names are matched exactly first, then ignoring case; an index row
					// whose column is not in the table is dropped.
					var databaseColumn = b.Columns.FirstOrDefault(column => column.Name == columnName) ??
					                     b.Columns.FirstOrDefault(column => String.Equals(column.Name, columnName, StringComparison.OrdinalIgnoreCase));
					if (databaseColumn != null) {
						// Rows sharing an index name build one index, and IsUnique is taken from
						// the first row with that name.
						var index = b.Indexes.FirstOrDefault(index => index.Name == indexName) ??
						            b.Indexes.FirstOrDefault(index => String.Equals(index.Name, indexName, StringComparison.OrdinalIgnoreCase));
						if (index == null) {
							index = new DatabaseIndex();
							index.Table = b;
							index.Name = indexName;
							index.IsUnique = isUnique;
							index.Columns.Add(databaseColumn);
							b.Indexes.Add(index);
						}
						else {
							index.Columns.Add(databaseColumn);
						}
					}
				}
			}
		}
		
		
		private void LoadForeignKeys(DatabaseTable b) {
			
			var filters = new Dictionary<string, string>();
			filters["SchemaName"] = b.Schema;
			filters["TableName"] =  b.Name;
			
			using var cmd = this.CreateViewCommand("sys_foreignkeys", filters);
			using var reader = cmd.ExecuteReader();
			while (reader.Read()) {
				var columnName = reader.GetString(reader.GetOrdinal("ColumnName"));
				var referencedSchemaName = reader.GetString(reader.GetOrdinal("ReferencedSchemaName"));
				var referencedTableName = reader.GetString(reader.GetOrdinal("ReferencedTableName"));
				var referencedColumnName = reader.GetString(reader.GetOrdinal("ReferencedColumnName"));
				// The principal table must already be in Model (exact match first, then ignoring
				// case); rows referencing tables outside the loaded set are skipped.
				var referencedTable = Model.Tables.FirstOrDefault(table => table.Schema == referencedSchemaName && table.Name == referencedTableName)
				                      ?? Model.Tables.FirstOrDefault(table => String.Equals(table.Schema, referencedSchemaName, StringComparison.OrdinalIgnoreCase)
				                                                          && String.Equals(table.Name, referencedTableName, StringComparison.OrdinalIgnoreCase));
				if (referencedTable != null) {
					var referencedColumn = referencedTable.Columns.FirstOrDefault(column => column.Name == referencedColumnName)
					                       ?? referencedTable.Columns.FirstOrDefault(column => String.Equals(column.Name, referencedColumnName, StringComparison.OrdinalIgnoreCase));
					var column = b.Columns.FirstOrDefault(column => column.Name == columnName)
					             ?? b.Columns.FirstOrDefault(column => String.Equals(column.Name, columnName, StringComparison.OrdinalIgnoreCase));
					// Rows sharing a ForeignKeyName add their columns to one foreign key in row
					// order.
					if (column != null && referencedColumn != null) {
						var foreignKeyName = reader.GetString(reader.GetOrdinal("ForeignKeyName"));
						// An existing key is reused only when both the name and the principal
						// table object match.
						var foreignKey = b.ForeignKeys.FirstOrDefault(x => x.Name == foreignKeyName && x.PrincipalTable == referencedTable);
						if (foreignKey == null) {
							foreignKey = new DatabaseForeignKey();
							foreignKey.Table = b;
							foreignKey.PrincipalTable = referencedTable;
							foreignKey.Name = foreignKeyName;
							b.ForeignKeys.Add(foreignKey);
						}
						// Columns and PrincipalColumns are appended together, so position i in one
						// pairs with position i in the other.
						foreignKey.Columns.Add(column);
						foreignKey.PrincipalColumns.Add(referencedColumn);
					}
				}
			}
		}
		
		private DbCommand CreateViewCommand(string viewName, Dictionary<string, string> filters) {
			var cmd = Connection.CreateCommand();
			var cmdBuilder = new StringBuilder();
			cmdBuilder.Append("SELECT * FROM ").Append(viewName);
			var i = 0;
			var first = true;
			foreach (var key in filters.Keys) {
				var keyName = key;
				var val = filters[key];
				// Null or empty values add neither a condition nor a parameter, but they still
				// advance i, so the AND check counts positions among all keys.
				if (String.IsNullOrEmpty(val)) {
					i++;
					continue;
				}
				if (first) {
					cmdBuilder.Append(" WHERE ");
					first = false;
				}
				cmdBuilder.Append(keyName).Append(" = ").Append("@").Append(keyName);
				if (i + 1 < filters.Keys.Count) {
					cmdBuilder.Append( " AND ");
				}
				var parameter = cmd.CreateParameter();
				parameter.ParameterName = keyName;
				parameter.Value = val;
				cmd.Parameters.Add(parameter);
				i++;
			}
			cmd.CommandText = cmdBuilder.ToString();
			cmd.CommandType = CommandType.Text;
			return cmd;
		}
		
		/// <summary>
		/// Only a boxed bool is returned as itself; DBNull or any other type, such as an integer 1,
		/// yields defaultValue.
		/// </summary>
		private bool ToBoolean(object value, bool defaultValue = false) {
			if (value != DBNull.Value && value is bool) {
				return (bool)value;
			}
			return defaultValue;
		}

		private string GetStoreType(DbDataReader reader) {
			var dataTypeName = reader.GetString(reader.GetOrdinal("DataTypeName"));
			var dataType = reader.GetInt32(reader.GetOrdinal("DataType"));
			// Type codes 7 and 21 get precision and scale appended, codes 1 and 16 get a length,
			// and any other code keeps the bare DataTypeName. For example, name N with code 7,
			// precision 18 and a DBNull scale becomes N(18, 0), and name N with code 16 and Length
			// 50 becomes N(50).
			switch (dataType) {
				case 7:
				case 21: {
					// Precision is read with GetString and inserted as text; a DBNull scale is
					// written as 0.
					var numericPrecision = reader.GetString(reader.GetOrdinal("NumericPrecision"));
					var numericScale = reader.GetValue(reader.GetOrdinal("NumericScale"));
					dataTypeName =
						string.Format("{0}({1}, {2})", dataTypeName, numericPrecision, (numericScale is DBNull ? "0" : numericScale.ToString()));
					break;
				}
				case 1:
				case 16: {
					var length = reader.GetString(reader.GetOrdinal("Length"));
					dataTypeName = string.Format("{0}({1})", dataTypeName, length);
					break;
				}
			}
			return dataTypeName;
		}
	}
}
