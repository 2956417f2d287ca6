/*
 * Forward-moving result set over pages of rows: rows holds the current page, i is the cursor
 * within it, and rowOffset counts rows in earlier pages, so Rw() gives an absolute position. When
 * the current page runs out, LM asks pageSource for the next page and rebuilds columnMap for it.
 * If page caching was enabled before t(), each page is kept with its map in pageCache, so LN(-1)
 * can rewind. bs reads a cell by resolving the column through columnMap, applying any computed or
 * constant value, and converting the text with that column's DEg converter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace ur190W
{
  class DEm
    : DBm, DPr, DBg
  {
    private ris<vcy> rows;
    private DyF pageSource;
    private vU[] columnMap;
    private DNW[] columns;
    private DEg[] columnData;
    private DKW pageCache;
    private bool skipQualifiedLookup;
    private bool useTableAlias;
    private rNN lobStream;
    /// <summary>
    /// cachedRowIndex and cachedValues form a one-row cache for ReadLob, keyed by the absolute row
    /// Rw(), where -1 means empty.
    /// </summary>
    private int cachedRowIndex;
    private int cachedColumnIndex;
    private object[] cachedValues;
    private bool cachePages;
    private vcy constantValues;
    private Dsm logger;
    /// <summary>
    /// Stays -1 until I(int) stores a count, and qb() returns it.
    /// </summary>
    private int affectedRows = -1;
    private int rowOffset = 0;
    /// <summary>
    /// Cursor inside the current page: -1 before the first row, then 0 to rows.r()-1 after a
    /// successful move.
    /// </summary>
    protected internal int i = -1;
    private int pageIndex = 0;
    protected internal ris<DPr> dbg = new ris<DPr>();
    private bool qualifyColumns = false;

    public DEm()
    {
    }

    /// <summary>
    /// For results that already hold their rows: the chained constructor builds columns and
    /// converters without rows, so columnMap is built from the first row and both are built again
    /// here.
    /// </summary>
    public DEm(ris<vcy> initialRows, Dxu query, DQy connection, DBi command)
      : this(query, connection, command)
    {
      this.rows = initialRows;
      affectedRows = -1;
      skipQualifiedLookup = false;
      useTableAlias = true;
      I();
      columns = BuildColumns();
      columnData = BuildColumnData();
    }

    public DEm(Dxu query, DQy connection, DBi command)
      : base(query, connection, command)
    {
      cachedRowIndex = -1;
      cachedColumnIndex = -1;
      columns = BuildColumns();
      columnData = BuildColumnData();
    }

    /// <summary>
    /// Call this after the setters: it rebuilds columnMap, seeds pageCache with the current page
    /// only if U(true) came first, and picks up the connection's logger.
    /// </summary>
    public void t()
    {
      I();
      if (R != null)
      {
        if (cachePages)
        {
          pageCache = new DKW();
          pageCache.t(new vA(columnMap, rows));
        }
        logger = ((DlW)R).LD();
      }
    }

    public void S(DyF source)
    {
      pageSource = source;
    }

    public void I(int count)
    {
      affectedRows = count;
    }

    public void U(bool enabled)
    {
      cachePages = enabled;
    }

    public void n(bool enabled)
    {
      skipQualifiedLookup = enabled;
    }

    public void e(bool enabled)
    {
      useTableAlias = enabled;
    }

    public void m(bool enabled)
    {
      qualifyColumns = enabled;
    }

    public void Y(vcy values)
    {
      constantValues = values;
    }

    internal DyF m()
    {
      return pageSource;
    }

    public override void Lz(DPr listener)
    {
      // Null listeners and listeners already registered are ignored, so each one is notified once
      // per event.
      if (listener != null && !dbg.Contains(listener))
      {
        dbg.Add(listener);
      }
    }

    /// <summary>
    /// Steps back only within the current page; at i 0 it returns false even when earlier pages
    /// exist.
    /// </summary>
    public override bool LN()
    {
      if (rows == null)
      {
        return false;
      }
      if (i > 0)
      {
        i--;
        return true;
      }
      return false;
    }

    public override bool LM()
    {
      if (logger != null)
      {
        int count = rows == null ? 0 : rows.r();
        logger.bw(6, "", string.Concat(new object[] { "QueryRS.Cursor: ", i + 1, " of ", count }));
      }
      if (rows == null)
      {
        return false;
      }
      // Moves within the page while rows remain; past the last row it fetches the next page.
      if (i < rows.r() - 1)
      {
        i++;
        return true;
      }
      return FetchNextPage();
    }

    /// <summary>
    /// The position is absolute: with rowOffset 100, position 105 sets i to 5. Rewinding to -1 uses
    /// the cache's first page when pages are cached, and is otherwise refused once a later page has
    /// been loaded.
    /// </summary>
    public override bool LN(int position)
    {
      if (pageCache != null && position == -1 && pageCache.Q() > 0)
      {
        return RM();
      }
      if (position == -1)
      {
        if (pageIndex > 0)
        {
          return false;
        }
        pageIndex = 0;
        rowOffset = 0;
        i = -1;
      }
      int index = position - rowOffset;
      if (index >= -1 && index < rows.r())
      {
        i = index;
        return true;
      }
      throw new Dcu("QueryResultSet", DsN.B("Index out of range: The index must be between 1 and {0}.", new object[] { 0, rows.r() }));
    }

    /// <summary>
    /// Releases the LOB cache and the page source through yc() before the base close; afterwards
    /// RP() is 0 and LM returns false.
    /// </summary>
    public override void Lz()
    {
      columnMap = null;
      rows = null;
      i = -1;
      rowOffset = 0;
      pageCache = null;
      pageIndex = 0;
      affectedRows = -1;
      ResetLobCache();
      if (pageSource != null)
      {
        pageSource.yc();
      }
      base.Lz();
    }

    /// <summary>
    /// Absolute index of the current row, found as offset plus cursor: on a second 50-row page with
    /// i at 3 this gives 50 + 3 = 53.
    /// </summary>
    public override int Rw()
    {
      return rowOffset + i;
    }

    public override DBm RJ()
    {
      DEm copy = new DEm();
      RR(copy);
      return copy;
    }

    public override int qb()
    {
      return affectedRows;
    }

    public void RP(object source)
    {
      for (int index = 0; index < dbg.r(); index++)
      {
        dbg.TE(index).RP(source);
      }
    }

    public void RJ(rlj source)
    {
      for (int index = 0; index < dbg.r(); index++)
      {
        dbg.TE(index).RJ(source);
      }
    }

    /// <summary>
    /// Repositions only within the current page, and returns false instead of throwing when the
    /// index is out of range.
    /// </summary>
    public bool Rx(int index)
    {
      if (index >= -1 && index < RD())
      {
        i = index;
        return true;
      }
      return false;
    }

    public void Ry(int page)
    {
      if (pageCache != null)
      {
        pageCache.k(page);
      }
    }

    public int RN()
    {
      if (pageCache != null)
      {
        return pageCache.t();
      }
      return 0;
    }

    public int RD()
    {
      if (rows != null)
      {
        return rows.r();
      }
      return 0;
    }

    /// <summary>
    /// Restores the first cached page with its own column map and rewinds the cursor. It returns
    /// false when there is no cache or pageCache.k() is not 0.
    /// </summary>
    public bool RM()
    {
      if (pageCache == null || pageCache.k() != 0)
      {
        return false;
      }
      vA page = (vA)pageCache.Q(0);
      columnMap = page.d;
      rows = page.b;
      pageIndex = 0;
      rowOffset = 0;
      i = -1;
      return true;
    }

    public bool Rz()
    {
      return FetchNextPage();
    }

    public bool xv()
    {
      return true;
    }

    /// <summary>
    /// The copy gets a fresh ris filled from the current rows, but shares the columnMap, columns
    /// and columnData arrays and the pageCache object with the original.
    /// </summary>
    protected internal override void RR(DBm target)
    {
      DEm copy = (DEm)target;
      copy.affectedRows = affectedRows;
      copy.rows = new ris<vcy>();
      copy.rows.B((ICollection<vcy>)rows);
      copy.columnMap = columnMap;
      copy.columns = columns;
      copy.columnData = columnData;
      copy.i = i;
      copy.rowOffset = rowOffset;
      copy.pageCache = pageCache;
      copy.pageIndex = pageIndex;
      base.RR(target);
    }

    protected internal override object bs(int index, int type, int flags)
    {
      // A successful LM or positioning must come first, because i at -1 means there is no current
      // row.
      if (i == -1)
      {
        throw new Dcu("CBaseResultSet", DsN.B("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
      }
      DNW definition = columns[index];
      if (definition == null || rows == null)
      {
        return null;
      }
      // Where the text comes from depends on the mapped position: -2 reads a constant from
      // constantValues by key, and 0 or more takes that entry of the row's list when the list is
      // long enough. -1 looks the key up through t().LG, unless row.fN() holds.
      vU mapping = columnMap[index];
      int position = mapping.a;
      string text = null;
      if (position == -2)
      {
        return constantValues.fO(mapping.C.dpd);
      }
      vcy row = rows.TE(i);
      if (row == null)
      {
        return null;
      }
      if (position > -1)
      {
        ArrayList values = ((vci)row).fz();
        if (values.Count > position)
        {
          text = (string)values[position];
        }
      }
      else if (!row.fN())
      {
        text = ((vci)row).t().LG(mapping.C, true);
      }
      // A computed column (dez with k set) returns its value directly when the type from qL().qD()
      // equals the requested one. Without qL() the type stays -99, so the value is turned into
      // text through c.vt.
      if (definition.dez != null && definition.k)
      {
        try
        {
          int valueType = -99;
          DHD typeInfo = definition.dez.qL();
          if (typeInfo != null)
          {
            valueType = definition.dez.qL().qD();
          }
          object value = definition.dez.qT(row);
          if (valueType == type)
          {
            return value;
          }
          text = c.vt(value);
        }
        catch (Exception ex)
        {
          throw new Dcu("", vBt.U(ex), ex);
        }
      }
      else if (definition.a != null && definition.n)
      {
        text = definition.a.t(null);
      }
      rlD metadata = definition.C();
      // When type 1 is requested from a column whose metadata reports g() 1 and X() 3, the value
      // is read as bytes through the provider instead of being converted.
      if (type == 1 && metadata.g() == 1 && metadata.X() == 3)
      {
        DBr provider = base.Q == null ? null : base.Q.r();
        if (provider != null)
        {
          return ReadLob(provider, metadata, index, text);
        }
      }
      try
      {
        DEg data = columnData[index];
        return data.bM(text, type, flags);
      }
      catch (Exception ex)
      {
        string message = "Error obtaining value for column '" + metadata.e() + "': " + Drr.WK(ex);
        // When base.S accepts the requested type, a conversion error is logged and null is
        // returned; otherwise it is rethrown as a Dcu that names the column.
        if (base.S(type))
        {
          if (logger != null)
          {
            logger.bw(0, "", message);
          }
          return null;
        }
        throw new Dcu("", message, ex);
      }
    }

    internal ris<vcy> o()
    {
      return rows;
    }

    internal void B(ris<vcy> newRows)
    {
      rows = newRows;
    }

    public override int RP()
    {
      return rows == null ? 0 : rows.r();
    }

    /// <summary>
    /// Builds one converter per field, in field order: types 5, 6 and 17 get DEt converters and
    /// every other type gets DEN. With no query or no fields, the array is empty.
    /// </summary>
    private DEg[] BuildColumnData()
    {
      DEg[] result = null;
      if (base.O != null)
      {
        Dxa<DNv> fields = base.O.hh();
        if (fields.V() > 0)
        {
          result = new DEg[fields.V()];
          for (int index = 0; index < result.Length; index++)
          {
            DNW definition = fields.l(index).A();
            rlD metadata = definition.C();
            DEg data;
            switch (metadata.g())
            {
              case 5:
              case 6:
              case 17:
                data = DEt.t(R, metadata);
                break;
              default:
                data = DEN.Y(R, metadata);
                break;
            }
            result[index] = data;
          }
        }
      }
      return result == null ? new DEg[0] : result;
    }

    private DNW[] BuildColumns()
    {
      if (base.O == null)
      {
        return new DNW[0];
      }
      Dxa<DNv> fields = base.O.hh();
      DNW[] result = new DNW[fields.V()];
      for (int index = 0; index < result.Length; index++)
      {
        result[index] = fields.l(index).A();
      }
      return result;
    }

    /// <summary>
    /// Builds one mapping per query field. Positional lookup needs the first row to report fN();
    /// each key is tried lowercased first, then in the field's own case.
    /// </summary>
    protected internal void I()
    {
      Hashtable columnIndexes = null;
      if (rows != null && rows.r() > 0 && ((vci)rows.TE(0)).fN())
      {
        columnIndexes = ((vci)rows.TE(0)).fM();
      }
      if (base.O == null)
      {
        columnMap = new vU[0];
        return;
      }
      columnMap = new vU[base.O.hh().V()];
      for (int index = 0; index < base.O.hh().V(); index++)
      {
        vU mapping = new vU();
        DNW definition = base.O.hh().l(index).A();
        // A field for which Drr.ex does not hold on dfa is read from constantValues, at position
        // -2.
        if (!Drr.ex(definition.dfa))
        {
          mapping.a = -2;
          mapping.C = rxr.BX(definition.b);
        }
        else if (columnIndexes != null && definition.b != null)
        {
          string key;
          // Table-qualified keys apply only to fields without dez, when qualifying is on and the
          // lookup is not skipped. The table part is Tq() with useTableAlias and p() without it;
          // for example, table Orders and field Id give orders.id.
          if (!skipQualifiedLookup && qualifyColumns && definition.dez == null)
          {
            string table = useTableAlias ? definition.C().Tq() : definition.C().p();
            key = (table + "." + definition.b).ToLower();
          }
          else
          {
            key = definition.b.ToLower();
          }
          object position = null;
          if (columnIndexes.ContainsKey(key))
          {
            position = columnIndexes[key];
          }
          else if (columnIndexes.ContainsKey(definition.b))
          {
            position = columnIndexes[definition.b];
          }
          if (position != null)
          {
            mapping.a = (int)position;
          }
          else
          {
            mapping.a = -1;
          }
        }
        else
        {
          // With no positional index, the cell is looked up by key, qualified by the column's p()
          // or, when that is null, by the query's hy().n().
          mapping.a = -1;
          string name;
          if (qualifyColumns)
          {
            string table = definition.C().p();
            if (table == null)
            {
              Dzs source = base.O.hy();
              if (source != null)
              {
                table = source.n();
              }
            }
            name = table + "." + definition.b;
          }
          else
          {
            name = definition.b;
          }
          if (name != null)
          {
            name = Drr.DE(name, true);
            mapping.C = rxr.BX(name);
            // If Drr.DE's form of the name yields no key, definition.b itself is replaced by
            // Drr.Nq's form and tried again, which changes the field name for later reads.
            if (mapping.C == null)
            {
              definition.b = Drr.Nq(definition.b);
              mapping.C = rxr.BX(definition.b);
            }
          }
        }
        columnMap[index] = mapping;
      }
    }

    private bool FetchNextPage()
    {
      // pageIndex advances before anything else, so a failed fetch still leaves it above 0, and
      // LN(-1) without a cache then refuses to rewind.
      pageIndex++;
      // A page already in the cache is reused with its own column map, and the offset grows by the
      // size of the page being left.
      if (pageCache != null && pageIndex < pageCache.Q())
      {
        vA page = (vA)pageCache.Q(pageIndex);
        rowOffset += rows == null ? 0 : rows.r();
        columnMap = page.d;
        rows = page.b;
        i = 0;
        return true;
      }
      // The count is read before Clear, so the offset still advances. Without a cache the list is
      // emptied; cached pages keep their rows because the cache holds the same list object.
      int previousCount = rows == null ? 0 : rows.r();
      if (rows != null && pageCache == null)
      {
        rows.Clear();
      }
      ris<vcy> nextRows = FetchRows();
      if (nextRows == null)
      {
        rows = new ris<vcy>();
        i = 0;
        return false;
      }
      // An empty page still advances the offset, and the next page is then tried recursively, once
      // per empty page.
      if (nextRows.r() == 0)
      {
        rowOffset += previousCount;
        rows = nextRows;
        return FetchNextPage();
      }
      rowOffset += previousCount;
      rows = nextRows;
      // The map is rebuilt from the new page's first row, because positional indexes come from
      // that row, and only then does the cursor move to 0.
      I();
      i = 0;
      if (pageCache != null)
      {
        pageCache.t(new vA(columnMap, rows));
      }
      return true;
    }

    /// <summary>
    /// Returns null when there is no page source or yb() is false. After each fetch, every listener
    /// gets RP(this); fetch errors are logged and rethrown as Dcu.
    /// </summary>
    private ris<vcy> FetchRows()
    {
      if (pageSource == null)
      {
        return null;
      }
      try
      {
        if (!pageSource.yb())
        {
          return null;
        }
        ris<vcy> fetched = pageSource.yG();
        for (int index = 0; index < dbg.r(); index++)
        {
          dbg.TE(index).RP(this);
        }
        return fetched;
      }
      catch (Exception ex)
      {
        if (logger != null)
        {
          logger.bP(0, "", ex);
        }
        throw new Dcu("", vBt.U(ex), ex);
      }
    }

    /// <summary>
    /// Keeps one row of fetched LOB values. A byte array or DBNull already stored for this row and
    /// column is returned without another fetch, and a different row discards the array and sizes a
    /// new one from qc().
    /// </summary>
    private object ReadLob(DBr provider, rlD metadata, int index, string value)
    {
      object result = null;
      if (cachedValues != null && cachedRowIndex == Rw())
      {
        result = cachedValues[index];
        if (result is byte[])
        {
          return result;
        }
        if (result == DBNull.Value)
        {
          return null;
        }
      }
      else
      {
        cachedValues = new object[qc()];
      }
      vcy parameters = DgB.e();
      parameters.Lf("Value", value);
      DQu connection = R as DQu;
      if (connection != null)
      {
        result = provider.bf(connection, metadata, parameters);
      }
      cachedRowIndex = Rw();
      cachedColumnIndex = index;
      if (result != null)
      {
        // The returned rNN stream is drained in 1024-byte chunks into a byte array, then fy() is
        // called on it. A missing value is stored as DBNull, so later reads of it return null
        // without fetching.
        MemoryStream buffer = new MemoryStream();
        rNN stream = (rNN)result;
        byte[] chunk = new byte[1024];
        int read;
        while ((read = stream.ai(chunk, 0, 1024)) > 0)
        {
          buffer.Write(chunk, 0, read);
        }
        stream.fy();
        result = buffer.ToArray();
      }
      cachedValues[index] = result == null ? DBNull.Value : result;
      return result;
    }

    private void ResetLobCache()
    {
      // Errors from fy() on a held stream are ignored, and the cache fields are cleared
      // regardless.
      if (lobStream != null)
      {
        try
        {
          lobStream.fy();
        }
        catch (Exception)
        {
        }
        finally
        {
          lobStream = null;
        }
      }
      cachedRowIndex = -1;
      cachedColumnIndex = -1;
      cachedValues = null;
    }

    /// <summary>
    /// Column mapping: a is -2 for a constant, -1 for a lookup by the key C, or a zero-based
    /// position in the row's list.
    /// </summary>
    internal sealed class vU
    {
      public int a;
      public rxl C;
    }

    /// <summary>
    /// Cached page holding its column map and rows; rowCount is fixed at construction, so xT()
    /// still reports it after xh() drops the rows.
    /// </summary>
    internal sealed class vA
      : DKQ
    {
      public vU[] d;
      public ris<vcy> b;
      private int rowCount;

      public vA(vU[] map, ris<vcy> pageRows)
      {
        d = map;
        b = pageRows;
        rowCount = pageRows.r();
      }

      public override void xh()
      {
        b = null;
      }

      public override int xT()
      {
        return rowCount;
      }
    }
  }
}
