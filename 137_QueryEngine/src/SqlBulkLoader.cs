using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Threading;

namespace QueryEngine
{
  /// <summary>
  /// Performs bulk copy operations to quickly transfer data to an SQL server.
  /// </summary>
  internal sealed class SqlBulkLoader : DbCommandBuilder
  {
    private BulkConnection bulkConnection;
    private DbTransaction transaction;
    private string destinationTable;
    private IColumnInfo[] columns;
    private SyncOptions options;

    /// <summary>
    /// Initializes the loader with the given connection and options.
    /// </summary>
    public void Initialize(BulkConnection connection, SyncOptions syncOptions)
    {
      bulkConnection = connection;
      options = syncOptions;
    }

    public void ResolveDestinationTable(TableInfo table)
    {
      if (bulkConnection != null)
      {
        destinationTable = bulkConnection.GetTableName(table);
      }
    }

    /// <summary>
    /// Column mappings.
    /// </summary>
    public void SetColumns(IColumnInfo[] columnInfos)
    {
      columns = columnInfos;
    }

    /// <summary>
    /// Gets the table name.
    /// </summary>
    /// <returns></returns>
    public string GetDestinationTable()
    {
      string result = destinationTable;
      return result;
    }

    /// <summary>
    /// Executes the strategy
    /// </summary>
    /// <param name="table">DataTable with data to push to DB</param>
    public void WriteToServer(DataTable table)
    {
      // ** Ensure all assemblies and classes are populated for reflection
      EnsureBulkCopyTypes();

      // EnsureBulkCopyTypes only fills the shared cache; both the bulk copy type and the "Default"
      // options value must be found, or nothing can be written.
      if (typeCache == null || !typeCache.IsLoaded())
      {
        throw new CdcException(
            "SQLServerDataAccess",
            "There is no SqlBulkCopy class in the SqlClient assembly.");
      }

      object sqlBulkCopy = null;
      // The instance is created by reflection so that the loader works with whichever SqlClient
      // assembly the open connection comes from, without a compile-time reference to either one.
      try
      {
        // ** Create an instance of SqlBulkCopy
        sqlBulkCopy =
            Activator.CreateInstance(
                typeCache.BulkCopyType,
                bulkConnection.GetConnection(),
                typeCache.CopyOptionsValue,
                transaction);

        // ** Set properties
        typeCache.BulkCopyType.GetProperty("DestinationTableName").SetValue(sqlBulkCopy, destinationTable, null);
        // Timeout and batch size come from the options given to Initialize, so Initialize must
        // have been called before WriteToServer.
        typeCache.BulkCopyType.GetProperty("BulkCopyTimeout").SetValue(sqlBulkCopy, options.Timeout, null);
        typeCache.BulkCopyType.GetProperty("BatchSize").SetValue(sqlBulkCopy, options.BatchSize, null);

        // ** Map columns
        if (columns != null && columns.Length > 0)
        {
          // Mappings are added only when columns were set; with no columns, SqlBulkCopy keeps its
          // default mapping by ordinal position.
          var dColumnMappings =
                  typeCache
                      .BulkCopyType.GetProperty("ColumnMappings")
                      .GetValue(sqlBulkCopy, null);

          var dColumnMappingsCollectionAddMethod =
                  typeCache
                      .BulkCopyType.GetProperty("ColumnMappings")
                      .PropertyType.GetMethod(
                          "Add",
                          new Type[] { typeof(string), typeof(string) });

          for (var j = 0; j < columns.Length; j++)
          {
            // Each column is mapped to itself by its bracketed name, so the DataTable column names
            // must match the destination names.
            dColumnMappingsCollectionAddMethod.Invoke(
                    dColumnMappings,
                    new[] { QuoteIdentifier(columns[j].GetName()), QuoteIdentifier(columns[j].GetName()) });
          }
        }

        // ** Call WriteToServer
        var dMethod =
                typeCache.BulkCopyType.GetMethod(
                    "WriteToServer",
                    new Type[] { typeof(DataTable) });
        // Exceptions thrown inside the invoked members come back wrapped in
        // TargetInvocationException; the catch below unwraps them.
        dMethod.Invoke(sqlBulkCopy, new object[] { table });
      }
      catch (TargetInvocationException ex)
      {
        // ** Get latest inner exception
        Exception inner = ex;
        // Walks down to the innermost exception so callers see the SqlClient error itself rather
        // than the reflection wrapper.
        while (inner.InnerException != null)
          inner = inner.InnerException;
        throw inner;
      }
      finally
      {
        // ** Close sqlBulkCopy stream if an instance exists
        if (sqlBulkCopy != null)
        {
          // Close runs whether the write succeeds or fails, so the bulk copy stream is released on
          // every path once an instance exists.
          MethodInfo dMethod =
                  typeCache.BulkCopyType.GetMethod("Close");
          dMethod.Invoke(sqlBulkCopy, null);
        }
      }
    }

