/*
 * Implements three worksheet commands and the cell cursors they read through. fRt lists the sheets
 * of a workbook, fRp writes a sheet's cells either as paged rows or as values of named "map:"
 * ranges, and fRl describes a sheet's columns. Each command writes one entry at a time into the
 * shared oSZ argument: it sets values with nE and then calls dp. fRR is an abstract cursor that
 * walks a rectangular bounds object row by row, and fRf wraps another cursor so that it starts one
 * row lower. fRw carries one column's display name, internal name and type name.
 */
using System;
using System.Collections.Generic;
using System.Resources;

namespace rxo220B
{
  /// <summary>
  /// List all available worksheets or tables.
  /// </summary>
  /// <remarks>
  /// Returns a list of available worksheets
  /// 
  /// Attribute
  /// 
  /// Sheet - Containing the name of the worksheet
  /// IsHidden - Sheet exists, but is hidden from view
  /// TableType - Always TABLE
  /// </remarks>
  internal class fRt : fok, ltC
  {
    /// <summary>
    /// Always returns an empty string.
    /// </summary>
    public string oa()
    {
      string result = "";
      return result;
    }

    private oSZ args;
    private object syncRoot = new object();
    
    /// <summary>
    /// The "file" attribute goes through fon.C before it is read. includecustomnames defaults to
    /// false; it is passed to the ffV constructor and also decides whether the names from wb.q()
    /// are listed.
    /// </summary>
    public void og(oSZ arg)
    {
      args = arg;
      ffV wb = null;

      try
      {
        fon.C("file", arg);
        bool name_option = pEG.Dk(arg.LQ("includecustomnames"), false);
        
        wb = new ffV(arg.LQ("file"), true, name_option);
        fRx[] sheetnames = wb.F();

        // Writes one entry per element of wb.F(): its name W, its flag t converted by pEG.rk, and
        // the fixed TableType TABLE.
        for (int i = 0; i < sheetnames.Length; i = i + 1)
        {
          arg.nE("sheet", sheetnames[i].W);
          arg.nE("ishidden", pEG.rk(sheetnames[i].t));
          arg.nE("TableType", "TABLE");
          arg.dp();
        }

          // The extra names are emitted once, after all worksheets.
          oVC<string, string> extraSheetnames = wb.l();
          // The extra names are written once, after all worksheets, and whether or not
          // includecustomnames is set. Each string read from the enumerator is written as sheet,
          // and its value comes from extraSheetnames.R.
          Rox _sheetnames = extraSheetnames.e();

          while (_sheetnames.Zi())
          {
            string sheetname_ = (string)_sheetnames.dZ();

            arg.nE("sheet", sheetname_);
            arg.nE("value", extraSheetnames.R(sheetname_));
            arg.nE("TableType", "TABLE");
            arg.dp();
          }

        // Custom names use the same layout as the extra names: sheet, value and TableType.
        if (name_option)
        {
          oVC<string, string> customs = wb.q();
          Rox _customs = customs.e();
            
          while (_customs.Zi())
          {
            string custom_ = (string)_customs.dZ();
            
            arg.nE("sheet", custom_);
            arg.nE("value", customs.R(custom_));
            arg.nE("TableType", "TABLE");
            arg.dp();
          }
        }
      }
      catch (Exception _ex)
      {
        // Every failure in the block is wrapped in pqV with the code "FastListSheets" and the
        // original exception as its cause.
        throw new pqV("FastListSheets", "List sheets is failed", _ex);
      }
      finally
      {
        // wb stays null when the ffV constructor throws, so Y is only called on a workbook that
        // was created.
        if (wb != null)
        {
          wb.Y();
        }
      }
    }
  }

  /// <summary>
  /// Reads the cell values of the specified sheet.
  /// </summary>
  /// <remarks>
  /// Attributes starting with "map:" name ranges whose values are returned instead of the rows.
  /// </remarks>
  internal class fRp : fok, ltC
  {
    public string oa()
    {
      string result = "";
      return result;
    }

