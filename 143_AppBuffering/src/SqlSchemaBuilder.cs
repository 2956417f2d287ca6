/*
 * Answers schema-rowset stored-procedure calls by turning what an ISchemaSource reports into
 * tabular IQueryResult objects. Each public entry method reads its RpcParameter array, where a
 * value is taken by position or by a matching parameter-name constant. It checks the one required
 * name, if any, then queries the source and appends one ObjectList per output row. Rows are paired
 * with a column list from SchemaTemplates.b in a QueryResult2. Failures while building are
 * rethrown as TdsException code 20. The only shared state is the static name constants, the
 * type-code fields and ProviderTypeTable, which the methods read and never change.
 */
using System;
using System.Collections.Generic;

namespace App.Buffering
{
  /// <summary>
  /// Every member is static, so the class serves as a holder of names and builder methods. The
  /// public constructor creates an instance that carries no state.
  /// </summary>
  internal sealed class SqlSchemaBuilder
  {
    /// <summary>
    /// Stored-procedure names and their parameter names. The parsing loops compare incoming
    /// parameter names against these, and the error messages quote them.
    /// </summary>
    public static string TablesRowsetProcedure = "sp_tables_rowset";

    public static string TableNameParam = "@table_name";

    public static string TableSchemaParam = "@table_schema";

    public static string TableTypeParam = "@table_type";

    public static string TablesRowset2Procedure = "sp_tables_rowset2";

    /// <summary>
    /// Holds the same text as TableSchemaParam, so GetTables and GetFilteredTables accept an
    /// identical schema parameter name. TablesRowset2TypeParam likewise matches TableTypeParam.
    /// </summary>
    public static string TablesRowset2SchemaParam = "@table_schema";

    public static string TablesRowset2TypeParam = "@table_type";

    public static string ForeignKeysRowsetProcedure = "sp_foreign_keys_rowset";

    public static string PrimaryKeyTableNameParam = "@pk_table_name";

    public static string PrimaryKeyTableSchemaParam = "@pk_table_schema";

    public static string ForeignKeyTableNameParam = "@foreignkey_tab_name";

    public static string ForeignKeyTableSchemaParam = "@foreignkey_tab_schema";

    public static string ForeignKeyTableCatalogParam = "@foreignkey_tab_catalog";

    public static string ForeignKeysRowset2Procedure = "sp_foreign_keys_rowset2";

    /// <summary>
    /// Keeps the numbered form of the procedure name, with its ";2" suffix, alongside the plain
    /// name above. ForeignKeysRowset3Alias does the same with ";3".
    /// </summary>
    public static string ForeignKeysRowset2Alias = "sp_foreign_keys_rowset;2";

    public static string ForeignKeys2TableNameParam = "@foreignkey_tab_name";

    public static string ForeignKeys2TableSchemaParam = "@foreignkey_tab_schema";

    public static string ForeignKeys2PrimaryTableNameParam = "@pk_table_name";

    public static string ForeignKeys2PrimaryTableSchemaParam = "@pk_table_schema";

    public static string ForeignKeys2PrimaryTableCatalogParam = "@pk_table_catalog";

    public static string ForeignKeysRowset3Procedure = "sp_foreign_keys_rowset3";

    public static string ForeignKeysRowset3Alias = "sp_foreign_keys_rowset;3";

    public static string ForeignKeys3TableSchemaParam = "@foreignkey_tab_schema";

    public static string ForeignKeys3TableCatalogParam = "@foreignkey_tab_catalog";

    public static string ForeignKeys3PrimaryTableSchemaParam = "@pk_table_schema";

    public static string ForeignKeys3PrimaryTableCatalogParam = "@pk_table_catalog";

    public static string CatalogsRowset2Procedure = "sp_catalogs_rowset2";

    public static string TablesInfo90Procedure = "sp_tables_info_90_rowset";

    public static string TablesInfo90Rowset64Procedure = "sp_tables_info_90_rowset_64";

    /// <summary>
    /// These three names hold the same text as TableNameParam, TableSchemaParam and TableTypeParam.
    /// GetColumns therefore matches the same parameter names as GetFilteredTables.
    /// </summary>
    public static string TablesInfoTableNameParam = "@table_name";

    public static string TablesInfoSchemaParam = "@table_schema";

    public static string TablesInfoTypeParam = "@table_type";

    public static string IndexesRowsetProcedure = "sp_indexes_100_rowset";

    public static string Indexes2RowsetProcedure = "sp_indexes_100_rowset2";

    public static string ColumnsRowsetProcedure = "sp_columns_100_rowset";

    public static string ColumnsTableNameParam = "@table_name";

    public static string ColumnsTableSchemaParam = "@table_schema";

    public static string ColumnsColumnNameParam = "@column_name";

    public static string Columns2RowsetProcedure = "sp_columns_100_rowset2";

    public static string TableStatisticsProcedure = "sp_table_statistics2_rowset";

    public static string ProviderTypesProcedure = "sp_provider_types_100_rowset";

    public static string DataTypeParam = "@data_type";

    public static string BestMatchParam = "@best_match";

    public static string CheckConstraintsProcedure = "sp_check_constbytable_rowset";

    public static string CheckTableNameParam = "@table_name";

    public static string CheckTableSchemaParam = "@table_schema";

    public static string ConstraintNameParam = "@constraint_name";

    public static string ConstraintSchemaParam = "@constraint_schema";

    public static string ResetConnectionProcedure = "sp_reset_connection";

    public static string GetSchemaLockProcedure = "sp_getschemalock";

    public static string ReleaseSchemaLockProcedure = "sp_releaseschemalock";

    /// <summary>
    /// Type codes shared by MapDataType, BuildColumnRows and ProviderTypeTable. Static field
    /// initializers run in textual order, so these declarations must stay above ProviderTypeTable.
    /// Moved below it, the table would be built from zeros.
    /// </summary>
    private static int WideStringType = 130;