    public void SetTransaction(DbTransaction dbTransaction)
    {
      transaction = dbTransaction;
    }

    public void Release()
    {
    }

    /// <summary>
    /// A name such as Order becomes [Order]; a closing bracket inside the name is not escaped here.
    /// </summary>
    public string QuoteIdentifier(string name)
    {
      string result = ('[' + name + ']');
      return result;
    }

    /// <summary>
    /// Double-checked locking: the cache is static and shared by every loader, so it is filled at
    /// most once even when several threads write at the same time.
    /// </summary>
    private void EnsureBulkCopyTypes()
    {
      if (!typeCache.IsLoaded())
      {
        lock (typeCache)
        {
          if (!typeCache.IsLoaded())
          {
            // The assembly is taken from the live connection's type, so the connection must exist
            // before the first write; with no connection the cache stays empty.
            DbConnection dbConnection = bulkConnection.GetConnection();
            if (dbConnection != null)
            {
              // **
              // * Get SqlBulkCopy type, reads assembly from connection
              // *
              var assembly = dbConnection.GetType().Assembly;

              // **
              // * The assembly has two classes marked as SqlBulkCopy.  The following piece
              // * of code filters the classes of interest and selects the one supported.
              // * If the assembly is 'Sqlclient', it is the equivalent of doing something
              // * like :
              // *     typeCache.BulkCopyType = typeof(System.Data.SqlClient.SqlBulkCopy);
              // *
              // **
              string[] bulkCopyTypeNames = new string[] { @"Microsoft.Data.SqlClient.SqlBulkCopy", @"System.Data.SqlClient.SqlBulkCopy" };
              // Microsoft.Data.SqlClient is tried before System.Data.SqlClient; the first type
              // that the assembly actually contains wins.
              foreach (string fBulkCopyTypeName in bulkCopyTypeNames)
              {
                typeCache.BulkCopyType = assembly.GetType(
                        fBulkCopyTypeName);
                if (typeCache.BulkCopyType != null)
                {
                  break;
                }
              }

              // **
              // * The assembly has two classes marked as SqlBulkCopyOptions.  The following piece
              // * of code filters the classes of interest and selects the one supported.
              // * If the assembly is 'Sqlclient', it is the equivalent of doing something
              // * like :
              // *     System.Type bulkCopyOptions = typeof(System.Data.SqlClient.SqlBulkCopyOptions);
              // *
              // **
              Type bulkCopyOptions = null;
              string[] bulkCopyOptionTypeNames = new string[] { @"Microsoft.Data.SqlClient.SqlBulkCopyOptions", @"System.Data.SqlClient.SqlBulkCopyOptions" };
              foreach (string fBulkCopyOptionTypeName in bulkCopyOptionTypeNames)
              {
                bulkCopyOptions = assembly.GetType(
                        fBulkCopyOptionTypeName);
                if (bulkCopyOptions != null)
                {
                  break;
                }
              }
              if (bulkCopyOptions != null)
              {
                FieldInfo[] bulkCopyFields = bulkCopyOptions.GetFields(BindingFlags.Public | BindingFlags.Static);
                foreach (FieldInfo field in bulkCopyFields)
                {
                  // Only the "Default" member of the options enum is used, so no other bulk copy
                  // options are ever passed to the constructor.
                  if (StringUtil.AreEqual(field.Name, "Default"))
                  {
                    typeCache.CopyOptionsValue = field.GetValue(null);
                    break;
                  }
                }
              }
            }
          }
        }
      }
    }

    public SqlBulkLoader()
    {
    }

    /// <summary>
    /// Static, so the type lookup is done once per process and then shared by every loader
    /// instance.
    /// </summary>
    private static BulkCopyTypeCache typeCache = new BulkCopyTypeCache();

    private sealed class BulkCopyTypeCache
    {
      public Type BulkCopyType;
      public object CopyOptionsValue;

      /// <summary>
      /// The cache counts as loaded only when both the bulk copy type and the options value were
      /// found.
      /// </summary>
      public bool IsLoaded()
      {
        bool result;
        var typeMissing = BulkCopyType == null;
        if ((typeMissing))
        {
          result = false;
        }
        else
        {
          var optionsMissing = CopyOptionsValue == null;
          if ((optionsMissing))
          {
            result = false;
          }
          else
          {
            result = true;
          }
        }
        return result;
      }
    }
  }
}
