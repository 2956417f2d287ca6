/*
 * Rewrites SELECT statements whose FROM chain holds table-valued functions. Both RewriteSelect,
 * which needs only result metadata, and ExecuteWithTableFunctions follow one path. The plan is
 * cloned without the functions and the stripped query runs through the base builder. Each original
 * select column is then bound to a stripped column, a function table, or nothing. One
 * TableFunction is built per chained table over the stripped output, and the parts are combined as
 * ColumnSegments in a TableFunctionReader. Other statements pass straight to the base class.
 */
using System;
using System.Data;

namespace Archiving {
  class TableValuedFunctionRewriter : BaseQueryBuilder {
    public static bool IsTableFunction(string i_method_name) {
      bool result = (StringUtil.ContainsItem(i_method_name, "XMLTABLE") ||
                     StringUtil.ContainsItem(i_method_name, "JSONTABLE") ||
                     StringUtil.ContainsItem(i_method_name, "CSVTABLE"));
      return result;
    }

    public TableValuedFunctionRewriter(DbConnection2 i_connection, ConnectionCore i_logger) : base(i_connection,
        new PassThroughExecModel(i_connection, new QueryExecModel(i_connection, i_logger))) {
      connection = i_connection;
    }

    public override QueryResult RewriteSelect(QueryRequest i_command_text) {
      SqlStatement command_info = i_command_text.GetPlan().GetStatement();
      if (UsesTableFunctions(command_info)) {
        // CloneWithoutFunctions reports a count through this one-element array, and that count
        // becomes the first index given to the table functions.
        int[] total_cells_ref = new int[1];
        PlanOwner clone_info = TableFunctionHelper.CloneWithoutFunctions(i_command_text.GetPlan(), total_cells_ref);

        ColumnBinding[] static_columns =
          BindColumns(command_info, clone_info);

        QueryRequest strip_command = CreateRequest(clone_info);
        QueryResult csr = base.RewriteSelect(strip_command);
        // The stripped rows are cached in a reader only so the functions and segments can be built
        // against its columns; just the combined column descriptors are returned.
        CacheReader ure = new CommandResultBuilder(connection, null).WithRows(csr.GetRows(), null).Build();
        TableFunction[] tvfs = CreateTableFunctions(command_info, total_cells_ref[0], ure);
        ColumnSegment[] segments =
          CreateSegments(static_columns, tvfs, ure);

        TableFunctionReader cs = new TableFunctionReader(ure, connection, segments, tvfs);
        return new QueryResult(AttributeHelpers.ToDescriptors(cs.GetColumns()), null);
      }

      return base.RewriteSelect(i_command_text);
    }

    public override CacheReader ExecuteWithTableFunctions(QueryRequest i_command_text, CommandParameterList i_column_info,
                          int i_records_to_read) {
      SqlStatement command_info = i_command_text.GetPlan().GetStatement();
      if (UsesTableFunctions(command_info)) {
        int[] total_cells_ref = new int[1];
        PlanOwner clone_info = TableFunctionHelper.CloneWithoutFunctions(i_command_text.GetPlan(), total_cells_ref);

        ColumnBinding[] static_columns =
          BindColumns(command_info, clone_info);

        // The caller's plan is switched to the stripped statement, so after this call the request
        // no longer holds the original; command_info still refers to it.
        i_command_text.GetPlan().SetStatement(clone_info.GetStatement());
        CacheReader strip_reader = base.ExecuteWithTableFunctions(i_command_text,
                                  i_column_info, i_records_to_read);

        try {
          TableFunction[] tvfs = CreateTableFunctions(command_info, total_cells_ref[0],
                                  strip_reader);
          ColumnSegment[] segments =
            CreateSegments(static_columns, tvfs, strip_reader);

          return new TableFunctionReader(strip_reader, connection, segments, tvfs);
        }
        catch (Exception) {
          // Closing the stripped reader while ignoring errors from Close keeps the original
          // exception as the one rethrown.
          if (strip_reader != null) {
            try {
              strip_reader.Close();
            } catch (Exception) {}
          }

          throw;
        }
      }

      return base.ExecuteWithTableFunctions(i_command_text, i_column_info,
                     i_records_to_read);
    }

    /// <summary>
    /// For each original select column, a plain column found in a FROM-chain table is bound to that
    /// table with index -1. Otherwise the first stripped column whose name passes the ContainsItem
    /// test supplies its position, and a column matching neither is left unmatched.
    /// </summary>
    private ColumnBinding[] BindColumns(SqlStatement i_command_info,
                                          PlanOwner i_clone_info) {
      Cursor topmost_table = i_command_info.AsQueryBlock().GetFromClause().GetTable();
      BufferList<Clause> cur_cols = i_command_info.AsQueryBlock().GetSelectColumns();
      BufferList<Clause> orig_cols = i_clone_info.GetStatement().AsQueryBlock().GetSelectColumns();
      ColumnBinding[] col_info = new ColumnBinding[cur_cols.GetCount()];
      for (int i = 0; i < cur_cols.GetCount(); ++i) {
        Clause col = cur_cols.GetAt(i);
        if (col is ColumnExpression) {
          Cursor tvf = FindSourceTable(col, topmost_table);
          if (tvf != null) {
            col_info[i] = new ColumnBinding(col, -1, tvf);
            continue;
          }
        }

        for (int j = 0; j < orig_cols.GetCount(); ++j) {
          Clause orig_col = orig_cols.GetAt(j);
          if (StringUtil.ContainsItem(col.GetName(), orig_col.GetName())) {
            col_info[i] = new ColumnBinding(col, j, null);
            break;
          }
        }

        if (col_info[i] == null) {
          col_info[i] = new ColumnBinding(col, -1, null);
        }
      }

      return col_info;
    }