    /// <summary>
    /// The version check (fok.F) runs before the sheet check, and both throw through foY.O so that
    /// their messages can be localized.
    /// </summary>
    public void og(oSZ arg)
    {
      bool __berror = fok.F(arg);

      if (!__berror)
      {
        throw foY.O("QueryException", "This Excel file version is not supported.");
      }
      
      string sheet = arg.LQ("sheet");
      
      // __berror is reused with the opposite meaning: the throw below happens when pEG.ry reports
      // true for the sheet value.
      __berror = !pEG.ry(sheet);

      if (!__berror)
      {
        throw foY.O("QueryException", "You must specify a sheet");
      }

      foa mf = fok.M(arg);
      fRY sheetManager = null;
      
      try
      {
        // A is called on the manager before fok.O looks up the sheet in it.
        sheetManager = fRa.k(mf, false, false);
        sheetManager.A();
        fRm wb = fok.O(sheetManager, sheet);

        RoC map = GetMapAttributes(arg);

        // As soon as one "map:" attribute exists, only mapped values are written and no rows are
        // written.
        if (map.Y() > 0)
        {
          WriteMappedValues(arg, sheetManager, wb, map);
        }
        else
        {
          WriteRows(arg, wb);
        }
      }
      finally
      {
        // The manager is released only when it was created and fRa.F(mf.s) is false.
        if ((sheetManager != null) && !fRa.F(mf.s))
        {
          sheetManager.h();
        }
      }
    }
    
    /// <summary>
    /// Keeps every attribute name from arg.da().Lc("*") that starts with "map:", in the order
    /// returned. The list is empty when there is none.
    /// </summary>
    private RoC GetMapAttributes(oSZ arg)
    {
      Rpj need_map = arg.da();
      string[] coluss = need_map.Lc("*");
      RoC map = new RoC();

      for (int i = 0; i < coluss.Length; i++)
      {
        if (coluss[i].StartsWith("map:"))
        {
          map.Add(coluss[i]);
        }
      }

      return map;
    }

    /// <summary>
    /// The value of each "map:" attribute is a range reference, and its cells are written under the
    /// attribute name with the prefix length (4) passed to RRR.M.
    /// </summary>
    private void WriteMappedValues(oSZ arg, fRY sm, fRm _sh, RoC map)
    {
      for (int i = 0; i < map.Y(); i = i + 1)
      {
        string id = (string) map.h(i);

        string key = arg.LQ(id);
        id = RRR.M(id, "map:".Length);

        // Map attributes with an empty value are skipped. They write nothing.
        if (pEG.ry(key))
        {
          continue;
        }

        // A reference without ":" is resolved through M below before it is applied to the sheet.
        if (key.IndexOf(":") < 0)
        {
          key = this.M(key, sm);
        }

        _sh.b(key);

        fRR scanner = _sh.F();
        _sh.O();

        if (!scanner.b.N())
        {
          int mindex = 0;

          // Visits rows a..V and columns C..M, both inclusive. mindex runs across the whole range
          // in row order, so a 2-row by 3-column range writes indexes 0 to 5 under one id.
          for(int j = scanner.b.a; j <= scanner.b.V; j++)
          {
            scanner.JJJ(j);

            for(int k = scanner.b.C; k <= scanner.b.M; k++)
            {
              scanner.JJi(k);

              arg.Vw(id, scanner.JiZ(null), mindex);
              mindex++;
            }
          }  
        }
      }

      // dp runs once after all maps, so every mapped value lands in a single entry.
      arg.dp();
    }

