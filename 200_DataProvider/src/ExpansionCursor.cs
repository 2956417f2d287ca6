/*
 * Expands one text column of the current source row into a small delimited table that can be
 * walked row by row. The text is parsed lazily, on the first TryMoveNext after construction or
 * after Reset(true). The parser is given an ExpansionState: the first row becomes header names
 * mapped to positions, and later non-empty rows are stored as data. GetName then looks a value up
 * by header name in the current row.
 */
namespace DataProvider {
  internal sealed class ExpansionCursor:LineRow {
    private ResultSet source;
    private int columnIndex;
    private CsvDialect tableFunction;
    private bool loaded;
    private ExpansionCursor.ExpansionState state;

    public ExpansionCursor(ResultSet amIn,int intID2,CsvDialect bxrScanIN) {
      this.source=amIn;
      this.columnIndex=intID2;
      this.tableFunction=bxrScanIN;
    }

    /// <summary>
    /// With true, the next TryMoveNext parses the column again. With false, only the position goes
    /// back to before the first row.
    /// </summary>
    public void Reset(bool boReset) {
      if (boReset==true) {
        loaded=false;
      }
      if (state!=null) {
        state.ResetPosition();
      }
    }

    public bool CanGoBack() {
      return state!=null?state.MovePreviousRow():false;
    }

    public bool TryMoveNext() {
      if (loaded==false) {
        Load();
      }
      return state!=null?state.MoveNextRow():false;
    }

    public string GetName(string name) {
      if (state!=null) {
        return state.GetValue(name);
      }
      return (null);
    }

    public ColumnSpec3 GetColumn(SqlNode node) {
      return (tableFunction.x(node));
    }

    public bool OwnsSource(CsvDialect other) {
      return (tableFunction==other);
    }

    /// <summary>
    /// The separator is the function's root-path argument; when that is null or empty, a comma is
    /// used.
    /// </summary>
    private string GetSeparator() {
      string separator = TableFunctionRewriter2.GetRootPathArgument(tableFunction);
      return StringUtil.vO(separator)?",":separator;
    }

    /// <summary>
    /// An empty value still produces an empty state, so TryMoveNext returns false instead of
    /// failing on a null state.
    /// </summary>
    private void Load() {
      loaded=true;
      string text = (string)(source.GetRawValue(columnIndex));
      state=new ExpansionCursor.ExpansionState();
      if (StringUtil.vO(text)==false) {
        CsvParser parser = new CsvParser(state,GetSeparator(),true);
        parser.F(text);
        parser.bu();
      }
    }

    private sealed class ExpansionState:IDisposalHook {
      private bool headerDone;
      private CookieJar columnPositions;
      private ResultList<ResultList<string>> rows;
      private ResultList<string> currentRow;
      private int position;
      public ExpansionState() {
        this.headerDone=false;
        this.columnPositions=new CookieJar();
        this.rows=new ResultList<ResultList<string>>();
        this.position=-1;
      }

      public int GetRowCount() {
        return this.rows.d();
      }

      public bool MoveNextRow() {
        this.position++;
        return this.position<this.GetRowCount();
      }

      public bool MovePreviousRow() {
        this.position--;
        return this.position>=0;
      }

      public void ResetPosition() {
        this.position=-1;
      }

      /// <summary>
      /// This returns null when the position is before the first row or past the last, when the
      /// name is not in the header, or when the current row is shorter than the header.
      /// </summary>
      public string GetValue(string strName) {
        ResultList<string> row;
        int i;
        if ((this.position<0||this.position>=this.GetRowCount())) {
          return (null);
        }
        row=this.rows.K(this.position);
        strName=StringUtil.vS(strName);
        if (this.columnPositions.ContainsKey((object)strName)==true) {
          i=(int)this.columnPositions.Y(strName);
          if (i>=0&&i<row.d()) {
            return (row.K(i));
          }
        }
        return (null);
      }

      /// <summary>
      /// Until the first EndRow, each value is a header name and takes the next free position. A
      /// header "a,b" maps a to 0 and b to 1.
      /// </summary>
      public void AddValue(string value) {
        if (this.headerDone==false) {
          columnPositions.U(StringUtil.vS(value),columnPositions.d());
        }
        else 
        {
          if (currentRow==null) {
            currentRow=new ResultList<string>();
          }
          currentRow.Add(value);
        }
      }

      /// <summary>
      /// The first call ends the header. Rows with no values are dropped, so blank lines do not
      /// count as rows.
      /// </summary>
      public void EndRow() {
        this.headerDone=true;
        if (!(currentRow==null||currentRow.d()<=0)) {
          this.rows.Add(currentRow);
        }
        currentRow=null;
      }
    }
  }
}
