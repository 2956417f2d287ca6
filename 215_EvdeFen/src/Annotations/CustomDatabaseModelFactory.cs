/*
 * Builds an EF Core scaffolding DatabaseModel from catalog metadata read over an ADO.NET
 * connection that a subclass supplies through CreateConnection. Create resets the shared Model and
 * Connection fields and loads the requested tables with their columns, primary keys and indexes.
 * Only after every table is in Model does it resolve foreign keys, because a key can point at any
 * loaded table. Column, index and foreign-key data come from the views sys_tablecolumns,
 * sys_indexes and sys_foreignkeys, each queried through BuildCommand with SchemaName and TableName
 * filters. Both fields are instance state, so Create calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Microsoft.EntityFrameworkCore.Scaffolding;
using JsonMetaModel = Microsoft.EntityFrameworkCore.Scaffolding.Metadata;

namespace Annotations
{
    public abstract class CustomDatabaseModelFactory : DatabaseModelFactory
    {
        /// <summary>
        /// The connection for the current build, set by Create and read by every helper that
        /// queries metadata.
        /// </summary>
        protected DbConnection Connection;
        /// <summary>
        /// The model being filled. Each Create replaces it with a fresh instance, so a model
        /// returned earlier is not changed by later builds.
        /// </summary>
        protected JsonMetaModel.DatabaseModel Model;

        /// <summary>
        /// Called only by the connection-string overload of Create, which disposes the returned
        /// connection when the build ends.
        /// </summary>
        protected abstract DbConnection CreateConnection(string connectionString);

        public Microsoft.EntityFrameworkCore.Diagnostics.IDiagnosticsLogger<Microsoft.EntityFrameworkCore.DbLoggerCategory.Scaffolding> Logger { get; }

        /// <summary>
        /// Chains to the logger overload with null, so Logger is null for instances built this way.
        /// </summary>
        public CustomDatabaseModelFactory() : this(null) { }

        public CustomDatabaseModelFactory(Microsoft.EntityFrameworkCore.Diagnostics.IDiagnosticsLogger<Microsoft.EntityFrameworkCore.DbLoggerCategory.Scaffolding> logger)
        {
            this.Logger = logger;
        }

        /// <summary>
        /// Owns the connection it creates: the using block disposes it after the model is built,
        /// even if loading throws.
        /// </summary>
        public override JsonMetaModel.DatabaseModel Create(string connectionString, DatabaseModelFactoryOptions options)
        {
            using (DbConnection connection = this.CreateConnection(connectionString))
            {
                return this.Create(connection, options);
            }
        }

        /// <summary>
        /// Works with a connection the caller owns. It opens the connection only if it was not
        /// already open, and the finally block closes it only in that case, so a connection passed
        /// in open stays open.
        /// </summary>
        public override JsonMetaModel.DatabaseModel Create(DbConnection connection, DatabaseModelFactoryOptions options)
        {
            // Clearing state first keeps tables from a previous Create out of this model.
            this.InitializeDatabaseModel();

            this.Connection = connection;

            bool isConnectionOpen = this.Connection.State == ConnectionState.Open;
            if (!isConnectionOpen)
            {
                this.Connection.Open();
            }

            try
            {
                this.Model.DatabaseName = this.Connection.Database;

                // When no schemas are given, a single pass with a null schema leaves the GetSchema
                // restriction open across schemas, and only table names filter the result.
                if (null != options.Schemas && options.Schemas.Count() > 0)
                {
                    foreach (string schema in options.Schemas)
                    {
                        this.LoadTables(schema, options.Tables);
                    }
                }
                else
                {
                    this.LoadTables(null, options.Tables);
                }

                // Relationships are loaded in a second pass because LoadRelationship looks up
                // principal tables in Model, which must already hold every selected table.
                foreach (JsonMetaModel.DatabaseTable item in this.Model.Tables)
                {
                    this.LoadRelationship(item);
                }

                return Model;
            }
            finally
            {
                if (!isConnectionOpen)
                {
                    this.Connection.Close();
                }
            }
        }

        private void InitializeDatabaseModel()
        {
            this.Connection = null;
            this.Model = new JsonMetaModel.DatabaseModel();
        }

        /// <summary>
        /// Lists tables through the ADO.NET GetSchema "Tables" collection, restricted by schema
        /// when one is given. A row is kept only if its name passes ContainsIgnoreCase against
        /// tableNames and, for a named schema, its TABLE_SCHEMA matches ignoring case. Each kept
        /// table is added to Model and its columns are loaded at once.
        /// </summary>
        private void LoadTables(string schemaName, IEnumerable<string> tableNames)
        {
            DataTable dataTable = this.Connection.GetSchema("Tables", new[] { null, schemaName });

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow row = dataTable.Rows[i];

                var tableName = Convert.ToString(row["TABLE_NAME"]);
                var tableSchema = Convert.ToString(row["TABLE_SCHEMA"]);

                if (null == schemaName)
                {
                    if (!CaseInsensitiveLookup.ContainsIgnoreCase(tableNames, tableName))
                        continue;
                }
                else
                {
                    if (!schemaName.Equals(tableSchema, StringComparison.OrdinalIgnoreCase)
                        || !CaseInsensitiveLookup.ContainsIgnoreCase(tableNames, tableName))
                        continue;
                }

                JsonMetaModel.DatabaseTable table = new JsonMetaModel.DatabaseTable
                {
                    Database = this.Model,
                    Schema = Convert.ToString(row["TABLE_SCHEMA"]),
                    Name = tableName
                };

                this.Model.Tables.Add(table);

                this.LoadColumn(table);
            }
        }

        /// <summary>
        /// Reads the table's columns from sys_tablecolumns, then its indexes from sys_indexes.
        /// Indexes come second because each index row is attached to a column that is already in
        /// table.Columns.
        /// </summary>
        private void LoadColumn(JsonMetaModel.DatabaseTable table)
        {
            // BuildCommand turns these entries into WHERE filters and leaves out any entry whose
            // value is null or empty.
            Dictionary<string, string> dictionary = new Dictionary<string, string>
            {
                ["SchemaName"] = table.Schema,
                ["TableName"] = table.Name
            };

            using (DbDataReader reader = this.BuildCommand("sys_tablecolumns", dictionary).ExecuteReader())
            {
                while (reader.Read())
                {
                    // IsNullable falls back to true when the view returns DBNull or a non-bool
                    // value, while the key and generated flags below fall back to false.
                    JsonMetaModel.DatabaseColumn column = new JsonMetaModel.DatabaseColumn
                    {
                        Table = table,
                        Name = reader.GetString(reader.GetOrdinal("ColumnName")),
                        StoreType = this.ReadSQLDataType(reader),
                        IsNullable = this.ReadBoolData(reader.GetValue(reader.GetOrdinal("IsNullable")), true)
                    };

                    bool isKey = this.ReadBoolData(reader.GetValue(reader.GetOrdinal("IsKey")), false);
                    bool isComputed = this.ReadBoolData(reader.GetValue(reader.GetOrdinal("IsGeneratedColumn")), false);
                    bool isReadOnly = this.ReadBoolData(reader.GetValue(reader.GetOrdinal("IsReadOnly")), false);

                    // Computed or read-only columns count as store-generated: a key column on
                    // insert only (OnAdd), any other column on insert and update (OnAddOrUpdate).
                    // For example, a read-only non-key column gets OnAddOrUpdate.
                    if (isComputed || isReadOnly)
                    {
                        column.ValueGenerated = isKey ? Microsoft.EntityFrameworkCore.Metadata.ValueGenerated.OnAdd : Microsoft.EntityFrameworkCore.Metadata.ValueGenerated.OnAddOrUpdate;
                    }
                    else
                    {
                        column.ValueGenerated = Microsoft.EntityFrameworkCore.Metadata.ValueGenerated.Never;
                    }

                    table.Columns.Add(column);

                    if (isKey)
                    {
                        // The first key column creates the primary key, named after the table, for
                        // example Orders_PRIMARYKEY. Later key columns join it in row order, which
                        // builds composite keys.
                        if (null == table.PrimaryKey)
                        {
                            table.PrimaryKey = new JsonMetaModel.DatabasePrimaryKey
                            {
                                Name = table.Name + "_PRIMARYKEY",
                                Table = table,
                            };
                        }

                        table.PrimaryKey.Columns.Add(column);
                    }
                }
            }

            // Each sys_indexes row pairs one index with one column, and rows with the same index
            // name add their columns to that index in row order.
            using (DbDataReader reader = this.BuildCommand("sys_indexes", dictionary).ExecuteReader())
            {
                while (reader.Read())
                {
                    bool isUnique = reader.GetBoolean(reader.GetOrdinal("IsUnique"));
                    var nameIndex = reader.GetString(reader.GetOrdinal("IndexName"));
                    var nameColumn = reader.GetString(reader.GetOrdinal("ColumnName"));

                    // An exact name match is tried before a case-insensitive one, so the exact
                    // match wins when two names differ only by case.
                    JsonMetaModel.DatabaseColumn column = table.Columns.FirstOrDefault(c => c.Name == nameColumn) ??
                        table.Columns.FirstOrDefault(c => c.Name.Equals(nameColumn, StringComparison.OrdinalIgnoreCase));

                    // Rows naming a column that sys_tablecolumns did not return are skipped.
                    if (null == column)
                        continue;

                    JsonMetaModel.DatabaseIndex index = table.Indexes.FirstOrDefault(i => i.Name == nameIndex) ??
                        table.Indexes.FirstOrDefault(i => i.Name.Equals(nameIndex, StringComparison.OrdinalIgnoreCase));

                    if (null == index)
                    {
                        // IsUnique is taken from the first row of each index; later rows for the
                        // same index do not change it.
                        index = new JsonMetaModel.DatabaseIndex()
                        {
                            Table = table,
                            Name = nameIndex,
                            IsUnique = isUnique
                        };

                        index.Columns.Add(column);

                        table.Indexes.Add(index);
                    }
                    else
                    {
                        index.Columns.Add(column);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the table's sys_foreignkeys rows, one per column pair, and groups them into
        /// foreign keys by name and principal table.
        /// </summary>
        private void LoadRelationship(JsonMetaModel.DatabaseTable table)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>
            {
                ["SchemaName"] = table.Schema,
                ["TableName"] = table.Name
            };

            using (DbDataReader reader = this.BuildCommand("sys_foreignkeys", dictionary).ExecuteReader())
            {
                while (reader.Read())
                {
                    var nameColumn = reader.GetString(reader.GetOrdinal("ColumnName"));
                    var nameSchema = reader.GetString(reader.GetOrdinal("ReferencedSchemaName"));
                    var nameTable = reader.GetString(reader.GetOrdinal("ReferencedTableName"));
                    var nameTarget = reader.GetString(reader.GetOrdinal("ReferencedColumnName"));

                    // Principal tables are looked up only among tables already in Model, so a key
                    // pointing at a table outside the selected schemas or table names is skipped.
                    JsonMetaModel.DatabaseTable principalTable = this.Model.Tables.FirstOrDefault(t => t.Schema == nameSchema && t.Name == nameTable) ??
                     this.Model.Tables.FirstOrDefault(t => t.Schema.Equals(nameSchema, StringComparison.OrdinalIgnoreCase) && t.Name.Equals(nameTable, StringComparison.OrdinalIgnoreCase));

                    if (null == principalTable)
                        continue;

                    JsonMetaModel.DatabaseColumn principalColumn = principalTable.Columns.FirstOrDefault(c => c.Name == nameTarget) ??
                        principalTable.Columns.FirstOrDefault(c => c.Name.Equals(nameTarget, StringComparison.OrdinalIgnoreCase));

                    JsonMetaModel.DatabaseColumn column = table.Columns.FirstOrDefault(c => c.Name == nameColumn) ??
                        table.Columns.FirstOrDefault(c => c.Name.Equals(nameColumn, StringComparison.OrdinalIgnoreCase));

                    // Skipping both sides together keeps Columns and PrincipalColumns the same
                    // length, so the nth entries stay paired.
                    if (null == column || null == principalColumn)
                        continue;

                    // Rows sharing a foreign key name add their columns to one foreign key in row
                    // order.
                    string fkName = reader.GetString(reader.GetOrdinal("ForeignKeyName"));
                    // Matching on the principal table as well as the name keeps apart two
                    // same-named keys that point at different tables.
                    JsonMetaModel.DatabaseForeignKey fk = table.ForeignKeys.FirstOrDefault(f => f.Name == fkName && f.PrincipalTable == principalTable);
                    if (null == fk)
                    {
                        fk = new JsonMetaModel.DatabaseForeignKey();
                        fk.Table = table;
                        fk.PrincipalTable = principalTable;
                        fk.Name = fkName;
                        table.ForeignKeys.Add(fk);
                    }
                    fk.Columns.Add(column);
                    fk.PrincipalColumns.Add(principalColumn);
                }
            }
        }

        private DbCommand BuildCommand(string viewName, Dictionary<string, string> filter)
        {
            var cmd = this.Connection.CreateCommand();

            var textBuilder = new StringBuilder();
            textBuilder.Append("SELECT * FROM ").Append(viewName);

            int index = 0;
            bool firstWhere = true;
            foreach (var paramKey in filter.Keys)
            {
                string name = paramKey;

                string value = filter[paramKey];
                // Empty values still advance index, so the AND check below counts positions over
                // all keys.
                if (string.IsNullOrEmpty(value))
                {
                    index++;
                    continue;
                }

                if (firstWhere)
                {
                    textBuilder.Append(" WHERE ");
                    firstWhere = false;
                }

                textBuilder.Append(name)
                    .Append(" = ")
                    .Append("@")
                    .Append(name);

                // An AND is appended after a filter only when that filter is not at the last key
                // position.
                if (index + 1 < filter.Keys.Count)
                {
                    textBuilder.Append(" AND ");
                }

                // Values enter only as parameters; only the keys and viewName are concatenated
                // into the text.
                var cmdParam = cmd.CreateParameter();
                cmdParam.ParameterName = name;
                cmdParam.Value = value;
                cmd.Parameters.Add(cmdParam);
                index++;
            }

            cmd.CommandText = textBuilder.ToString();
            cmd.CommandType = CommandType.Text;
            return cmd;
        }

        /// <summary>
        /// Returns the value only when it is a boxed bool. DBNull and every other type, such as an
        /// integer 1, yield defaultTo.
        /// </summary>
        private bool ReadBoolData(object value, bool defaultTo)
        {
            if (value == System.DBNull.Value)
                return defaultTo;

            if (value is bool val)
            {
                return val;
            }

            return defaultTo;
        }

        /// <summary>
        /// Builds StoreType from DataTypeName. It appends precision and scale for DataType codes 7
        /// and 21 and a length for codes 1 and 16; any other code returns the bare name.
        /// </summary>
        private string ReadSQLDataType(DbDataReader reader)
        {
            var dataTypeName = reader.GetString(reader.GetOrdinal("DataTypeName"));

            var dataType = reader.GetInt32(reader.GetOrdinal("DataType"));
            switch (dataType)
            {
                case 7:
                case 21:
                    // Precision is read with GetString, so the view must return it as text, while
                    // a DBNull scale becomes 0. For example, decimal with precision "18" and a
                    // null scale gives decimal(18, 0).
                    var precision = reader.GetString(reader.GetOrdinal("NumericPrecision"));
                    var scale = reader.GetValue(reader.GetOrdinal("NumericScale"));
                    dataTypeName = string.Format("{0}({1}, {2})", dataTypeName, precision, scale is System.DBNull ? "0" : scale.ToString());
                    break;
                case 1:
                case 16:
                    // Length is also read as text, for example nvarchar with Length "50" gives
                    // nvarchar(50).
                    var charLength = reader.GetString(reader.GetOrdinal("Length"));
                    dataTypeName = string.Format("{0}({1})", dataTypeName, charLength);
                    break;
            }

            return dataTypeName;
        }
    }
}