    /// <summary>
    /// count is the page size (default 100). limit caps the total number of rows (default
    /// Int32.MaxValue). rows@next is the row to resume from (default -1, meaning the start).
    /// </summary>
    private void WriteRows(oSZ arg, fRm wb)
    {
      int count = pEG.Do(arg.LQ("count"), 100);
      int limit = pEG.Do(arg.LQ("limit"), Int32.MaxValue);
      int startrow = pEG.Do(arg.LQ("rows@next"), -1);

      string criteria = arg.LQ("criteria");
      string orderby = arg.LQ("orderby");

      bool isShowEmptyRows = pEG.Dk(arg.LQ("ShowEmptyRows"), false);

      // Passing either criteria or orderby requires SupportEnhancedSQL. When that check passes,
      // limit is reset to Int32.MaxValue.
      if (!(pEG.ry(criteria) && pEG.ry(orderby)))
      {
        bool isenabled = pEG.Dk(arg.LQ("SupportEnhancedSQL"), false);

        if (!isenabled)
        {
          throw foY.O("QueryException", "Enable SupportEnhancedSQL to support queries.");
        }

        limit = Int32.MaxValue;
      }

      string[] _inames;
      string[] types;

      // With no internalcolumns, the column names and types come from the sheet's column
      // descriptors. Otherwise they come from the semicolon-separated internalcolumns and
      // columntypes, matched by position.
      if (pEG.ry(arg.LQ("internalcolumns")))
      {
        RoE<fRw> coll = fok.F(arg, wb.q());
        int c_finisher = coll.e();

        _inames = new string[c_finisher];
        types = new string[c_finisher];

        for (int j = 0; j < coll.e(); j = j + 1)
        {
          _inames[j] = coll.Y(j).m;
          types[j] = coll.Y(j).hgr;
        }
      }
      else
      {
        _inames = pEG.op(arg.LQ("internalcolumns"), ";");
        types = pEG.op(arg.LQ("columntypes"), ";");
      }

      // rtfcols lines up with _inames by position and is looked up with the same cell offset.
      string[] rtfcols = fok.k(
        _inames, arg.LQ("rtfcolumns"),
        arg.LQ("rtfmappingcolumns")
      );

      wb.O();

      fRR sc = wb.F();
      int numrows = 0;
      int _key = 0;

      // Resuming moves the cursor and also starts _key at the rows already passed. For example,
      // with first row a = 2 and startrow = 102, _key becomes 100, so limit counts the earlier
      // pages too.
      if (startrow > 0)
      {
        _key = _key + startrow - sc.b.a;
        sc.JJJ(startrow);
      }

      // lastrow holds the row of the previous cell. A row is written only when the cursor is seen
      // on a different row, so each row's values are set cell by cell before its dp.
      int lastrow = sc.JJr();
      bool restart = true;

      do
      {
        if (lastrow != sc.JJr())
        {
          // Paging stops at a row change once count rows have been written in this call or once
          // _key reaches limit.
          if (numrows == count || _key >= limit)
          {
            break;
          }

          bool __do = !restart;

          // restart is true here when the finished row had only empty values. With ShowEmptyRows,
          // a rowid-only entry is written for each row from lastrow up to the current row;
          // otherwise the empty rows are just skipped.
          if (!__do)
          {
            __do = lastrow < sc.JJr() && (isShowEmptyRows);

            if (__do)
            {
              while(true)
              {
                arg.nE("rowid", string.Concat(fok.b(lastrow)));
                // The entry that fills the page gets rows@next and nextrow set to the following
                // row, but only if limit allows more. For example, with count = 100, the 100th row
                // at lastrow 250 points to 251.
                if (numrows + 1 == count && (limit > _key + 1))
                {
                  arg.nE("rows@next", string.Concat(lastrow + 1));
                  arg.nE("nextrow", string.Concat(lastrow + 1));
                }
                arg.dp();
    
                lastrow = lastrow + 1;
                numrows = numrows + 1;
                _key = _key + 1;

                if (lastrow == sc.JJr() || (numrows == count || _key >= limit))
                  break;
              }
            }
            else
            {
              lastrow = sc.JJr();
            }
          }
          else
          {
            // A row with at least one non-empty value is written here. restart is set back to true
            // for the row that has just started.
            restart = true;
            numrows = numrows + 1;
            _key = _key + 1;

            arg.nE("rowid", string.Concat(fok.b(lastrow)));

            lastrow = sc.JJr();

            if (numrows == count && (limit > _key))
            {
              arg.nE("rows@next", string.Concat(sc.JJr()));
              arg.nE("nextrow", string.Concat(sc.JJr()));
            }

            arg.dp();
          }
        }

        // The column offset from the left edge indexes the name, type and rtf arrays; the first
        // column, C, maps to 0.
        int cell_pos = sc.JJn() - sc.b.C;
        string label_;

        // With no rtf mapping, the typed value is used. If the rtf name equals the column's own
        // internal name, JJg replaces the value. Otherwise JJg is written under the rtf name and
        // the typed value is kept.
        if (rtfcols[cell_pos] == null)
        {
          label_ = sc.JiZ(types[cell_pos]);
        }
        else if (pEG.Dq(rtfcols[cell_pos], _inames[cell_pos]))
        {
          label_ = sc.JJg();
        }
        else
        {
          arg.nE(rtfcols[cell_pos], sc.JJg());

          label_ = sc.JiZ(types[cell_pos]);
        }

        // restart stays true only while every value so far in the row is empty. The first
        // non-empty value locks it to false until the next row change.
        if (restart)
        {
          restart = pEG.ry(label_);
        }

        arg.nE(_inames[cell_pos], label_);
      }
      while(sc.JJm());
      
      // The last row never reaches a row change inside the loop, so it is written here. It is
      // skipped when all its values were empty, when the cursor is still on lastrow, or when count
      // or limit has been reached.
      bool _finisher = restart || (lastrow == sc.JJr()) || (numrows >= count || (_key >= limit));

      if (!_finisher)
      {
        numrows = numrows + 1;
        _key = _key + 1;

        arg.nE("rowid", string.Concat(fok.b(lastrow)));

        _finisher = numrows != count || !(limit > _key);

        if (!_finisher)
        {
          arg.nE("rows@next", string.Concat(sc.JJr()));
          arg.nE("nextrow", string.Concat(sc.JJr()));
        }

        arg.dp();
      }
    }

