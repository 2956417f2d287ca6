/*
 * Runs one query for a request context and streams its result as rows. Execute takes the SQL text
 * under "query", or else a statement and parameters already stored in the context, builds a
 * PlanOwner, opens a reader through the data access object or its wrapped inner connection, and
 * hands the reader to WriteSchema. WriteSchema maps column names to ordinals, may emit one schema
 * entry per column, then writes each row, converting non-string values through dataValue, which
 * Execute must set first.
 */
using System;
using System.Runtime;

namespace Archiving {
  internal sealed class QueryExecutor2 : IRequestHandler, CreateProvider {
    private string nextRow;

    private DataValue dataValue;

    /// <summary>
    /// Set when the context supplies a rows@next value; it suppresses the per-column schema entries
    /// in WriteSchema.
    /// </summary>
    private bool hasNextRowOption = false;

    public string GetEmptyValue() {
      string text = "";
      return text;
    }

    public void Execute(IConnectionContext dataaccess) {
      IConfigSource request = dataaccess.YS();
      string commandText = request.pi("query");
      SqlStatement query = ParseQuery(dataaccess, commandText);
      PlanOwner queryInfo;
      // This local shadows the field nextRow; WriteSchema reads the field, which only
      // SetNextRowsToken assigns.
      string nextRow = dataaccess.oC("rows@next");
      CommandParameterList queryParameters = new CommandParameterList();
      if (dataaccess.oo("connection") is EvdeFenConnection) {
        dataValue = ((EvdeFenConnection)dataaccess.oo("connection")).GetWriteCache();
      } else {
        dataValue = DataValue.l.V();
      }

      // Without SQL text the context must already hold a parsed statement; if it has none, Execute
      // returns without reading anything.
      if (query == null) {
        query = (SqlStatement)dataaccess.oo("query");
        if (query == null) {
          return;
        }

        queryParameters = (CommandParameterList)dataaccess.oo("parameters");
        string queryId = (string)dataaccess.oo("queryid");
        queryInfo = new PlanOwner(query, (query.GetNode() == null) ? 4 : 1, queryId);
        KeyedStore<string, object> queryInfoOptions = new KeyedStore<string, object>();
        queryInfo.w(queryInfoOptions);
        string[] keys = request.YY();
        foreach (string key in keys) {
          object val;
          int num = request.pg(key);
          // A key with several values is copied as a string array, e.g. three values become
          // string[3]; a single-valued key is copied as one value.
          if (num > 1) {
            string[] val2 = new string[num];
            int i = 0;
            while (i < num) {
              val2[i] = request.ST(key, i);
              i++;
            }

            val = val2;
          } else {
            val = request.pi(key);
          }

          queryInfoOptions.e(key, val);
        }

        if (nextRow != null && nextRow.Length > 0) {
          queryInfoOptions.e("rows@next", new FCy(nextRow));
          this.hasNextRowOption = true;
        }
      } else {
        queryInfo = new PlanOwner(query, (query.GetNode() == null) ? 4 : 1);
      }

      ConnectionCore dataAccess = (ConnectionCore)dataaccess.oo("dataaccess");
      QueryRequest part = null;
      CacheReader reader = null;
      try {
        // When GetInner returns an object, the reader is created and run on it instead of on the
        // outer data access object.
        ConnectionCore wrapped = dataAccess.GetInner();
        if (wrapped != null) {
          part = wrapped.CreateReader(queryInfo);
          reader = wrapped.ExecuteReader(part, queryParameters, 0);
        } else {
          part = dataAccess.CreateReader(queryInfo);
          reader = dataAccess.ExecuteReader(part, queryParameters, 0);
        }

        reader.lo(this);
        WriteSchema(dataaccess, reader);
      } catch (Exception innerException) {
        Exception ex = innerException;
        throw ExceptionFactory.WrapWithOption(ex, ErrorCode.DS11);
      } finally {
        // Cleanup calls on reader and request run even after a failure, and their own exceptions
        // are swallowed so they cannot replace the original DS11 error.
        if (reader != null) {
          try {
            reader.gF();
          } catch (Exception) {
          }
        }

        if (part != null) {
          try {
            part.kT();
          } catch (Exception) {
          }
        }
      }
    }

