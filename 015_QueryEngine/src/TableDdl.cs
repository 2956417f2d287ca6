/*
 * Static helpers that build and run single schema and data statements against a
 * BaseSchemaProvider: creating an index, dropping, renaming and emptying a table, copying all rows
 * between tables, and merging rows. Each statement method builds a statement object or SQL text,
 * parses it into a DbCommandRequest, runs it with an empty parameter list, and closes the returned
 * reader in a finally block. Errors from executing always reach the caller. Close failures are
 * swallowed in every method except RenameTable, where they propagate. NamesMatch and IndexOfColumn
 * are plain lookups that compare column names with or without case.
 */
using System;
namespace QueryEngine
{
  internal sealed class TableDdl
  {
    /// <summary>
    /// When caseSensitive is true, the names compare with string.Equals, which is ordinal, and two
    /// nulls count as equal; otherwise StringHelper.EqualsIgnoreCase decides.
    /// </summary>
    public static bool NamesMatch(string left, string right, bool caseSensitive)
    {
      bool result;
      bool flag = !caseSensitive;
      if (!flag)
      {
        result = left == null ? right == null : left.Equals(right);
      }
      else
      {
        result = StringHelper.EqualsIgnoreCase(left, right);
      }
      return result;
    }

    /// <summary>
    /// Returns the position of the first column whose GetName matches, or -1 when none does. For
    /// columns Id and Name and the name "NAME", it returns 1 when case-insensitive and -1 when
    /// case-sensitive. position and index always advance together.
    /// </summary>
    public static int IndexOfColumn(ColumnDefinition[] columns, string name, bool caseSensitive)
    {
      int position = 0;
      ColumnDefinition column;
      ColumnDefinition[] list = columns;
      int index = 0;
      while (index < list.Length)
      {
        column = list[index];
        bool flag = !TableDdl.NamesMatch(name, column.GetName(), caseSensitive);
        if (!flag)
        {
          return position;
        }
        position++;
        index++;
      }
      return -1;
    }

