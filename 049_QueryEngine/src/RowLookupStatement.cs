/*
 * Serves a SELECT from rows held in the connection's extra properties, or through a local view
 * when QueryCacheOnly is set. For a DISTINCT select, PrepareSelect checks the first cached row for
 * each selected column. If any column is missing, it rewrites the statement into a non-distinct
 * query filtered on that row's searchable values, and ExecuteQuery then runs that through the base
 * query. Otherwise the cached rows are wrapped in an ObjectResultSet bound to the column lookup.
 * hasMissingColumn links the two methods, so PrepareSelect must run first.
 */
using System;
using System.Globalization;

namespace QueryEngine {

  internal sealed class RowLookupStatement : AutoCacheQuery {
    private bool hasMissingColumn = false;

    protected internal override void PrepareSelect() {
      // With QueryCacheOnly on, preparation is skipped entirely, and ExecuteQuery takes the
      // local-view path.
      if (!connection.GetBool(SettingKey.QueryCacheOnly, false)) {
        base.PrepareSelect();
        LoadTableColumns();
        ColumnCollection2 columns = null;
        string tableName = TableName == null ? null : TableName.GetColumnName();
        if (columnLookup != null && tableName != null) {
          // Metadata is keyed by the lower-cased table name; columns stays null when there is no
          // entry.
          string key = tableName.ToLower();
          if (columnLookup.ContainsKey(key)) {
            columns = columnLookup.GetItem(key);
          }
        }
        ColumnSource query = m_cur.GetSelectQuery();
        if (query != null && query.IsDistinct()) {
          TypedList<ColumnSpec2> rows = GetCachedRows();
          if (rows != null && rows.CountItems() > 0) {
            ColumnSpec2 row = rows.GetAt(0);
            if (columns != null && m_cur.GetSelectQuery().GetTableSources().GetCount() > 0) {
              foreach (ColumnBase column in m_cur.GetSelectQuery().GetTableSources()) {
                // A column counts as missing when the first row returns null for its name. The
                // check stops at the first one.
                if (row.GetString(column.GetName()) == null) {
                  hasMissingColumn = true;
                  break;
                }
              }
              if (hasMissingColumn) {
                // The lookup query is parsed only to borrow its WHERE condition. That condition is
                // printed after the original select with DISTINCT turned off, and the printed text
                // replaces the statement.
                SqlText lookup = BuildLookupQuery(tableName, columns, row);
                FormulaPrinter printer = FormulaPrinter.Create();
                query.SetDistinct(false);
                printer.Print(query);
                printer.PrintWhere(lookup.GetSelectQuery().GetHavingCondition());
                ReplaceStatement(SqlText.Parse(printer.GetText()));
              }
            }
            else if (columns == null) {
              throw new SinkException("", ErrorFactory.Format("The table '{0}' was not found in the metadata database.", new object[] { tableName }));
            }
          }
        }
      }
    }

    protected internal override DbConnection2 ExecuteQuery() {
      DbConnection2 result;
      if (connection.GetBool(SettingKey.QueryCacheOnly, false)) {
        LocalViewStatement localView = new LocalViewStatement();
        localView.SetStatement(m_cur);
        localView.SetConnection(connection);
        localView.SetCommandOptions(GetCommandOptions());
        localView.ConfigureOptions();
        result = localView.ExecuteQuery();
      }
      else if (hasMissingColumn) {
        result = base.ExecuteQuery();
      }
      else {
        TypedList<ColumnSpec2> rows;
        ExtraProperties extra = connection.GetExtraProperties();
        // Without extra properties an empty row list is used.
        if (extra != null) {
          rows = GetCachedRows();
        }
        else {
          rows = new TypedList<ColumnSpec2>();
        }
        SqlText statement = m_cur;
        if (m_cur.GetSelectQuery() != null && m_cur.GetSelectQuery().NeedsResolution()) {
          statement = ExpressionResolver.Resolve(m_cur, this);
        }
        ObjectResultSet resultSet = new ObjectResultSet(connection, statement.GetRoot(), rows);
        resultSet.Bind(columnLookup);
        result = resultSet;
      }
      return result;
    }

    /// <summary>
    /// Returns null without extra properties. With no table name it returns all rows, and otherwise
    /// the rows stored for that name.
    /// </summary>
    private TypedList<ColumnSpec2> GetCachedRows() {
      string tableName = TableName == null ? null : TableName.GetColumnName();
      ExtraProperties extra = connection.GetExtraProperties();
      if (extra == null) {
        return null;
      }
      if (TableName == null || StringUtil.IsNullOrEmpty(tableName)) {
        return extra.GetAllRows();
      }
      return extra.GetRows(tableName);
    }

    /// <summary>
    /// Builds SELECT * FROM [table] WHERE, with col = value pairs joined by AND over searchable
    /// columns only; names are escaped by doubling ]. For a listed data type, a numeric value is
    /// written bare and any other value is quoted. All other types are always quoted. With Id of a
    /// listed type holding 42 and Name holding O'Neil, this gives [Id] = 42 AND [Name] = 'O''Neil'.
    /// With no searchable column, it throws.
    /// </summary>
    private static SqlText BuildLookupQuery(string tableName, ColumnCollection2 columns, ColumnSpec2 row) {
      TextBuilder sql = new TextBuilder();
      sql.Append("SELECT * FROM [").Append(EscapeIdentifier(tableName)).Append("] WHERE ");
      bool first = true;
      for (int i = 0; i < columns.Count(); i++) {
        if (columns.IsSearchable(i)) {
          if (!first) {
            sql.Append(" AND ");
          }
          string name = columns.GetColumnName(i);
          sql.Append("[").Append(EscapeIdentifier(name)).Append("] = ");
          bool quoted;
          switch (columns.GetDataType(i)) {
            case 2:
            case 3:
            case 7:
            case 8:
            case 10:
            case 11:
            case 12:
            case 15:
              quoted = false;
              break;
            default:
              quoted = true;
              break;
          }
          string value = row.GetString(name);
          if (!quoted) {
            sql.Append(value == null || IsNumber(value) ? value : "'" + EscapeLiteral(value) + "'");
          }
          else {
            sql.Append("'").Append(EscapeLiteral(value)).Append("'");
          }
          first = false;
        }
      }
      if (first) {
        throw new SinkException("", ErrorFactory.Format("Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", new object[] { tableName }));
      }
      return SqlText.Parse(sql.ToString());
    }

    private static string EscapeIdentifier(string name) {
      return name == null ? null : name.Replace("]", "]]");
    }

    private static string EscapeLiteral(string value) {
      return value == null ? null : value.Replace("'", "''");
    }

    private static bool IsNumber(string value) {
      double number;
      // Uses invariant-culture float syntax, so 1e3 and -2.5 count as numbers but 1,5 does not.
      return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
    }
  }
}