    /// <summary>
    /// Looks id up with sheetRefs.k. If the lookup is empty, or its "!" is missing or at position
    /// 0, id is returned unchanged. Otherwise the text after the "!" is passed to RRR.M, and then
    /// to pEG.Tf with "$" and "".
    /// </summary>
    protected string M(string id, fRY sheetRefs)
    {
      int p = -1;
      string value = sheetRefs.k(id);
      string resource;

      if (!pEG.ry(value))
      {
        p = value.IndexOf("!");

        if (p <= 0)
        {
          resource = id;
        }
        else
        {
          string sheet = RRR.M(value, p + 1);
          resource = pEG.Tf(sheet, "$", "");
        }
      }
      else
      {
        resource = id;
      }

      return resource;
    }
  }

  /// <summary>
  /// Get Table information for a specified table (worksheet)
  /// </summary>
  /// <remarks>
  /// Returns the RowId key column followed by one entry for each column in the worksheet,
  /// with ColumnName, InternalColumnName, DataTypeName, IsKey, IsReadOnly and Description.
  /// </remarks>

  internal class fRl : fok, ltC
  {
    public string oa()
    {
      string result = "";
      return result;
    }

    /// <summary>
    /// Validates the input like fRp does, but with the code GetHeaderException, then reads the
    /// column descriptors for the sheet.
    /// </summary>
    public void og(oSZ arg)
    {
      bool __berror = fok.F(arg);

      if (!__berror)
      {
        throw foY.O("GetHeaderException", "This Excel file version is not supported.");
      }

      string sheet = arg.LQ("sheet");

      __berror = !pEG.ry(sheet);

      if (!__berror)
      {
        throw foY.O("GetHeaderException", "You must specify a sheet");
      }
      
      RoE<fRw> coll = fok.F(arg, sheet);
      string[] col_names = new string[coll.e()];
      string[] internalnames = new string[coll.e()];
      string[] _types = new string[coll.e()];

      string[] colsNames = new string[0];
      string specificnames = arg.LQ("headernames");

      if (!pEG.ry(specificnames))
      {
        colsNames = pEG.op(specificnames, ",");
      }

      for (int i = 0; i < coll.e(); i = i + 1)
      {
        fRw it = coll.Y(i);

        // headernames is a comma list that replaces display names by position. Columns past its
        // end keep their descriptor name C, and an empty name falls back to the internal name m.
        if (i < colsNames.Length)
        {
          col_names[i] = colsNames[i];
        }
        else
        {
          col_names[i] = it.C;
        }

        internalnames[i] = it.m;

        if (pEG.ry(col_names[i]))
        {
          col_names[i] = internalnames[i];
        }

        _types[i] = it.hgr;
      }

      // RowId is placed at index 0 ahead of the column names so that fok.P handles all names
      // together. The names from index 1 onward are then taken back into col_names.
      string[] cols = new string[col_names.Length + 1];
      cols[0] = "RowId";
      Rok.F(col_names, 0, cols, 1, col_names.Length);

      cols = fok.P(cols);
      Rok.F(cols, 1, col_names, 0, col_names.Length);

      // The RowId key entry is always written first, followed by one entry per worksheet column.
      arg.nE("ColumnName", "RowId");
      arg.nE("InternalColumnName", "RowId");
      arg.nE("DataTypeName", "int");
      arg.nE("IsKey", "true");
      arg.nE("IsReadOnly", "true");
      arg.nE("Description", "The auto generated primary key of the table");

      arg.dp();

      for (int i = 0; i < col_names.Length; i++)
      {
        arg.nE("ColumnName", col_names[i]);
        arg.nE("InternalColumnName", internalnames[i]);
        arg.nE("DataTypeName", _types[i]);
        arg.nE("IsKey", "false");
        arg.nE("IsReadOnly", "false");
        arg.nE("Description", "The column is auto generated and mapped to a column in the worksheet");

        arg.dp();
      }
    }
  }