    private static int IntType = 3;

    private static int BigIntType = 20;

    private static int BoolType = 11;

    private static int RealType = 4;

    private static int DoubleType = 5;

    private static int NumericType = 131;

    private static int DateTimeType = 135;

    /// <summary>
    /// Fixed precision values that BuildColumnRows writes for bigint, int and date-time columns.
    /// Numeric columns instead take precision and scale from the source row.
    /// </summary>
    private static int IntPrecision = 10;

    private static int BigIntPrecision = 19;

    private static int DateTimePrecision = 3;

    /// <summary>
    /// Twelve fixed entries that GetProviderTypes filters and returns in this order. Each entry
    /// turns into a row through its o() method. The second argument of each entry reuses the
    /// type-code fields above.
    /// </summary>
    private static ProviderTypeInfo[] ProviderTypeTable = new ProviderTypeInfo[]
    {
      new ProviderTypeInfo("nvarchar", WideStringType, 4000, "N'", "'", "max length", 1, 0, 4, -1, 0, 0, "nvarchar", -1, -1, null, null, null, 0, 1, 0),
      new ProviderTypeInfo("int", IntType, 10, null, null, null, 1, 0, 3, 0, 1, 1, "int", -1, -1, null, null, null, 0, 1, 1),
      new ProviderTypeInfo("bigint", BigIntType, 19, null, null, null, 1, 0, 3, 0, 1, 1, "bigint", -1, -1, null, null, null, 0, 1, 1),
      new ProviderTypeInfo("bit", BoolType, 1, null, null, null, 1, 0, 3, -1, 0, 0, "bit", -1, -1, null, null, null, 0, 1, 1),
      new ProviderTypeInfo("real", RealType, 7, null, null, null, 1, 0, 3, 0, 0, 0, "real", -1, -1, null, null, null, 0, 1, 1),
      new ProviderTypeInfo("float", DoubleType, 15, null, null, null, 1, 0, 3, 0, 0, 0, "real", -1, -1, null, null, null, 0, 1, 1),
      new ProviderTypeInfo("decimal", NumericType, 38, null, null, "precision,scale", 1, 0, 3, 0, 1, 1, "decimal", 0, 38, null, null, null, 0, 0, 1),
      new ProviderTypeInfo("numeric", NumericType, 38, null, null, "precision,scale", 1, 0, 3, 0, 1, 1, "numeric", 0, 38, null, null, null, 0, 1, 1),
      new ProviderTypeInfo("date", DateTimeType, 10, "'", "'", null, 1, 0, 4, -1, 0, 0, "date", -1, -1, null, null, null, 0, 0, 1),
      new ProviderTypeInfo("samlldatetime", DateTimeType, 16, "'", "'", null, 1, 0, 4, -1, 0, 0, "samlldatetime", -1, -1, null, null, null, 0, 0, 1),
      new ProviderTypeInfo("datetime2", DateTimeType, 27, "'", "'", "scale", 1, 0, 4, -1, 0, 0, "datetime2", 0, 7, null, null, null, 0, 1, 1),
      new ProviderTypeInfo("datetime", DateTimeType, 23, "'", "'", null, 1, 0, 4, -1, 0, 0, "datetime", -1, -1, null, null, null, 0, 0, 1)
    };

    public SqlSchemaBuilder()
    {
    }

    /// <summary>
    /// Handles the tables-rowset call that takes no table name, only a schema and a type. It
    /// therefore always passes null as the table name to BuildTablesResult.
    /// </summary>
    public static IQueryResult GetTables(ISchemaSource source, RpcParameter[] parameters, DateTime modified, RequestContext2 context)
    {
      string schema = null;
      string tableType = null;
      int index = 0;
      // Each parameter whose name ValueHelper.tq accepts is assigned by its array position: 0 goes
      // to schema and 1 to type. Any other name is matched against the constants. Later parameters
      // overwrite earlier ones. A non-string value makes the cast throw, and that exception
      // escapes unwrapped because the loop runs outside any try.
      while (index < parameters.Length)
      {
        string name = parameters[index].I;
        if (ValueHelper.tq(name))
        {
          if (index == 0)
          {
            schema = (string)parameters[index].V;
          }
          else if (index == 1)
          {
            tableType = (string)parameters[index].V;
          }
        }
        else if (StringComparer.a(name, TablesRowset2SchemaParam))
        {
          schema = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, TablesRowset2TypeParam))
        {
          tableType = (string)parameters[index].V;
        }
        index++;
      }
      // The schema parsed above is not passed on. Only the table name (null), the type, the
      // catalog from context.C and the modified time shape the result.
      return SqlSchemaBuilder.BuildTablesResult(source, context.C, null, schema, tableType, modified);
    }

