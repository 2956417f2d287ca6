/*
 * Builds an Entity Framework Core DatabaseModel for scaffolding by reading schema information
 * through a DbConnection. Create opens the connection if needed, resets the shared Model and loads
 * tables from the connection's Tables schema collection. It then loads each table's columns,
 * primary key and indexes by querying sys_tablecolumns and sys_indexes. Only after every table is
 * in the Model does a second pass read sys_foreignkeys, so a foreign key can point to any loaded
 * table. Subclasses supply the connection through CreateConnection.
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

namespace ScaffoldingBase
{
    /// <summary>
    /// Factory used to scaffold entity types and <see cref="DbContext" />.
    /// </summary>
    public abstract class DiagnosticsScaffoldingBase : DatabaseModelFactory
    {
        /// <summary>
        /// Connection and Model are shared by every loading method and are set afresh by each
        /// Create call; the loading methods rely on Create having set them first.
        /// </summary>
        protected DbConnection Connection;
        protected DatabaseModel Model;
        /// <summary>
        /// May be null when built with the parameterless constructor; this class only stores it and
        /// hands it out through GetLogger.
        /// </summary>
        private readonly IDiagnosticsLogger<DbLoggerCategory.Scaffolding> _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsScaffoldingBase" /> class.
        /// </summary>
        public DiagnosticsScaffoldingBase()
            : this(null) { }
        public DiagnosticsScaffoldingBase(IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger)
        {
            _logger = logger;
        }

        public IDiagnosticsLogger<DbLoggerCategory.Scaffolding> GetLogger()
        {
            return _logger;
        }

        /// <summary>
        /// Creates a database connection for the given <paramref name="connectionString" />.
        /// </summary>
        /// <param name="connectionString">The connection string to use.</param>
        /// <returns>The <see cref="DbConnection" />.</returns>
        protected abstract DbConnection CreateConnection(string connectionString);

        /// <summary>
        /// Creates a model using the given connection string and options.
        /// </summary>
        /// <param name="connectionString">The connection string to use.</param>
        /// <param name="options">The options for the model generation.</param>
        /// <returns>The <see cref="DatabaseModel" />.</returns>
        public override DatabaseModel Create(string connectionString, DatabaseModelFactoryOptions options)
        {
            // The connection made here is disposed when this method returns, after the overload
            // below has finished with it.
            using var connection = CreateConnection(connectionString);

            return Create(connection, options);
        }

        /// <summary>
        /// Creates a model using the given connection and options.
        /// </summary>
        /// <param name="connection">The connection to use.</param>
        /// <param name="options">The options for the model generation.</param>
        /// <returns>The <see cref="DatabaseModel" />.</returns>
        public override DatabaseModel Create(DbConnection connection, DatabaseModelFactoryOptions options)
        {
            // InitializeFactory must run first so that tables from an earlier Create call do not
            // carry over into this model.
            InitializeFactory();
            Connection = connection;
            // Remembers whether the caller had already opened the connection, so the finally block
            // closes it only if this method opened it.
            var previousConnectionState = Connection.State == ConnectionState.Open;
            if (!previousConnectionState)
            {
                Connection.Open();
            }
            try
            {
                Model.DatabaseName = Connection.Database;
                // A null or empty schema list loads tables from all schemas in one pass; otherwise
                // LoadTables runs once per listed schema, in list order.
                if (options.Schemas == null || options.Schemas.Count() == 0)
                {
                    LoadTables(null, options.Tables);
                }
                else
                {
                    foreach (var schema in options.Schemas)
                    {
                        LoadTables(schema, options.Tables);
                    }
                }
                // Foreign keys are loaded only after all tables exist, because a key's principal
                // table must already be in Model.Tables to be found.
                foreach (var table in Model.Tables)
                {
                    LoadIndexesAndConstraints(table);
                }
                return Model;
            }
            finally
            {
                if (!previousConnectionState)
                {
                    Connection.Close();
                }
            }
        }
        private void InitializeFactory()
        {
            Connection = null;
            Model = new DatabaseModel();
        }
        /// <summary>
        /// Passes schemaName as the second restriction value of the Tables collection, with null
        /// meaning no restriction. It then keeps only rows whose name is in tableFilter, and an
        /// empty filter keeps every table.
        /// </summary>
        private void LoadTables(string schemaName, IEnumerable<string> tableFilter)
        {
            var dataTable = Connection.GetSchema("Tables", new string[] { null, schemaName });
            for (var tableRowIndex = 0; tableRowIndex < dataTable.Rows.Count; tableRowIndex++)
            {
                var tableRow = dataTable.Rows[tableRowIndex];

                var tableName = Convert.ToString(tableRow["TABLE_NAME"]);
                var schema = Convert.ToString(tableRow["TABLE_SCHEMA"]);
                // When a schema is given, it is also compared with each row's TABLE_SCHEMA,
                // ignoring case, before the table filter applies.
                if (schemaName == null)
                {
                    if (tableFilter.Any() && !tableFilter.Contains(tableName))
                        continue;
                }
                else
                {
                    if (!schemaName.Equals(schema, StringComparison.OrdinalIgnoreCase)
                        || (tableFilter.Any() && !tableFilter.Contains(tableName)))
                        continue;
                }

                var table = new DatabaseTable
                {
                    Database = Model,
                    Schema = Convert.ToString(tableRow["TABLE_SCHEMA"]),
                    Name = tableName,
                };

                // Each table is added to the model before its columns are loaded; LoadColumns
                // fills in the columns, primary key and indexes in place.
                Model.Tables.Add(table);
                LoadColumns(table);
            }
        }

        private void LoadColumns(DatabaseTable table)
        {
            // Both queries filter by the table's schema and name; an empty schema drops that
            // condition, because CreateCommand skips empty values.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["SchemaName"] = table.Schema;
            parameters["TableName"] = table.Name;
            // Each sys_tablecolumns row becomes one column, in row order. When the value is not a
            // bool, IsNullable defaults to true and the key, generated and read-only flags default
            // to false.
            using (DbDataReader _ = CreateCommand("sys_tablecolumns", parameters).ExecuteReader())
            {
                while (_.Read())
                {
                    var column = new DatabaseColumn
                    {
                        Table = table,
                        Name = _.GetString(_.GetOrdinal("ColumnName")),
                        StoreType = CreateTypeName(_),
                        IsNullable = GetBoolValue(_.GetValue(_.GetOrdinal("IsNullable")), true)
                    };
                    bool isKeyColumn = GetBoolValue(_.GetValue(_.GetOrdinal("IsKey")), false);
                    bool isIdentityColumn = GetBoolValue(_.GetValue(_.GetOrdinal("IsGeneratedColumn")), false);
                    bool isReadOnlyColumn = GetBoolValue(_.GetValue(_.GetOrdinal("IsReadOnly")), false);

                    // Generated or read-only key columns get OnAdd, other generated or read-only
                    // columns get OnAddOrUpdate, and all remaining columns get Never; for example,
                    // a non-key read-only column is marked OnAddOrUpdate.
                    if (isIdentityColumn || isReadOnlyColumn)
                    {
                        if (isKeyColumn)
                        {
                            column.ValueGenerated = ValueGenerated.OnAdd;
                        }
                        else
                        {
                            column.ValueGenerated = ValueGenerated.OnAddOrUpdate;
                        }
                    }
                    else
                    {
                        column.ValueGenerated = ValueGenerated.Never;
                    }
                    table.Columns.Add(column);
                    // The primary key is created on the first key column and named after the table
                    // with the suffix _PRIMARYKEY, so a table called Orders gets
                    // Orders_PRIMARYKEY; later key columns join it in row order.
                    if (isKeyColumn)
                    {
                        if (table.PrimaryKey == null)
                        {
                            var primarykey = new DatabasePrimaryKey
                            {
                                Name = table.Name + "_PRIMARYKEY",
                                Table = table
                            };
                            table.PrimaryKey = primarykey;
                        }
                        table.PrimaryKey.Columns.Add(column);
                    }
                }
            }
            // Each sys_indexes row names one index column, and rows are grouped into indexes by
            // name, trying an exact match first and then ignoring case.
            using (DbDataReader _ = CreateCommand("sys_indexes", parameters).ExecuteReader())
            {
                while (_.Read())
                {
                    var isUnique = _.GetBoolean(_.GetOrdinal("IsUnique"));
                    var indexName = _.GetString(_.GetOrdinal("IndexName"));
                    var columnName = _.GetString(_.GetOrdinal("ColumnName"));

                    var column = table.Columns.FirstOrDefault(c => c.Name == columnName)
                                 ?? table.Columns.FirstOrDefault(c =>
                                     c.Name.Equals(columnName, StringComparison.OrdinalIgnoreCase));
                    // A row whose column cannot be found, even ignoring case, is skipped and adds
                    // nothing.
                    if (column != null)
                    {
                        var index = table.Indexes.FirstOrDefault(i => i.Name == indexName)
                                    ?? table.Indexes.FirstOrDefault(i =>
                                        i.Name.Equals(indexName, StringComparison.OrdinalIgnoreCase));
                        // IsUnique is taken from the first row of each index; later rows for the
                        // same index only append columns.
                        if (index == null)
                        {
                            index = new DatabaseIndex();
                            index.Table = table;
                            index.Name = indexName;
                            index.IsUnique = isUnique;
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
        }

        /// <summary>
        /// Reads only sys_foreignkeys rows for this table. Tables, schemas and columns are looked
        /// up with an exact match first and then ignoring case.
        /// </summary>
        private void LoadIndexesAndConstraints(DatabaseTable table)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["SchemaName"] = table.Schema;
            parameters["TableName"] = table.Name;
            // Rows sharing a ForeignKeyName add their columns to one foreign key in row order.
            using (DbDataReader _ = CreateCommand("sys_foreignkeys", parameters).ExecuteReader())
            {
                while (_.Read())
                {
                    var columnName = _.GetString(_.GetOrdinal("ColumnName"));
                    var referencedSchemaName = _.GetString(_.GetOrdinal("ReferencedSchemaName"));
                    var referencedTableName = _.GetString(_.GetOrdinal("ReferencedTableName"));
                    var referencedcolumnName = _.GetString(_.GetOrdinal("ReferencedColumnName"));
                    var principalTable = Model.Tables.FirstOrDefault(t => t.Schema == referencedSchemaName && t.Name == referencedTableName)
                              ?? Model.Tables.FirstOrDefault(t => t.Schema.Equals(referencedSchemaName, StringComparison.OrdinalIgnoreCase) && t.Name.Equals(referencedTableName, StringComparison.OrdinalIgnoreCase));
                    // A row is skipped when its principal table is not in the loaded model, for
                    // example in a schema not listed in the options, or when either column cannot
                    // be found.
                    if (principalTable != null)
                    {
                        var referencedColumn = principalTable.Columns.FirstOrDefault(c => c.Name == referencedcolumnName)
                                                 ?? principalTable.Columns.FirstOrDefault(c => c.Name.Equals(referencedcolumnName, StringComparison.OrdinalIgnoreCase));
                        var foreignKeyColumn = table.Columns.FirstOrDefault(c => c.Name == columnName) ?? table.Columns.FirstOrDefault(c => c.Name.Equals(columnName, StringComparison.OrdinalIgnoreCase));
                        if (foreignKeyColumn != null && referencedColumn != null)
                        {
                            var foreignKeyName = _.GetString(_.GetOrdinal("ForeignKeyName"));
                            // A foreign key is identified by its name together with its principal
                            // table object, so the same name pointing to two tables gives two
                            // keys.
                            var foreignKey = table.ForeignKeys.FirstOrDefault(k => k.Name == foreignKeyName && k.PrincipalTable == principalTable);
                            if (foreignKey == null)
                            {
                                foreignKey = new DatabaseForeignKey();
                                foreignKey.Table = table;
                                foreignKey.PrincipalTable = principalTable;
                                foreignKey.Name = foreignKeyName;
                                table.ForeignKeys.Add(foreignKey);
                            }
                            // Columns and PrincipalColumns grow together, keeping each dependent
                            // column paired with its referenced column at the same position.
                            foreignKey.Columns.Add(foreignKeyColumn);
                            foreignKey.PrincipalColumns.Add(referencedColumn);
                        }
                    }
                }
            }
        }

        private DbCommand CreateCommand(string tableName, Dictionary<string, string> parameters)
        {
            DbCommand command = Connection.CreateCommand();
            var builder = new StringBuilder();
            builder.Append("SELECT * FROM ").Append(tableName);
            var c = 0;
            // hasWhere stays true until the WHERE keyword is written. The counter c counts every
            // key seen, including skipped empty ones, and AND is written whenever the current key
            // is not the last key in the dictionary.
            var hasWhere = true;
            foreach (string key in parameters.Keys)
            {
                string paramName = key;
                string paramValue = parameters[key];
                if (string.IsNullOrEmpty(paramValue))
                {
                    c++;
                    continue;
                }
                if (hasWhere)
                {
                    builder.Append(" WHERE ");
                    hasWhere = false;
                }
                builder.Append(paramName).Append(" = ").Append("@").Append(paramName);
                if ((c + 1) < (parameters.Keys.Count))
                {
                    builder.Append(" AND ");
                }
                DbParameter dbParam = command.CreateParameter();
                dbParam.ParameterName = paramName;
                dbParam.Value = paramValue;
                command.Parameters.Add(dbParam);
                c++;
            }
            command.CommandText = builder.ToString();
            command.CommandType = CommandType.Text;

            return command;
        }

        /// <summary>
        /// Returns the value only when it is a boxed bool; DBNull and any other type, such as an
        /// integer 1, yield defaultValue.
        /// </summary>
        private bool GetBoolValue(object val, bool defaultValue)
        {
            if (val != DBNull.Value && val is bool)
            {
                return (bool)val;
            }
            return defaultValue;
        }

        /// <summary>
        /// Appends size information to the DataTypeName text for selected DataType codes. Codes 7
        /// and 21 add precision and scale, with a null scale written as 0, and codes 1 and 16 add
        /// the length; other codes keep the bare name.
        /// </summary>
        private string CreateTypeName(DbDataReader _)
        {
            var typeName = _.GetString(_.GetOrdinal("DataTypeName"));
            var dataType = _.GetInt32(_.GetOrdinal("DataType"));

            switch (dataType)
            {
                case 7:
                case 21:
                    {
                        string precision = _.GetString(_.GetOrdinal("NumericPrecision"));
                        object scale = _.GetValue(_.GetOrdinal("NumericScale"));
                        // For example, DataTypeName decimal with precision 18 and scale 2 becomes
                        // decimal(18, 2); precision and length are read with GetString, so they
                        // are taken as strings.
                        typeName = string.Format("{0}({1}, {2})", typeName, precision, scale is DBNull ? "0" : scale.ToString());
                        break;
                    }
                case 1:
                case 16:
                    {
                        string strLength = _.GetString(_.GetOrdinal("Length"));
                        typeName = string.Format("{0}({1})", typeName, strLength);
                        break;
                    }
            }

            return typeName;
        }
    }
}