  /// <summary>
  /// Cursor over the rectangle in b: rows a..V and columns C..M. A row and column of -1 means no
  /// position has been set yet.
  /// </summary>
  internal abstract class fRR : fRo
  {
    public fob b = new fob();
    private int row = -1;
    private int column = -1;

    protected fRR()
    {
    }

    public abstract string JiZ(string sl);
    public abstract string JJg();
    public abstract string JJU();
    public abstract void gH(int x, int y);
    public abstract void gc(int x, int y);
    public abstract void gL(int x, int y);
    public abstract void gd(int x, int y);
    public abstract bool JJx();

    /// <summary>
    /// Moves in row order: right until column reaches b.M, then back to b.C on the next row, and
    /// returns b.N for the new position. If no position was set, it first moves to (b.a, b.C) and
    /// then steps once. So with columns 1..3, the positions go (r,1), (r,2), (r,3), (r+1,1).
    /// </summary>
    public virtual bool JJm()
    {
      bool result;

      bool __uniq = this.row != -1 || column != -1;

      if (!__uniq)
      {
        this.row = this.b.a;
        column = this.b.C;
      }

      __uniq = column < this.b.M;

      if (!__uniq)
      {
        column = this.b.C;
        this.row = this.row + 1;
      }
      else
      {
        column = column + 1;
      }

      result = this.b.N(this.row, column);

      return result;
    }

    public virtual int JJr()
    {
      int result = this.row;

      return result;
    }

    public virtual int JJn()
    {
      int result = column;

      return result;
    }