    private Cursor FindSourceTable(Clause i_column, Cursor i_table) {
      ObjectName holdback = i_column.GetQualifier();
      // A qualifier that is not a table reference ends the search. Otherwise the chain is walked
      // through GetNext and the first table containing the column wins.
      if (holdback != null && !holdback.IsTableReference()) {
        return null;
      }

      Cursor cur_table = i_table;
      while (cur_table != null) {
        if (cur_table.ContainsColumn(i_column, false)) {
          return cur_table;
        }

        cur_table = cur_table.GetNext();
      }

      return null;
    }

    private Cursor GetTopmostTable(SqlStatement i_info) {
      // A statement with a stored failure rethrows it here; non-SELECT statements yield null and
      // take the base-class path.
      if (i_info.Failure != null) {
        throw i_info.Failure;
      }

      if (i_info.GetKind() != StatementKind.Select) {
        return null;
      }

      return i_info.AsQueryBlock().GetFromClause().GetTable();
    }

    private bool UsesTableFunctions(SqlStatement i_info) {
      bool result = (GetTopmostTable(i_info) != null);
      return result;
    }

    private TableFunction[] CreateTableFunctions(SqlStatement i_command_info, int i_total_length,
                                 CacheReader i_strip_output) {
      QueryBlock info = i_command_info.AsQueryBlock();
      Cursor topmost_table = info.GetFromClause().GetTable();

      ItemList2<TableFunction> outer_definitions = new ItemList2<TableFunction>();
      // Each table in the chain gets one function, with indexes counting up from i_total_length; a
      // start of 2 with two tables gives 2 and 3. A table without WITH-clause column definitions,
      // a STRING_SPLIT with more than one, or any other function name raises an error.
      for (int i = i_total_length; topmost_table != null; ++i) {
        // 1.  Based on name, create the type of tvf
        string method_name = TableFunctionHelper.GetFunctionName(topmost_table);

        if (topmost_table.GetColumnDefinitions().GetCount() == 0) {
          throw MessageFormatter.CreateException("Table-valued function requires '{0}' at " +
                        "least 1 column definition in the WITH clause.", method_name);
        }

        if (StringUtil.ContainsItem("JSONTABLE", method_name)) {
          outer_definitions.Add(new JsonTableFunction(i_strip_output, i,
                                      topmost_table));
        }
        else if (StringUtil.ContainsItem("XMLTABLE", method_name)) {
          outer_definitions.Add(new XmlTableFunction(i_strip_output, i,
                                      topmost_table));
        }
        else if (StringUtil.ContainsItem("CSVTABLE", method_name)) {
          outer_definitions.Add(new CsvTableFunction(i_strip_output, i,
                                      topmost_table));
        }
        else if (StringUtil.ContainsItem("STRING_SPLIT", method_name)) {
          if (topmost_table.GetColumnDefinitions().GetCount() > 1) {
            throw MessageFormatter.CreateException("STRING_SPLIT table-valued function " +
                "only supports a single column definition.");
          }

          outer_definitions.Add(new StringSplitFunction(i_strip_output, i,
                                        topmost_table));
        }
        else {
          throw MessageFormatter.CreateException("CROSS APPLY clause is followed by " +
                        "unsupported table-valued function '{0}'.",
                        method_name);
        }

        topmost_table = topmost_table.GetNext();
      }

      return outer_definitions.ToArray();
    }

    private ColumnSegment[] CreateSegments(ColumnBinding[] i_columns,
                                   TableFunction[] i_tvfs, CacheReader i_data_source) {
      ColumnDefinition[] current_columns = i_data_source.GetColumns();
      ColumnSegment[] segments = new ColumnSegment[i_columns.Length];
      for (int i = 0; i < segments.Length; ++i) {
        Clause current_column = i_columns[i].GetColumn();

        // An unmatched column becomes a null segment. A function column reads the spec at its
        // ordinal from the function owning its table. Any other column is copied from the stripped
        // result at its bound index.
        if (i_columns[i].IsUnmatched()) {
          segments[i] = new NullColumnSegment(current_column);
        }
        else if (i_columns[i].HasSource()) {
          Cursor required_tvf = i_columns[i].GetSource();
          ColumnSpec index = required_tvf.GetColumnSpec(current_column.GetOrdinal());
          TableFunction tvf = FindTableFunction(i_tvfs, required_tvf);
          segments[i] = new FunctionColumnSegment(i, tvf, index, current_column.GetName());
        }
        else {
          segments[i] = new SourceColumnSegment(current_columns[i_columns[i].GetColumnIndex()], i);
        }
      }

      return segments;
    }

    private TableFunction FindTableFunction(TableFunction[] i_tvfs, Cursor i_table) {
      foreach (TableFunction it in i_tvfs) {
        if (it.Matches(i_table)) {
          return it;
        }
      }
      return null;
    }

    private DbConnection2 connection;

    /// <summary>
    /// As built in BindColumns, a binding has either a source table with index -1, a non-negative
    /// stripped index, or neither, which marks it unmatched.
    /// </summary>
    sealed class ColumnBinding {
      public ColumnBinding(Clause i_column, int i_strip_index,
                               Cursor i_active_tvf) {
        column = i_column;
        stripIndex = i_strip_index;
        source = i_active_tvf;
      }

      public int GetColumnIndex() { int R = stripIndex; return R; }
      public Clause GetColumn() { Clause R = column; return R; }
      public Cursor GetSource() { Cursor R = source; return R; }
      public bool HasSource() { bool R = (source != null); return R; }
      public bool IsUnmatched() { bool R = (source == null && stripIndex < 0); return R; }

      private readonly int stripIndex;
      private readonly Cursor source;
      private readonly Clause column;
    }
  }
}
