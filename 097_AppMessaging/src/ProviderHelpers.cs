/*
 * Static helpers that move data between operation contexts, connections and query results. A
 * connection comes either from a connection string, through ParseConnectionString, or from the
 * pooled connection that a context refers to, through GetConnectionFromContext.
 * ExecuteQueryWithKeys builds and runs a command, optionally appending key columns that the query
 * did not select and recording their names in the caller's collection. WriteSchemaRows and
 * WriteColumnRows then write the resulting rows into the context, and WriteSchemaRows also writes
 * prov: schema attributes. ReadParameters turns context attributes into query parameters.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

namespace App.Messaging {

  internal class ProviderHelpers {

    /// <summary>
    /// Every attribute is copied. A name with a colon after its first character gets its target
    /// name from StringHelper.W; a name with no colon, or one starting with a colon, keeps its
    /// name.
    /// </summary>
    internal static void CopyAttributes(AttributeBag source, AttributeBag target) {
      string[] names = source.ListAttrs();
      string targetName = "";
      int colonIndex = -1;
      for(int index = 0; index < names.Length; index++) {
        string name = names[index];
        targetName = name;
        colonIndex = name.IndexOf(':');
        bool n = colonIndex <= 0;
        if(!n) {
          targetName = StringHelper.W(name, colonIndex);
        }

        target.SetAttr(targetName, source.GetAttr(name));
      }
    }

    internal static DataConnection GetConnectionFromContext(OperationContext context) {
      // The connection is found through the _hashcode attribute of the service's _connection bag,
      // which is used as the key into ConnectionPool.
      object service = context.wP("language.service");
      DataConnection connection = null;
      string hashCode = "";
      bool t = service != null && service is ConnectionWrapper;
      if(t) {
        ConnectionWrapper wrapper = (ConnectionWrapper)service;
        AttributeBag connectionInfo = wrapper.CI("_connection");
        t = connectionInfo != null;
        if(t) {
          hashCode = connectionInfo.GetAttr("_hashcode");
          connection = ConnectionPool.n().x(hashCode);
        }
      }

      // Every failure on the way ends in the same providercore error, including a service that is
      // not a ConnectionWrapper. Its argument is the hash code, or empty when none was read.
      t = connection == null;
      if(t) {
        string code = "providercore";
        string message = "Unable to open the connection [{0}].";
        object[] args = new object[1];
        args[0] = hashCode;
        throw ConnectionErrors.V(code, message, args);
      }

      DataConnection result;
      result = connection;

      return result;
    }

    internal static DataConnection ParseConnectionString(string connectionString) {
      DataConnection connection = new DataConnection();
      System.Data.Common.DbConnectionStringBuilder builder = null;
      string propertyName;
      bool m;
      try {
        // Keys are parsed by DbConnectionStringBuilder, so quoting and escaping follow its rules.
        // Spaces are then removed from each key, so "OAuth Client Id" becomes the property
        // OAuthClientId.
        builder = new System.Data.Common.DbConnectionStringBuilder();
        builder.ConnectionString = connectionString;
        foreach(string key in builder.Keys) {
          propertyName = key.Replace(" ", "");
          connection.SetProperty(propertyName, (string)builder[key]);
        }

        // Setting sections are loaded after the explicit keys have been applied, and the two
        // normalization defaults are set after that.
        connection.LoadSettingSections();
        // NormalizeSchema and NormalizeQuery are each set to true when FormatHelpers.jY returns
        // true for their current value.
        m = !FormatHelpers.jY(connection.r("Normalizeschema"));
        if(!m) {
          connection.SetProperty("NormalizeSchema", "true");
        }

        m = !FormatHelpers.jY(connection.r("NormalizeQuery"));
        if(!m) {
          connection.SetProperty("NormalizeQuery", "true");
        }
      } catch(System.Exception ex) {
        // Any failure, including a malformed string, surfaces as a ConnectorException2 with code
        // getconnection that carries only the original message.
        throw new ConnectorException2("getconnection", ex.Message);
      }

      DataConnection result;
      result = connection;

      return result;
    }

    /// <summary>
    /// Parameters come from two forms, added in this order: indexed paramname, paramvalue and
    /// paramtype attributes first, then named param: attributes.
    /// </summary>
    public static ResultList<QueryParam> ReadParameters(OperationContext context) {
      ResultList<QueryParam> parameters = new ResultList<QueryParam>();
      int nameCount = context.CB().GetAttrCount("paramname");
      int typeCount = context.CB().GetAttrCount("paramtype");
      string name;
      string value;
      QueryParam parameter;
      bool q;
      int index;
      for(index = 0; index < nameCount; index++) {
        name = context.vU("paramname", index);
        value = context.vU("paramvalue", index);
        parameter = new QueryParam(name, value);
        // The type defaults to "string". The paramtype at the same index replaces it unless
        // typeCount is below the index or FormatHelpers.jY returns true for that paramtype.
        parameter.e = "string";
        q = typeCount < index || FormatHelpers.jY(context.vU("paramtype", index));
        if(!q) {
          parameter.e = context.vU("paramtype", index);
        }

        parameters.Add(parameter);
      }

      // Named parameters lose the param: prefix, so param:id becomes id, and they always keep the
      // type "string".
      string[] namedParams = context.CB().ListAttrs("param:*");
      q = namedParams == null || !(namedParams.Length > 0);
      if(!q) {
        for(index = 0; index < namedParams.Length; index++) {
          name = namedParams[index].Substring("param:".Length);
          value = context.we(namedParams[index]);
          parameter = new QueryParam(name, value);
          parameter.e = "string";
          parameters.Add(parameter);
        }
      }

      ResultList<QueryParam> result;
      result = parameters;

      return result;
    }

    /// <summary>
    /// Writes the schema as prov: attributes on context.Co(), then writes every row of the owner
    /// into the context.
    /// </summary>
    internal static void WriteSchemaRows(ConnectionOwner owner, OperationContext context, CellCollection hiddenColumns) {
      int rowCount = 0;
      AttributeBag schemaInfo = context.Co();
      string columnNames = "";

      DataTable schema = owner.GetScriptSchema();
      List<string> columns = new List<string>();
      // The order of the schema rows fixes the index that GetValue uses below, so the columns list
      // must stay in schema order. For a column named Id, this sets prov:Id@type, prov:Id@iskey,
      // prov:Id@hidden, prov:Id@ordinal and prov:Id@basetable.
      foreach(DataRow row in schema.Rows) {
        string columnName = FormatHelpers.jm(((string)row["ColumnName"]));
        string dataType = DataTypes.Y(((System.Type)row["DataType"]));
        object baseTable = row["BaseTableName"];
        int ordinal = (int)row["ColumnOrdinal"];
        bool isKey = (bool)row["IsKey"];
        bool hidden = hiddenColumns != null && hiddenColumns.Contains(columnName);

        columns.Add(columnName);

        if(columnNames.Length > 0) {
          columnNames += ",";
        }

        columnNames += columnName;
        schemaInfo.SetAttr("prov:" + columnName + "@type", dataType);
        schemaInfo.SetAttr("prov:" + columnName + "@iskey", isKey.ToString());
        schemaInfo.SetAttr("prov:" + columnName + "@hidden", hidden.ToString());
        schemaInfo.SetAttr("prov:" + columnName + "@ordinal", ordinal.ToString());
        // A DBNull base table name is stored as an empty string.
        schemaInfo.SetAttr("prov:" + columnName + "@basetable", baseTable == DBNull.Value ? "" : baseTable.ToString());
      }

      // Names are joined with commas in schema order; for example, columns Id and Name give
      // "Id,Name".
      schemaInfo.SetAttr("prov:columnnames", columnNames);
      // Each row writes its values by column name. A null value is passed through as null and any
      // other value is formatted with FormatHelpers.jw. context.Cs() is then called once per row.
      while(owner.MoveNext()) {
        for(int index = 0; index < columns.Count; index++) {
          object value = owner.GetValue(index);
          context.vL(columns[index], value == null ? null : FormatHelpers.jw(value));
        }

        rowCount++;
        context.Cs();
      }

      // Written after the loop, so it equals the number of MoveNext calls that returned true.
      schemaInfo.SetAttr("prov:count", "" + rowCount);
    }

    /// <summary>
    /// Uses the same row loop as WriteSchemaRows, but column names come from owner.GetColumnList,
    /// values use ToString, and no prov: attributes or count are written.
    /// </summary>
    internal static void WriteColumnRows(ConnectionOwner owner, OperationContext context) {
      System.Collections.Generic.List<string> columns = new System.Collections.Generic.List<string>();
      foreach(AttributeBag column in owner.GetColumnList()) {
        columns.Add(column.GetAttr("ColumnName"));
      }

      while(owner.MoveNext()) {
        for(int index = 0; index < columns.Count; index++) {
          object value = owner.GetValue(index);
          context.vL(columns[index], value == null ? null : value.ToString());
        }

        context.Cs();
      }
    }

    /// <summary>
    /// Passes null for hiddenKeys, so no key columns are added to the query.
    /// </summary>
    internal static ConnectionOwner ExecuteQuery(DataConnection connection, string query, ResultList<QueryParam> parameters, int mode) {
      ConnectionOwner result = ExecuteQueryWithKeys(connection, query, parameters, mode, null);

      return result;
    }

    internal static ConnectionOwner ExecuteQueryWithKeys(DataConnection connection, string query, ResultList<QueryParam> parameters, int mode, CellCollection hiddenKeys) {
      ConnectionOwner result;
      try {
        QueryBuilder builder = new QueryBuilder();
        builder.y = new CommandExecutor();
        builder.N = connection;
        builder.y.SetConnection(connection);
        builder.r(parameters);
        builder.bax = mode;
        builder.bay = 0;
        CommandDefinition command = null;
        // Mode 4 is also set on the executor, in addition to builder.bax.
        bool k = !(mode == 4);
        if(!k) {
          builder.y.SetExecutionMode(4);
        }

        command = CommandDefinition.l(query);
        // Key columns are added only when hiddenKeys is not null and Capabilities.m returns false
        // for command.c().
        k = hiddenKeys == null || Capabilities.m(command.c());
        if(!k) {
          // Each IsKey column of the table in command.beg.B is added to hiddenKeys unless
          // StringHelper.m matches its name with the F of a selected column.
          ResultList<AttributeBag> columns = connection.GetColumns(command.beg.B);
          using(Enumerator<AttributeBag> columnEnumerator = columns.k()) {
            while(columnEnumerator.MoveNext()) {
              AttributeBag column = columnEnumerator.get_Current();
              bool isKey = ValueConverter.l(column.GetAttr("IsKey"));
              string columnName = column.GetAttr("ColumnName");
              if(isKey) {
                bool selected = false;
                using(Enumerator<ColumnSpec> specEnumerator = command.beg.D.k()) {
                  while(specEnumerator.MoveNext()) {
                    ColumnSpec spec = specEnumerator.get_Current();
                    string specName = spec.F;
                    if(StringHelper.m(specName, columnName)) {
                      selected = true;
                      break;
                    }
                  }
                }
                if(!selected) {
                  hiddenKeys.Add(columnName);
                }
              }
            }
          }
          // Every name in hiddenKeys, including any the caller passed in, is appended to the
          // selected columns as a ColumnSpec built from that name twice. The caller's collection
          // therefore ends up listing every appended column.
          for(int index = 0; index < hiddenKeys.j(); index++) {
            string keyName = (string)hiddenKeys.H(index);
            command.beg.D.Add(new ColumnSpec(keyName, keyName));
          }
        }

        result = builder.T(command);
      } catch(System.Exception ex) {
        // Any failure surfaces as a ConnectorException2 with code executequery that carries the
        // original message.
        throw new ConnectorException2("executequery", ex.Message);
      }

      return result;
    }
  }
}