    public virtual void JJJ(int o)
    {
      this.row = o;
    }

    public virtual void JJi(int o)
    {
      column = o;
    }

    /// <summary>
    /// The four string methods ignore their argument and only grow the bounds to the current cell.
    /// </summary>
    public virtual void JJa(string o)
    {
      ExtendBounds();
    }

    public virtual void JJK(string o)
    {
      ExtendBounds();
    }

    public virtual void JJB(string o)
    {
      ExtendBounds();
    }

    public virtual void JJV(string o)
    {
      ExtendBounds();
    }

    /// <summary>
    /// Bounds only grow: V and M are raised to the current row and column, and are never lowered.
    /// </summary>
    private void ExtendBounds()
    {
      bool __uniq = this.b.V >= this.row;

      if (!__uniq)
      {
        this.b.V = this.row;
      }

      __uniq = this.b.M >= column;

      if (!__uniq)
      {
        this.b.M = column;
      }
    }
  }

  /// <summary>
  /// Iterates the cells below the first row of another iterator.
  /// </summary>
  internal class fRf : fRR
  {
    /// <summary>
    /// Wraps another cursor and copies its bounds with the first row dropped. If nothing remains
    /// below the first row (for example rows 1..1), noDataRows is set and V is raised to a, so the
    /// bounds are not inverted. Position changes go to both cursors, value reads and the g methods
    /// go only to the inner cursor, and any of the four string methods clears noDataRows.
    /// </summary>
    private fRR inner;
    private bool noDataRows;

    public fRf(fRR dimensionIterator)
    {
      inner = dimensionIterator;
      this.b = inner.b.A();
      this.b.a = this.b.a + 1;

      bool c = this.b.V >= this.b.a;

      if (!c)
      {
        noDataRows = true;
        this.b.V = this.b.a;
      }
      else
      {
        noDataRows = false;
      }

      JJi(this.b.C);
      JJJ(this.b.a);
    }

    /// <summary>
    /// Advances this cursor first, then copies the new column and row onto the inner cursor, so
    /// reads come from the same cell.
    /// </summary>
    public override bool JJm()
    {
      bool __moved = base.JJm();

      inner.JJi(JJn());
      inner.JJJ(JJr());

      bool result = __moved;

      return result;
    }

    public override void JJJ(int o)
    {
      base.JJJ(o);
      inner.JJJ(o);
    }

    public override void JJi(int o)
    {
      base.JJi(o);
      inner.JJi(o);
    }

    public override string JiZ(string sl)
    {
      string result = inner.JiZ(sl);

      return result;
    }

    public override string JJg()
    {
      string result = inner.JJg();

      return result;
    }

    public override string JJU()
    {
      string result = inner.JJU();

      return result;
    }

    public override void JJa(string o)
    {
      base.JJa(o);
      inner.JJa(o);
      noDataRows = false;
    }

    public override void JJK(string o)
    {
      base.JJK(o);
      inner.JJK(o);
      noDataRows = false;
    }

    public override void JJB(string o)
    {
      base.JJB(o);
      inner.JJB(o);
      noDataRows = false;
    }

    public override void JJV(string o)
    {
      base.JJV(o);
      inner.JJV(o);
      noDataRows = false;
    }

    public override void gH(int o, int _o)
    {
      inner.gH(o, _o);
    }

    public override void gc(int o, int _o)
    {
      inner.gc(o, _o);
    }

    public override void gL(int o, int _o)
    {
      inner.gL(o, _o);
    }

    public override void gd(int o, int _o)
    {
      inner.gd(o, _o);
    }

    public override bool JJx()
    {
      bool result = noDataRows;

      return result;
    }
  }

  /// <summary>
  /// Column descriptor as used above: C is the display name, m the internal name, and hgr the type
  /// name.
  /// </summary>
  internal class fRw
  {
    public int l;
    public int k;

    public string C;
    public string hgr;
    public string m;
  }
}