    /// <summary>
    /// Same shape as GetTables, but position 0 is the table name and positions 1 and 2 are schema
    /// and type. The table name is optional here: nothing is checked before it is passed on.
    /// </summary>
    public static IQueryResult GetFilteredTables(ISchemaSource source, RpcParameter[] parameters, DateTime modified, RequestContext2 context)
    {
      string tableName = null;
      string schema = null;
      string tableType = null;
      int index = 0;
      while (index < parameters.Length)
      {
        string name = parameters[index].I;
        if (ValueHelper.tq(name))
        {
          if (index == 0)
          {
            tableName = (string)parameters[index].V;
          }
          else if (index == 1)
          {
            schema = (string)parameters[index].V;
          }
          else if (index == 2)
          {
            tableType = (string)parameters[index].V;
          }
        }
        else if (StringComparer.a(name, TableNameParam))
        {
          tableName = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, TableSchemaParam))
        {
          schema = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, TableTypeParam))
        {
          tableType = (string)parameters[index].V;
        }
        index++;
      }
      return SqlSchemaBuilder.BuildTablesResult(source, context.C, tableName, schema, tableType, modified);
    }

    /// <summary>
    /// Builds the tables rowset from source.Ip, source.IB or both, depending on tableType. Each row
    /// gets nine values. A tableType other than null, "table" or "view" leaves tables null and
    /// yields a result with the columns but no rows.
    /// </summary>
    private static IQueryResult BuildTablesResult(ISchemaSource source, string catalog, string tableName, string schema, string tableType, DateTime modified)
    {
      ObjectList columns;
      ObjectList rows;
      ItemList<SchemaRow> tables;
      ItemList<SchemaRow> views;
      int index;
      SchemaRow table;
      ObjectList row;
      IQueryResult result;
      try
      {
        // The column list comes from the template SchemaTemplates.e. The row values below must
        // keep its order, because each value is placed by its position in the row.
        columns = SchemaTemplates.b(SchemaTemplates.e, null);
        rows = new ObjectList();
        tables = null;
        // With no type given, both Ip and IB are queried for the same table name, and W is called
        // on the first list with the second.
        if (tableType == null)
        {
          tables = SqlSchemaBuilder.CopyToList(source.Ip(tableName));
          views = SqlSchemaBuilder.CopyToList(source.IB(tableName));
          tables.W(views);
        }
        else if (StringComparer.a(tableType, "table"))
        {
          tables = SqlSchemaBuilder.CopyToList(source.Ip(tableName));
        }
        else if (StringComparer.a(tableType, "view"))
        {
          tables = SqlSchemaBuilder.CopyToList(source.IB(tableName));
        }
        if (tables != null)
        {
          index = 0;
          while (index < tables.b())
          {
            table = tables.p(index);
            row = new ObjectList();
            // Row layout: catalog, then the table row's x, P and C fields, three nulls, the
            // modified time and a final null. Inserting or dropping a value shifts every later
            // value into the wrong column.
            row.Add(catalog);
            row.Add(table.cn(ColumnNames.x));
            row.Add(table.cn(ColumnNames.P));
            row.Add(table.cn(ColumnNames.C));
            row.Add(null);
            row.Add(null);
            row.Add(null);
            row.Add(modified);
            row.Add(null);
            rows.Add(row);
            index++;
          }
        }
        result = new QueryResult2(columns, rows);
      }
      catch (Exception ex)
      {
        throw new TdsException(20, ConnectionException.V(ex));
      }
      return result;
    }

    /// <summary>
    /// Lists foreign-key columns that point at a required primary-key table. It scans the tables
    /// returned by Ip for the fk table name and keeps only columns whose ReferencedTableName
    /// matches. Each kept row holds 18 values.
    /// </summary>
    public static IQueryResult GetReferencingForeignKeys(ISchemaSource source, RpcParameter[] parameters, RequestContext2 context)
    {
      string pkTableName = null;
      string pkSchema = null;
      string fkTableName = null;
      string fkSchema = null;
      string fkCatalog = null;
      int index = 0;
      while (index < parameters.Length)
      {
        string name = parameters[index].I;
        // Positional order for this call: pk table, pk schema, fk table, fk schema, fk catalog.
        // Named parameters may appear in any order and override positional values met earlier.
        if (ValueHelper.tq(name))
        {
          if (index == 0)
          {
            pkTableName = (string)parameters[index].V;
          }
          else if (index == 1)
          {
            pkSchema = (string)parameters[index].V;
          }
          else if (index == 2)
          {
            fkTableName = (string)parameters[index].V;
          }
          else if (index == 3)
          {
            fkSchema = (string)parameters[index].V;
          }
          else if (index == 4)
          {
            fkCatalog = (string)parameters[index].V;
          }
        }
        else if (StringComparer.a(name, ForeignKeyTableNameParam))
        {
          fkTableName = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, ForeignKeyTableSchemaParam))
        {
          fkSchema = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, ForeignKeyTableCatalogParam))
        {
          fkCatalog = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, PrimaryKeyTableSchemaParam))
        {
          pkSchema = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, PrimaryKeyTableNameParam))
        {
          pkTableName = (string)parameters[index].V;
        }
        index++;
      }
      // The required-name check runs before the try. The TdsException built by TdsErrors.I from
      // the procedure and parameter names therefore reaches the caller as is, instead of being
      // rewrapped by the catch below.
      if (ValueHelper.tq(pkTableName))
      {
        throw new TdsException(20, TdsErrors.I(SqlSchemaBuilder.ForeignKeysRowsetProcedure, SqlSchemaBuilder.PrimaryKeyTableNameParam));
      }
      try
      {
        ObjectList columns = SchemaTemplates.b(SchemaTemplates.D, null);
        ObjectList rows = new ObjectList();
        // The fk table name, which may be null, selects the tables to scan. For each one, its P
        // field is used as the name when fetching columns through vE.
        ItemList<SchemaRow> tables = SqlSchemaBuilder.CopyToList(source.Ip(fkTableName));
        index = 0;
        while (index < tables.b())
        {
          string tableName = tables.p(index).cn(ColumnNames.P);
          ItemList<SchemaRow> tableColumns = SqlSchemaBuilder.CopyToList(source.vE(tableName, 0));
          int columnIndex = 0;
          while (columnIndex < tableColumns.b())
          {
            SchemaRow column = tableColumns.p(columnIndex);
            string isForeignKey = column.cn("IsForeignKey");
            // A column counts as a foreign key only when its IsForeignKey field compares equal to
            // "true" under StringComparer.a. Columns lacking that match add nothing.
            if (StringComparer.a(isForeignKey, "true"))
            {
              ObjectList row = new ObjectList();
              row.Add(context.C);
              row.Add(column.cn(ColumnNames.I));
              string referencedTable = column.cn("ReferencedTableName");
              // The row object already holds two values at this point. It is added to the result
              // only when the referenced table matches pkTableName, and otherwise it is dropped.
              if (StringComparer.a(referencedTable, pkTableName))
              {
                row.Add(referencedTable);
                row.Add(column.cn("ReferencedColumnName"));
                row.Add(null);
                row.Add(null);
                row.Add(context.C);
                row.Add(column.cn(ColumnNames.I));
                row.Add(column.cn(ColumnNames.E));
                row.Add(column.cn(ColumnNames.Y));
                row.Add(null);
                row.Add(null);
                // Fixed values: 1, the "NO ACTION" text twice, and 3 at the end after the two
                // generated key names.
                row.Add(1);
                row.Add("NO ACTION");
                row.Add("NO ACTION");
                // Key names are composed from column fields. Example: a referenced table Orders,
                // referenced column Id, E field Lines and Y field OrderId give PK_Orders_Id and
                // FK_Lines_Orders_OrderId. A null field becomes an empty string in both
                // concatenations.
                string primaryKeyName = "PK_" + column.cn("ReferencedTableName") + "_" + column.cn("ReferencedColumnName");
                string foreignKeyName = string.Concat(new string[]
                {
                  "FK_",
                  column.cn(ColumnNames.E),
                  "_",
                  column.cn("ReferencedTableName"),
                  "_",
                  column.cn(ColumnNames.Y)
                });
                row.Add(primaryKeyName);
                row.Add(foreignKeyName);
                row.Add(3);
                rows.Add(row);
              }
            }
            columnIndex++;
          }
          index++;
        }
        IQueryResult result = new QueryResult2(columns, rows);
        return result;
      }
      catch (Exception ex)
      {
        throw new TdsException(20, ConnectionException.V(ex));
      }
    }

    /// <summary>
    /// Lists foreign key columns of one table. The fk table name is required. Rows are filtered by
    /// the pk table name only when a pk table name is given.
    /// </summary>
    public static IQueryResult GetOutgoingForeignKeys(ISchemaSource source, RpcParameter[] parameters, RequestContext2 context)
    {
      string fkTableName = null;
      string fkSchema = null;
      string pkTableName = null;
      string pkSchema = null;
      string pkCatalog = null;
      int index = 0;
      while (index < parameters.Length)
      {
        string name = parameters[index].I;
        if (ValueHelper.tq(name))
        {
          if (index == 0)
          {
            fkTableName = (string)parameters[index].V;
          }
          else if (index == 1)
          {
            fkSchema = (string)parameters[index].V;
          }
          else if (index == 2)
          {
            pkTableName = (string)parameters[index].V;
          }
          else if (index == 3)
          {
            pkSchema = (string)parameters[index].V;
          }
          else if (index == 4)
          {
            pkCatalog = (string)parameters[index].V;
          }
        }
        else if (StringComparer.a(name, ForeignKeys2TableNameParam))
        {
          fkTableName = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, ForeignKeys2TableSchemaParam))
        {
          fkSchema = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, ForeignKeys2PrimaryTableNameParam))
        {
          pkTableName = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, ForeignKeys2PrimaryTableSchemaParam))
        {
          pkSchema = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, ForeignKeys2PrimaryTableCatalogParam))
        {
          pkCatalog = (string)parameters[index].V;
        }
        index++;
      }
      // Here the fk table name is the required one. As in the method above, the check stays
      // outside the try so its specific error is not rewrapped.
      if (ValueHelper.tq(fkTableName))
      {
        throw new TdsException(20, TdsErrors.I(SqlSchemaBuilder.ForeignKeysRowset2Procedure, SqlSchemaBuilder.ForeignKeys2TableNameParam));
      }
      try
      {
        ObjectList columns = SchemaTemplates.b(SchemaTemplates.D, null);
        ObjectList rows = new ObjectList();
        // Only the named table's columns are read, through vE with 0, so no loop over tables is
        // needed. The row layout matches GetReferencingForeignKeys.
        ItemList<SchemaRow> tableColumns = SqlSchemaBuilder.CopyToList(source.vE(fkTableName, 0));
        index = 0;
        while (index < tableColumns.b())
        {
          SchemaRow column = tableColumns.p(index);
          string isForeignKey = column.cn("IsForeignKey");
          if (StringComparer.a(isForeignKey, "true"))
          {
            ObjectList row = new ObjectList();
            row.Add(context.C);
            row.Add(column.cn(ColumnNames.I));
            row.Add(column.cn("ReferencedTableName"));
            row.Add(column.cn("ReferencedColumnName"));
            row.Add(null);
            row.Add(null);
            row.Add(context.C);
            row.Add(column.cn(ColumnNames.I));
            row.Add(column.cn(ColumnNames.E));
            row.Add(column.cn(ColumnNames.Y));
            row.Add(null);
            row.Add(null);
            row.Add(1);
            row.Add("NO ACTION");
            row.Add("NO ACTION");
            string primaryKeyName = "PK_" + column.cn("ReferencedTableName") + "_" + column.cn("ReferencedColumnName");
            string foreignKeyName = string.Concat(new string[]
            {
              "FK_",
              column.cn(ColumnNames.E),
              "_",
              column.cn("ReferencedTableName"),
              "_",
              column.cn(ColumnNames.Y)
            });
            row.Add(primaryKeyName);
            row.Add(foreignKeyName);
            row.Add(3);
            // The row is fully built before this filter runs. The 18-value layout is therefore the
            // same whether or not a pk table name was given.
            string referencedTable = column.cn("ReferencedTableName");
            // With no pk table name given, every foreign key column of the table is returned.
            if (ValueHelper.tq(pkTableName))
            {
              rows.Add(row);
            }
            else if (StringComparer.a(referencedTable, pkTableName))
            {
              rows.Add(row);
            }
          }
          index++;
        }
        IQueryResult result = new QueryResult2(columns, rows);
        return result;
      }
      catch (Exception ex)
      {
        throw new TdsException(20, ConnectionException.V(ex));
      }
    }

    /// <summary>
    /// Lists every foreign-key column of every table returned by source.Ip(null). No pk-table
    /// filter is applied. There are no required parameters, so the call does not fail on an empty
    /// parameter array.
    /// </summary>
    public static IQueryResult GetAllForeignKeys(ISchemaSource source, RpcParameter[] parameters, RequestContext2 context)
    {
      string pkSchema = null;
      string pkCatalog = null;
      string fkSchema = null;
      string fkCatalog = null;
      int index = 0;
      while (index < parameters.Length)
      {
        string name = parameters[index].I;
        if (ValueHelper.tq(name))
        {
          if (index == 0)
          {
            pkSchema = (string)parameters[index].V;
          }
          else if (index == 1)
          {
            pkCatalog = (string)parameters[index].V;
          }
          else if (index == 2)
          {
            fkSchema = (string)parameters[index].V;
          }
          else if (index == 3)
          {
            fkCatalog = (string)parameters[index].V;
          }
        }
        else if (StringComparer.a(name, ForeignKeys3TableCatalogParam))
        {
          fkCatalog = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, ForeignKeys3TableSchemaParam))
        {
          fkSchema = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, ForeignKeys3PrimaryTableCatalogParam))
        {
          pkCatalog = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, ForeignKeys3PrimaryTableSchemaParam))
        {
          pkSchema = (string)parameters[index].V;
        }
        index++;
      }
      try
      {
        ObjectList columns = SchemaTemplates.b(SchemaTemplates.D, null);
        ObjectList rows = new ObjectList();
        // Row for row, the loop matches GetReferencingForeignKeys without its table-name match.
        // For example, two tables with one foreign-key column each give two rows.
        ItemList<SchemaRow> tables = SqlSchemaBuilder.CopyToList(source.Ip(null));
        index = 0;
        while (index < tables.b())
        {
          string tableName = tables.p(index).cn(ColumnNames.P);
          ItemList<SchemaRow> tableColumns = SqlSchemaBuilder.CopyToList(source.vE(tableName, 0));
          int columnIndex = 0;
          while (columnIndex < tableColumns.b())
          {
            SchemaRow column = tableColumns.p(columnIndex);
            string isForeignKey = column.cn("IsForeignKey");
            if (StringComparer.a(isForeignKey, "true"))
            {
              ObjectList row = new ObjectList();
              row.Add(context.C);
              row.Add(column.cn(ColumnNames.I));
              row.Add(column.cn("ReferencedTableName"));
              row.Add(column.cn("ReferencedColumnName"));
              row.Add(null);
              row.Add(null);
              row.Add(context.C);
              row.Add(column.cn(ColumnNames.I));
              row.Add(column.cn(ColumnNames.E));
              row.Add(column.cn(ColumnNames.Y));
              row.Add(null);
              row.Add(null);
              row.Add(1);
              row.Add("NO ACTION");
              row.Add("NO ACTION");
              string primaryKeyName = "PK_" + column.cn("ReferencedTableName") + "_" + column.cn("ReferencedColumnName");
              string foreignKeyName = string.Concat(new string[]
              {
                "FK_",
                column.cn(ColumnNames.E),
                "_",
                column.cn("ReferencedTableName"),
                "_",
                column.cn(ColumnNames.Y)
              });
              row.Add(primaryKeyName);
              row.Add(foreignKeyName);
              row.Add(3);
              rows.Add(row);
            }
            columnIndex++;
          }
          index++;
        }
        IQueryResult result = new QueryResult2(columns, rows);
        return result;
      }
      catch (Exception ex)
      {
        throw new TdsException(20, ConnectionException.V(ex));
      }
    }

    /// <summary>
    /// Returns the SchemaTemplates.W columns with no rows. GetEmptyProcedures below builds an
    /// identical result from the same template.
    /// </summary>
    public static IQueryResult GetEmptyCatalogs()
    {
      ObjectList columns = SchemaTemplates.b(SchemaTemplates.W, null);
      ObjectList rows = new ObjectList();
      IQueryResult result = new QueryResult2(columns, rows);
      return result;
    }

    public static IQueryResult GetEmptyProcedures()
    {
      ObjectList columns = SchemaTemplates.b(SchemaTemplates.W, null);
      ObjectList rows = new ObjectList();
      IQueryResult result = new QueryResult2(columns, rows);
      return result;
    }

    /// <summary>
    /// Always exactly one row with the two fixed values "Y" and "dbo". No source is consulted.
    /// </summary>
    public static IQueryResult GetSchemas()
    {
      ObjectList columns = SchemaTemplates.b(SchemaTemplates.r, null);
      ObjectList rows = new ObjectList();
      ObjectList row = new ObjectList();
      row.Add("Y");
      row.Add("dbo");
      rows.Add(row);
      IQueryResult result = new QueryResult2(columns, rows);
      return result;
    }

    /// <summary>
    /// One row per entry, holding its O value and a null, in array order. An empty array gives a
    /// result with columns and no rows. This method has no try, so errors pass through unchanged.
    /// </summary>
    public static IQueryResult GetSchemaNames(SchemaNameEntry[] entries)
    {
      ObjectList columns = SchemaTemplates.b(SchemaTemplates.s, null);
      ObjectList rows = new ObjectList();
      int index = 0;
      while (index < entries.Length)
      {
        ObjectList row = new ObjectList();
        row.Add(entries[index].O);
        row.Add(null);
        rows.Add(row);
        index++;
      }
      IQueryResult result = new QueryResult2(columns, rows);
      return result;
    }

    /// <summary>
    /// Answers the tables-info call with the table name required. Each table or view row gets 17
    /// values. The wide flag only changes the eighth and ninth values.
    /// </summary>
    public static IQueryResult GetColumns(ISchemaSource source, RpcParameter[] parameters, RequestContext2 context, bool wide)
    {
      ObjectList columns = SchemaTemplates.b(SchemaTemplates.cvs, null);
      ObjectList rows = new ObjectList();
      string tableName = null;
      string schema = null;
      string tableType = null;
      int index = 0;
      while (index < parameters.Length)
      {
        string name = parameters[index].I;
        if (ValueHelper.tq(name))
        {
          if (index == 0)
          {
            tableName = (string)parameters[index].V;
          }
          else if (index == 1)
          {
            schema = (string)parameters[index].V;
          }
          else if (index == 2)
          {
            tableType = (string)parameters[index].V;
          }
        }
        else if (StringComparer.a(name, SqlSchemaBuilder.TablesInfoTableNameParam))
        {
          tableName = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, SqlSchemaBuilder.TablesInfoSchemaParam))
        {
          schema = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, SqlSchemaBuilder.TablesInfoTypeParam))
        {
          tableType = (string)parameters[index].V;
        }
        index++;
      }
      // The error names TablesInfo90Rowset64Procedure whichever tables-info procedure was called.
      if (ValueHelper.tq(tableName))
      {
        throw new TdsException(20, TdsErrors.I(SqlSchemaBuilder.TablesInfo90Rowset64Procedure, SqlSchemaBuilder.TablesInfoTableNameParam));
      }
      try
      {
        ItemList<SchemaRow> tables = null;
        ItemList<SchemaRow> views = null;
        // The type selection works as in BuildTablesResult. An unknown type string leaves tables
        // null, so the result is empty rather than an error.
        if (tableType == null)
        {
          tables = SqlSchemaBuilder.CopyToList(source.Ip(tableName));
          views = SqlSchemaBuilder.CopyToList(source.IB(tableName));
          tables.W(views);
        }
        else if (StringComparer.a(tableType, "table"))
        {
          tables = SqlSchemaBuilder.CopyToList(source.Ip(tableName));
        }
        else if (StringComparer.a(tableType, "view"))
        {
          tables = SqlSchemaBuilder.CopyToList(source.IB(tableName));
        }
        if (tables != null)
        {
          index = 0;
          while (index < tables.b())
          {
            SchemaRow table = tables.p(index);
            ObjectList row = new ObjectList();
            row.Add(context.C);
            row.Add(table.cn(ColumnNames.x));
            row.Add(table.cn(ColumnNames.P));
            row.Add(table.cn(ColumnNames.C));
            row.Add(null);
            row.Add(1);
            row.Add(1);
            // wide swaps the pair 19 and 4 for 21 and 8. Both branches add two values, so the
            // columns after them stay aligned.
            if (wide)
            {
              row.Add(21);
              row.Add(8);
            }
            else
            {
              row.Add(19);
              row.Add(4);
            }
            row.Add(0);
            row.Add(0);
            row.Add(0);
            row.Add(null);
            row.Add(null);
            row.Add(0);
            rows.Add(row);
            index++;
          }
        }
      }
      catch (Exception ex)
      {
        throw new TdsException(20, ConnectionException.V(ex));
      }
      // The result is built after the try, so QueryResult2 failures here are not turned into
      // TdsException.
      IQueryResult result = new QueryResult2(columns, rows);
      return result;
    }

    /// <summary>
    /// Returns the SchemaTemplates.N column list with no rows.
    /// </summary>
    public static IQueryResult GetEmptyReservedWords()
    {
      ObjectList columns = SchemaTemplates.b(SchemaTemplates.N, null);
      ObjectList rows = new ObjectList();
      IQueryResult result = new QueryResult2(columns, rows);
      return result;
    }

    /// <summary>
    /// Returns column rows for one required table, built by BuildColumnRows under the
    /// SchemaTemplates.P template. Schema and column name are parsed, but only the table name
    /// reaches the builder.
    /// </summary>
    public static IQueryResult GetTableColumns(ISchemaSource source, DataTypeResolver resolver, RpcParameter[] parameters, RequestContext2 context)
    {
      ObjectList columns = SchemaTemplates.b(SchemaTemplates.P, null);
      ObjectList rows = new ObjectList();
      string tableName = null;
      string schema = null;
      string columnName = null;
      int index = 0;
      while (index < parameters.Length)
      {
        string name = parameters[index].I;
        if (ValueHelper.tq(name))
        {
          if (index == 0)
          {
            tableName = (string)parameters[index].V;
          }
          else if (index == 1)
          {
            schema = (string)parameters[index].V;
          }
          else if (index == 2)
          {
            columnName = (string)parameters[index].V;
          }
        }
        else if (StringComparer.a(name, SqlSchemaBuilder.ColumnsTableNameParam))
        {
          tableName = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, SqlSchemaBuilder.ColumnsTableSchemaParam))
        {
          schema = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, SqlSchemaBuilder.ColumnsColumnNameParam))
        {
          columnName = (string)parameters[index].V;
        }
        index++;
      }
      // Checked before the try so that the TdsErrors.I message naming ColumnsRowsetProcedure is
      // not replaced by the generic wrapper.
      if (ValueHelper.tq(tableName))
      {
        throw new TdsException(20, TdsErrors.I(SqlSchemaBuilder.ColumnsRowsetProcedure, SqlSchemaBuilder.ColumnsTableNameParam));
      }
      try
      {
        // Replaces the empty rows list created above. If BuildColumnRows throws, the TdsException
        // leaves the method, so the empty list is never returned.
        rows = SqlSchemaBuilder.BuildColumnRows(tableName, context.C, source, resolver);
      }
      catch (Exception ex)
      {
        throw new TdsException(20, ConnectionException.V(ex));
      }
      IQueryResult result = new QueryResult2(columns, rows);
      return result;
    }

    /// <summary>
    /// Column rows for all tables. The table name is read from ColumnNames.P, as in the other
    /// methods.
    /// </summary>
    public static IQueryResult GetAllTableColumns(ISchemaSource source, DataTypeResolver resolver, RpcParameter[] parameters, RequestContext2 context)
    {
      ObjectList columns = SchemaTemplates.b(SchemaTemplates.P, null);
      ObjectList rows = new ObjectList();
      string schema = null;
      string columnName = null;
      int index = 0;
      while (index < parameters.Length)
      {
        string name = parameters[index].I;
        if (ValueHelper.tq(name))
        {
          if (index == 0)
          {
            schema = (string)parameters[index].V;
          }
          else if (index == 1)
          {
            columnName = (string)parameters[index].V;
          }
        }
        else if (StringComparer.a(name, SqlSchemaBuilder.ColumnsTableSchemaParam))
        {
          schema = (string)parameters[index].V;
        }
        else if (StringComparer.a(name, SqlSchemaBuilder.ColumnsColumnNameParam))
        {
          columnName = (string)parameters[index].V;
        }
        index++;
      }
      try
      {
        // Rows from each table returned by Ip(null) are passed to rows.L in table order. A failure
        // on any one table rethrows for the whole call, so no partial result is returned.
        ItemList<SchemaRow> tables = SqlSchemaBuilder.CopyToList(source.Ip(null));
        index = 0;
        while (index < tables.b())
        {
          string tableName = tables.p(index).cn(ColumnNames.P);
          rows.L(SqlSchemaBuilder.BuildColumnRows(tableName, context.C, source, resolver));
          index++;
        }
      }
      catch (Exception ex)
      {
        throw new TdsException(20, ConnectionException.V(ex));
      }
      IQueryResult result = new QueryResult2(columns, rows);
      return result;
    }

    /// <summary>
    /// Builds one 42-value row per column from source.vP for the table. Every conditional branch
    /// adds the same number of values as its alternative, which keeps all later positions aligned
    /// whatever type a column has.
    /// </summary>
    private static ObjectList BuildColumnRows(string tableName, string catalog, ISchemaSource source, DataTypeResolver resolver)
    {
      ObjectList rows = new ObjectList();
      ItemList<SchemaRow> tableColumns = SqlSchemaBuilder.CopyToList(source.vP(tableName, 0));
      int index = 0;
      ObjectList result;
      while (index < tableColumns.b())
      {
        SchemaRow column = tableColumns.p(index);
        ObjectList row = new ObjectList();
        row.Add(catalog);
        row.Add(column.cn(ColumnNames.I));
        row.Add(column.cn(ColumnNames.E));
        row.Add(column.cn(ColumnNames.Y));
        row.Add(null);
        row.Add(null);
        row.Add(column.cn(ColumnNames.s));
        row.Add(0);
        row.Add(null);
        // The v field gives the nullable flag and the T field the other flag, both through
        // ValueHelper.e with false. Nullable also decides the 1 or 0 written after the flags.
        bool nullable = ValueHelper.e(column.cn(ColumnNames.v), false);
        bool otherFlag = ValueHelper.e(column.cn(ColumnNames.T), false);
        // GetColumnFlags puts the T flag in bit 4 and the nullable flag in bit 32. Both true gives
        // 36, only nullable gives 32, and neither gives 0.
        row.Add(SqlSchemaBuilder.GetColumnFlags(otherFlag, nullable));
        if (nullable)
        {
          row.Add(1);
        }
        else
        {
          row.Add(0);
        }
        string dataTypeName = column.cn(ColumnNames.J);
        int dataType = SqlSchemaBuilder.MapDataType(dataTypeName);
        row.Add(dataType);
        row.Add(null);
        // Only wide-string columns carry a size. ColumnSize 50 writes 50 and then 100, twice the
        // size. Every other type writes two nulls.
        if (dataType != SqlSchemaBuilder.WideStringType)
        {
          row.Add(null);
          row.Add(null);
        }
        else
        {
          int columnSize = ValueHelper.h(column.cn("ColumnSize"), 0);
          row.Add(columnSize);
          row.Add(columnSize * 2);
        }
        // Bigint and int get fixed precision (19, 10) and a null scale. Numeric reads precision
        // and scale from the source row through ValueHelper.h with 0. All other types get two
        // nulls.
        if (dataType == SqlSchemaBuilder.BigIntType)
        {
          row.Add(SqlSchemaBuilder.BigIntPrecision);
          row.Add(null);
        }
        else if (dataType == SqlSchemaBuilder.IntType)
        {
          row.Add(SqlSchemaBuilder.IntPrecision);
          row.Add(null);
        }
        else if (dataType == SqlSchemaBuilder.NumericType)
        {
          int precision = ValueHelper.h(column.cn("NumericPrecision"), 0);
          int scale = ValueHelper.h(column.cn("NumericScale"), 0);
          row.Add(precision);
          row.Add(scale);
        }
        else
        {
          row.Add(null);
          row.Add(null);
        }
        // DateTimeType covers the datetime, date and time type names from MapDataType, so all
        // three get precision 3.
        if (dataType == SqlSchemaBuilder.DateTimeType)
        {
          row.Add(SqlSchemaBuilder.DateTimePrecision);
        }
        else
        {
          row.Add(null);
        }
        row.Add(null);
        row.Add(null);
        row.Add(null);
        row.Add(null);
        row.Add(null);
        // Wide-string columns get resolver.d() at this position. Others get null, so the column
        // count stays the same.
        if (dataType == SqlSchemaBuilder.WideStringType)
        {
          row.Add(resolver.d());
        }
        else
        {
          row.Add(null);
        }
        row.Add(null);
        row.Add(null);
        row.Add(null);
        row.Add(null);
        // Wide-string columns take four values here: resolver.C(), a fixed number, resolver.N()
        // and a fixed long. Other types take null, null, 52, null. Both branches add four values.
        if (dataType == SqlSchemaBuilder.WideStringType)
        {
          row.Add(resolver.C());
          row.Add(196609);
          row.Add(resolver.N());
          row.Add(38735446068L);
        }
        else
        {
          row.Add(null);
          row.Add(null);
          row.Add(52);
          row.Add(null);
        }
        row.Add(0);
        row.Add(null);
        row.Add(null);
        row.Add(null);
        row.Add(null);
        row.Add(null);
        row.Add(null);
        row.Add(null);
        row.Add(0);
        row.Add(0);
        rows.Add(row);
        index++;
      }
      result = rows;
      return result;
    }

    /// <summary>
    /// Filters ProviderTypeTable by the data-type and best-match parameters, each run through
    /// ValueHelper.h with 0. A value of 0 means no filter for that criterion.
    /// </summary>
    public static IQueryResult GetProviderTypes(RpcParameter[] parameters)
    {
      int dataType = 0;
      int bestMatch = 0;
      ObjectList columns = SchemaTemplates.b(SchemaTemplates.Q, null);
      ObjectList rows = new ObjectList();
      IQueryResult result;
      try
      {
        int index = 0;
        // Unlike the other methods, parameters here match by name only and the loop sits inside
        // the try. A non-string value therefore surfaces as TdsException code 20 rather than as a
        // cast error.
        while (index < parameters.Length)
        {
          string name = parameters[index].I;
          if (StringComparer.a(name, SqlSchemaBuilder.DataTypeParam))
          {
            dataType = ValueHelper.h((string)parameters[index].V, 0);
          }
          else if (StringComparer.a(name, SqlSchemaBuilder.BestMatchParam))
          {
            bestMatch = ValueHelper.h((string)parameters[index].V, 0);
          }
          index++;
        }
        int typeIndex = 0;
        while (typeIndex < SqlSchemaBuilder.ProviderTypeTable.Length)
        {
          // With both values nonzero, an entry must match L() and U(). With one nonzero, only that
          // one is compared. With both 0, all twelve entries are returned. For example, a data
          // type of 131 alone keeps the two entries built with NumericType.
          if (dataType != 0 && bestMatch != 0)
          {
            if (SqlSchemaBuilder.ProviderTypeTable[typeIndex].L() == dataType && SqlSchemaBuilder.ProviderTypeTable[typeIndex].U() == bestMatch)
            {
              rows.Add(SqlSchemaBuilder.ProviderTypeTable[typeIndex].o());
            }
          }
          else if (dataType != 0)
          {
            if (SqlSchemaBuilder.ProviderTypeTable[typeIndex].L() == dataType)
            {
              rows.Add(SqlSchemaBuilder.ProviderTypeTable[typeIndex].o());
            }
          }
          else if (bestMatch != 0)
          {
            if (SqlSchemaBuilder.ProviderTypeTable[typeIndex].U() == bestMatch)
            {
              rows.Add(SqlSchemaBuilder.ProviderTypeTable[typeIndex].o());
            }
          }
          else
          {
            rows.Add(SqlSchemaBuilder.ProviderTypeTable[typeIndex].o());
          }
          typeIndex++;
        }
      }
      catch (Exception ex)
      {
        throw new TdsException(20, ConnectionException.V(ex));
      }
      result = new QueryResult2(columns, rows);
      return result;
    }

    /// <summary>
    /// Returns the SchemaTemplates.m column list with no rows.
    /// </summary>
    public static IQueryResult GetEmptyStatistics()
    {
      ObjectList columns = SchemaTemplates.b(SchemaTemplates.m, null);
      ObjectList rows = new ObjectList();
      IQueryResult result = new QueryResult2(columns, rows);
      return result;
    }

    /// <summary>
    /// Copies the collection into a new ItemList in enumeration order, so later changes to the list
    /// do not alter the source's collection. A null collection throws on GetEnumerator.
    /// </summary>
    private static ItemList<SchemaRow> CopyToList(ICollection<SchemaRow> items)
    {
      ItemList<SchemaRow> list = new ItemList<SchemaRow>();
      using (IEnumerator<SchemaRow> enumerator = items.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          SchemaRow item = enumerator.Current;
          list.Add(item);
        }
      }
      return list;
    }

    /// <summary>
    /// Builds a bit mask: flag4 sets 4 and flag32 sets 32. true and false gives 4, and true and
    /// true gives 36.
    /// </summary>
    private static int GetColumnFlags(bool flag4, bool flag32)
    {
      int flags = 0;
      if (flag4)
      {
        flags = (flags | 4);
      }
      if (flag32)
      {
        flags = (flags | 32);
      }
      return flags;
    }

    /// <summary>
    /// Maps a source type name to a type code. The comparisons use string.Equals, which is ordinal
    /// and case sensitive, so "String" or "INT" fall through to the default. A null name throws
    /// NullReferenceException, which the calling methods' catch turns into a TdsException.
    /// </summary>
    private static int MapDataType(string typeName)
    {
      int result;
      if (typeName.Equals("string"))
      {
        result = SqlSchemaBuilder.WideStringType;
      }
      else if (typeName.Equals("int") || typeName.Equals("integer"))
      {
        result = SqlSchemaBuilder.IntType;
      }
      else if (typeName.Equals("long"))
      {
        result = SqlSchemaBuilder.BigIntType;
      }
      else if (typeName.Equals("boolean") || typeName.Equals("bool"))
      {
        result = SqlSchemaBuilder.BoolType;
      }
      else if (typeName.Equals("float"))
      {
        result = SqlSchemaBuilder.RealType;
      }
      else if (typeName.Equals("double"))
      {
        result = SqlSchemaBuilder.DoubleType;
      }
      else if (typeName.Equals("decimal"))
      {
        result = SqlSchemaBuilder.NumericType;
      }
      else if (typeName.Equals("datetime") || typeName.Equals("date"))
      {
        result = SqlSchemaBuilder.DateTimeType;
      }
      else if (typeName.Equals("time"))
      {
        result = SqlSchemaBuilder.DateTimeType;
      }
      else
      {
        // Any name not listed maps to the wide-string code. Such a column then gets the size and
        // resolver values in BuildColumnRows.
        result = SqlSchemaBuilder.WideStringType;
      }
      return result;
    }
  }
}