    /// <summary>
    /// Columns are keyed by lower-cased DefaultExpression, falling back to AliasName when that is
    /// null, each mapping to its index; rows@next takes the next index, e.g. three columns map to
    /// 0, 1, 2 and rows@next to 3. Returns at once when the reader has no column metadata.
    /// </summary>
    public void WriteSchema(IConnectionContext dataaccess, CacheReader reader) {
      ConnectionSettings tableBuilder = new ConnectionSettings();
      ColumnDefinition[] fieldMetadata = reader.go();
      if (fieldMetadata == null) {
        return;
      }

      for (int i = 0; i < fieldMetadata.Length; i++) {
        ColumnDefinition fieldInfo = fieldMetadata[i];
        string columnName = ((fieldInfo.DefaultExpression() == null) ? fieldInfo.AliasName() : fieldInfo.DefaultExpression());
        tableBuilder.V(columnName.ToLower(), i);
      }

      tableBuilder.V("rows@next", fieldMetadata.Length);
      if (!this.hasNextRowOption) {
        for (int i = 0; i < fieldMetadata.Length; i++) {
          ColumnDefinition fieldInfo = fieldMetadata[i];
          dataaccess.lN("Ordinal", string.Concat(i));
          dataaccess.lN("@isschema", "true");
          dataaccess.lN("IsKey", fieldInfo.IsReadOnly() ? "true" : "false");
          dataaccess.lN("NumericScale", string.Concat(fieldInfo.Rank()));
          dataaccess.lN("NumericPrecision", string.Concat(fieldInfo.Digits()));
          dataaccess.lN("ColumnSize", string.Concat(fieldInfo.Length()));
          dataaccess.lN("DataTypeName", MetadataHelpers.GetTypeName(fieldInfo.Precision()));
          dataaccess.lN("Description", fieldInfo.CollationName());
          dataaccess.lN("IsAutoIncrement", fieldInfo.IsExpression() ? "true" : "false");
          dataaccess.lN("BaseCatalogName", fieldInfo.Name());
          dataaccess.lN("BaseSchemaName", fieldInfo.TypeName());
          dataaccess.lN("BaseTableName", fieldInfo.TableName());
          dataaccess.lN("TableName", fieldInfo.DefaultValue());
          dataaccess.lN("BaseColumnName", fieldInfo.AliasName());
          dataaccess.lN("ColumnName", fieldInfo.DefaultExpression());
          dataaccess.YE();
        }
      }

      // The context is cast to WVd for its row writer, so any other context type throws here.
      WUG writer = ((WVd)dataaccess).r();
      CookieCollection tableRow = null;
      bool rowNextSent = false;
      // Each row gets fresh storage sized from the map; every field is read with ig(i, 16), and
      // values that are not strings pass through dataValue.BC.
      while (reader.ga()) {
        tableRow = new CookieCollection(tableBuilder.al());
        tableRow.U(tableBuilder.al());
        for (int i = 0; i < fieldMetadata.Length; i++) {
          object val = reader.ig(i, 16);
          if (!(val is string)) {
            tableRow.D(i, dataValue.BC(val));
          } else {
            tableRow.D(i, (string)val);
          }
        }

        // Only the first row written carries the rows@next token.
        if (!rowNextSent && nextRow != null) {
          tableRow.D((int)tableBuilder.O("rows@next"), nextRow);
          rowNextSent = true;
        }

        RowSettings dataRow = new RowSettings(false, tableBuilder, tableRow, (CookieCollection)null);
        RowPayload dataSetRow = new RowPayload((string)null, dataRow);
        writer.nt(dataSetRow);
      }

      if (!rowNextSent && nextRow != null && tableRow != null) {
        tableRow.D((int)tableBuilder.O("rows@next"), nextRow);
      }
    }

    /// <summary>
    /// Blank SQL yields null so Execute falls back to the stored statement; a parse error throws
    /// only when no node was produced, and failures while applying the context's parameters are
    /// rethrown with DS11.
    /// </summary>
    private static SqlStatement ParseQuery(IConnectionContext dataaccess, string sql) {
      if (StringUtil.IsBlank(sql)) {
        return null;
      }

      SqlStatement query = SqlStatement.Parse(sql);
      if (query.GetNode() == null && query.GetError() != null) {
        throw ErrorFactory3.I(ErrorCode.DS11, StringUtil.GetExceptionMessage(query.GetError()));
      }

      try {
        CommandParameterList sqlParams = (CommandParameterList)dataaccess.oo("parameters");
        ConnectionFactory3.r(query, sqlParams, AggregateCall.R);
      } catch (Exception innerException) {
        Exception ex = innerException;
        throw ExceptionFactory.WrapWithOption(ex, ErrorCode.DS11);
      }

      return query;
    }

    public void OnNotify(object cell) {
    }

    /// <summary>
    /// Stores the token that WriteSchema places in the first row.
    /// </summary>
    public void SetNextRowsToken(FCy next) {
      nextRow = next.G();
    }
  }
}
