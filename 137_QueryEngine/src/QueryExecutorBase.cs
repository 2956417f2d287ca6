/*
 * Runs a stored query against a cache connection and writes its result into a document.
 * WriteReport binds connection, query and parameters from the document's attributes, runs the
 * Prepare hook and creates any missing cache tables for the statement. It then executes the query
 * once and passes the reader to the subclass's Dispatch, which uses ReadRows or ReadRowCount.
 * Failures are rethrown as CdcException, and the reader and cursor are released in every case.
 */
using System;

namespace QueryEngine {
  internal abstract class QueryExecutorBase : IReportWriter {
    protected internal IDocumentEditor Context;
    protected internal DataConnection Connection;
    protected internal CommandParameter QueryDef;
    protected internal ExecutionContext ParameterSet;
    protected internal IExecutionSource Session;
    protected internal ColumnResolver SqlBuilder;

    /// <summary>
    /// Always returns null; the output goes to the document passed to WriteReport.
    /// </summary>
    public string GetReport() {
      string report = null;
      return report;
    }

    public void WriteReport(IDocumentEditor document) {
      Bind(document);
      Prepare();
      ExecuteAll();
      // Bind, Prepare and ExecuteAll must finish first, because the query below needs Session and
      // its tables must exist in the cache before it runs.
      IResultCursor cursor = null;
      DataReader reader = null;
      try {
        DbRequest request = new DbRequest(QueryDef, 1);
        cursor = Session.Prepare(request);
        reader = Session.ExecuteReader(cursor, ParameterSet, 0);
        Dispatch(reader);
      } catch (Exception ex) {
        // Every failure is wrapped with the message from StringUtil.GetErrorMessage and keeps the
        // original as the inner exception, including one thrown by Dispatch.
        throw new CdcException("Core", StringUtil.GetErrorMessage(ex), ex);
      } finally {
        // Errors from Close and Reset are swallowed so that they cannot replace an exception
        // already propagating from the try block.
        if (reader != null) {
          try {
            reader.Close();
          } catch (Exception) {
          }
        }

        if (cursor != null) {
          try {
            cursor.Reset();
          } catch (Exception) {
          }
        }
      }
    }

    protected internal virtual void Prepare() {
    }

    protected internal abstract void Dispatch(DataReader reader);

    protected internal void Bind(IDocumentEditor document) {
      Context = document;
      // An attribute of the wrong type throws InvalidCastException at these casts.
      Connection = (DataConnection)document.GetAttribute("connection");
      QueryDef = (CommandParameter)document.GetAttribute("query");
      ParameterSet = (ExecutionContext)document.GetAttribute("parameters");
      SqlBuilder = new ColumnResolver(Connection, null);
      try {
        Session = Connection.CreateCacheConnection(false);
      } catch (Exception ex) {
        throw new CdcException("Core", StringUtil.GetErrorMessage(ex), ex);
      }
    }

    protected internal void ExecuteAll() {
      DbObject statement = QueryDef.GetStatement();
      // A join creates each of its tables; any other statement has a single table.
      if (statement is JoinStatement) {
        NodeList<TableInfo> tables = ((JoinStatement)statement).GetTables();
        foreach (TableInfo table in tables) {
          CreateTableIfMissing(table);
        }
      } else {
        CreateTableIfMissing(statement.GetTable());
      }
    }

    protected internal void ReadRows(DataReader reader) {
      if (reader == null) {
        return;
      }

      IColumnInfo[] columns = reader.GetColumns();
      if (columns == null) {
        return;
      }

      ConnectionContext3 columnMap = new ConnectionContext3();
      for (int index = 0; index < columns.Length; index++) {
        IColumnInfo column = columns[index];
        // Column names are stored in lower case and mapped to their position in the result.
        string name = column.GetName().ToLower();
        columnMap.Add(name, index);
      }

      IDocumentNode node = Context.CreateNode();
      node.SetStreaming(true);
      // Each row is added and flushed on its own, so a streaming node receives rows as they are
      // read. The loop runs while HasRows returns true.
      while (reader.HasRows()) {
        JsonArray row = new JsonArray(columnMap.GetCount());
        row.SetSize(columnMap.GetCount());
        node.SetColumnMap(columnMap);
        for (int index = 0; index < columns.Length; index++) {
          // Every value is fetched through GetMappedValue with the argument 16 and cast to string,
          // so a non-string result throws InvalidCastException here.
          string value = (string)reader.GetMappedValue(index, 16);
          row.Set(index, value);
        }

        node.AddRow(row);
        Context.Flush();
      }
    }

    protected internal void ReadRowCount(DataReader reader) {
      if (reader == null) {
        return;
      }

      int count = reader.RowCount();
      // The count is stored as text under the @affectedrows key.
      Context.SetValue("@affectedrows", "" + count);
      Context.Flush();
    }

    private void CreateTableIfMissing(TableInfo table) {
      // Existing tables are left alone. For a new table, the column layout is read through
      // SqlBuilder for the connection's catalog and schema and turned into a create statement.
      if (!ColumnSpecFactory.TableExists(Session, table)) {
        IResultCursor cursor = null;
        DataReader reader = null;
        try {
          IColumnInfo[] columns = SqlBuilder.GetProcedures(Connection.GetCatalogName(), Connection.GetSchemaName(), table.GetName(), null);
          CommandParameter command = CommandParameter.Create(BuildCreateTableSql(table, columns));
          cursor = Session.Prepare(new DbRequest(command, 1));
          reader = Session.ExecuteReader(cursor, null, 0);
        } catch (Exception ex) {
          throw new CdcException("Core", StringUtil.GetErrorMessage(ex), ex);
        } finally {
          if (reader != null) {
            try {
              reader.Close();
            } catch (Exception) {
            }
          }

          if (cursor != null) {
            try {
              cursor.Reset();
            } catch (Exception) {
            }
          }
        }
      }
    }

    private static string BuildCreateTableSql(TableInfo table, IColumnInfo[] columns) {
      SqlDialect dialect = SqlDialect.Create();
      dialect.SetStatement(new TableIdentifier(null));
      dialect.SetTable(table);
      NodeList<ColumnDefinition> definitions = new NodeList<ColumnDefinition>();
      for (int index = 0; index < columns.Length; index++) {
        IColumnInfo column = columns[index];
        ColumnDefinition definition = new ColumnDefinition();
        definition.Name = column.GetColumnName();
        // Size and scale are turned into strings by concatenation; for example, 10 becomes "10".
        definition.Size = "" + column.GetColumnSize();
        definition.Scale = "" + column.GetNumericScale();
        definition.DataType = IdentifierValidator.GetTypeName(column.GetDataType());
        definition.IsNullable = column.IsNullable();
        definition.IsKey = column.IsKey();
        definitions.Add(definition);
      }

      dialect.SetColumns(definitions);
      string sql = dialect.Build();
      return sql;
    }
  }
}