    /// <summary>
    /// Each column is converted to a definition flagged as an index column, and the index statement
    /// is formatted with the "Sqlite" dialect instead of the default formatter the other methods
    /// use.
    /// </summary>
    public static void CreateIndexForColumns(BaseSchemaProvider provider, IQueryClause table, ColumnDefinition[] columns)
    {
      IReferenceList<global::ColumnDefinition> definitions = new IReferenceList<global::ColumnDefinition>();
      int index = 0;
      while (index < columns.Length)
      {
        ColumnDefinition column = columns[index];
        global::ColumnDefinition definition = TableOperations.ToColumnDefinition(column);
        definition.IsIndexColumn = true;
        definitions.Add(definition);
        index++;
      }
      ConnectionOption statement = new ConnectionOption((IConnectionHelper)null);
      statement.SetTable(table);
      statement.SetColumns(definitions);
      ErrorFormatter2 formatter = ErrorFormatter2.ForDialect("Sqlite");
      DbCommandRequest request = new DbCommandRequest(ColumnCheck.Parse(formatter.Format(statement)), 1);
      IResultSet reader = null;
      try
      {
        // Errors from ExecuteQuery propagate to the caller; only the Close call in the finally
        // block is guarded.
        reader = provider.ExecuteQuery(request, new ParameterList(), 0);
      }
      finally
      {
        bool flag = reader == null;
        if (!flag)
        {
          // Close errors are ignored, so they cannot replace an exception thrown by ExecuteQuery
          // or fail a statement that has already run.
          try
          {
            reader.Close();
          }
          catch (System.Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// Errors from the drop propagate; BackupTableManager and TemporaryTableInserter catch them and
    /// only log a message.
    /// </summary>
    public static void DropTable(BaseSchemaProvider provider, IQueryClause table)
    {
      RemoveRequest statement = new RemoveRequest((IConnectionHelper)null);
      statement.SetTable(table);
      ErrorFormatter2 formatter = ErrorFormatter2.Create();
      formatter.Visit(statement);
      DbCommandRequest request = new DbCommandRequest(ColumnCheck.Parse(formatter.ToSql()), 1);
      IResultSet reader = null;
      try
      {
        reader = provider.ExecuteQuery(request, new ParameterList(), 0);
      }
      finally
      {
        bool flag = reader == null;
        if (!flag)
        {
          try
          {
            reader.Close();
          }
          catch (System.Exception)
          {
          }
        }
      }
    }

    public static void RenameTable(BaseSchemaProvider provider, IQueryClause table, IQueryClause newTable)
    {
      AlterTableStatement statement = new AlterTableStatement((IConnectionHelper)null);
      // The rename action is built from newTable's name alone, so it carries no catalog or schema.
      RenameToAction action = new RenameToAction(new IQueryClause(newTable.GetName()));
      statement.SetAction(action);
      statement.SetTable(table);
      ErrorFormatter2 formatter = ErrorFormatter2.Create();
      formatter.Visit(statement);
      DbCommandRequest request = new DbCommandRequest(ColumnCheck.Parse(formatter.ToSql()), 1);
      IResultSet reader = null;
      try
      {
        reader = provider.ExecuteQuery(request, new ParameterList(), 0);
      }
      finally
      {
        bool flag = reader == null;
        if (!flag)
        {
          // Unlike the other methods, a failure in Close here is not caught and reaches the
          // caller.
          reader.Close();
        }
      }
    }

    public static void TruncateTable(BaseSchemaProvider provider, IQueryClause table)
    {
      // The delete has no WHERE condition, so it removes every row while the table and its columns
      // remain.
      IBulkDelete statement = new IBulkDelete((IConnectionHelper)null);
      statement.SetTable(table);
      ErrorFormatter2 formatter = ErrorFormatter2.Create();
      formatter.Visit(statement);
      DbCommandRequest request = new DbCommandRequest(ColumnCheck.Parse(formatter.ToSql()), 1);
      IResultSet reader = null;
      try
      {
        reader = provider.ExecuteQuery(request, new ParameterList(), 0);
      }
      finally
      {
        bool flag = reader == null;
        if (!flag)
        {
          try
          {
            reader.Close();
          }
          catch (System.Exception)
          {
          }
        }
      }
    }

    public static void CopyTableRows(BaseSchemaProvider provider, IQueryClause source, IQueryClause target)
    {
      // The column list comes from the source table's metadata and is used for both the SELECT and
      // the INSERT; for source columns Id and Name this gives INSERT INTO target (Id, Name) SELECT
      // Id, Name FROM source.
      ColumnDefinition[] columns = provider.GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
      IReferenceList<INode> columnList = new IReferenceList<INode>();
      int index = 0;
      while (index < columns.Length)
      {
        ColumnDefinition column = columns[index];
        ColumnExpr expression = new ColumnExpr(column.GetName());
        columnList.Add(expression);
        index++;
      }
      IReferenceGroup select = new IReferenceGroup((IConnectionHelper)null);
      select.SetColumns(columnList);
      select.SetTable(source);
      IBulkInsert insert = new IBulkInsert((IConnectionHelper)null);
      insert.SetTable(target);
      insert.SetColumns(columnList);
      insert.SetSource(select);
      ErrorFormatter2 formatter = ErrorFormatter2.Create();
      formatter.Visit(insert);
      DbCommandRequest request = new DbCommandRequest(ColumnCheck.Parse(formatter.ToSql()), 1);
      IResultSet reader = null;
      try
      {
        reader = provider.ExecuteQuery(request, new ParameterList(), 0);
      }
      finally
      {
        bool flag = reader == null;
        if (!flag)
        {
          try
          {
            reader.Close();
          }
          catch (System.Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// Builds MERGE text directly, with target alias D and source alias S. The key columns form the
    /// ON condition; when no column is a key, the non-key columns are compared instead. Every
    /// column, keys included, goes into UPDATE SET and into INSERT.
    /// </summary>
    public static void MergeRows(BaseSchemaProvider provider, IQueryClause source, ColumnDefinition[] columns, IQueryClause target)
    {
      string sourceName = provider.QuoteTableName(source);
      string sourceAlias = "S";
      string targetName = provider.QuoteTableName(target);
      string targetAlias = "D";
      TextBuilder keyCondition = new TextBuilder();
      TextBuilder columnCondition = new TextBuilder();
      TextBuilder updateList = new TextBuilder();
      TextBuilder insertColumns = new TextBuilder();
      TextBuilder insertValues = new TextBuilder();
      ColumnDefinition column;
      string sourceColumn, targetColumn;
      TextBuilder sql;
      DbCommandRequest request;
      IResultSet reader;
      ColumnDefinition[] list = columns;
      int index = 0;
      bool flag;
      while (index < list.Length)
      {
        column = list[index];
        // Source and target use the same quoted column name; only the alias prefix differs.
        sourceColumn = provider.QuoteIdentifier(column.GetName());
        targetColumn = sourceColumn;
        flag = !column.IsKey();
        if (!flag)
        {
          // " AND " is added only when the builder already holds text, so the first term has no
          // separator; the other lists use ", " in the same way.
          flag = keyCondition.GetLength() <= 0;
          if (!flag)
          {
            keyCondition.Append(" AND ");
          }
          keyCondition.Append(targetAlias).Append(".").Append(targetColumn);
          keyCondition.Append("=");
          keyCondition.Append(sourceAlias).Append(".").Append(sourceColumn);
        }
        else
        {
          flag = columnCondition.GetLength() <= 0;
          if (!flag)
          {
            columnCondition.Append(" AND ");
          }
          columnCondition.Append(targetAlias).Append(".").Append(targetColumn);
          columnCondition.Append("=");
          columnCondition.Append(sourceAlias).Append(".").Append(sourceColumn);
        }
        flag = updateList.GetLength() <= 0;
        if (!flag)
        {
          updateList.Append(", ");
        }
        updateList.Append(targetAlias).Append(".").Append(targetColumn);
        updateList.Append("=");
        updateList.Append(sourceAlias).Append(".").Append(sourceColumn);
        flag = insertColumns.GetLength() <= 0;
        if (!flag)
        {
          insertColumns.Append(", ");
        }
        insertColumns.Append(targetColumn);
        flag = insertValues.GetLength() <= 0;
        if (!flag)
        {
          insertValues.Append(", ");
        }
        insertValues.Append(sourceAlias).Append(".").Append(sourceColumn);
        index++;
      }
      sql = new TextBuilder();
      // For columns Id (key) and Name this yields MERGE INTO target AS D USING source AS S ON
      // (D.Id=S.Id) WHEN MATCHED THEN UPDATE SET D.Id=S.Id, D.Name=S.Name WHEN NOT MATCHED THEN
      // INSERT (Id, Name) VALUES (S.Id, S.Name); with the names quoted by the provider.
      sql.Append("MERGE INTO ").Append(targetName).Append(" AS ").Append(targetAlias).Append(" USING ").Append(" ").Append(sourceName).Append(" AS ").Append(sourceAlias).Append(" ON (").Append(keyCondition.GetLength() > 0 ? keyCondition : columnCondition).Append(")").Append(" WHEN MATCHED THEN").Append(" UPDATE SET ").Append(updateList).Append(" WHEN NOT MATCHED THEN").Append(" INSERT (").Append(insertColumns).Append(")").Append(" VALUES (").Append(insertValues).Append(");");
      request = new DbCommandRequest(ColumnCheck.Parse(sql.ToString()), 1);
      reader = null;
      try
      {
        reader = provider.ExecuteQuery(request, new ParameterList(), 0);
      }
      finally
      {
        flag = reader == null;
        if (!flag)
        {
          try
          {
            reader.Close();
          }
          catch (System.Exception)
          {
          }
        }
      }
    }
  }
}
