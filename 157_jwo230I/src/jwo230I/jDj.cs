/*
 * Lists a remote service's data sources as catalog tables, runs translated queries against them,
 * and fetches the raw data-source list. Djo fetches the first page of /dataSources, pages the rest
 * through DataSourcePage on a DjY pager, and collects ids, aliases and descriptions into
 * collections it shares with those pages. Then it writes one VIEW row per id, or one row per
 * 50-row split that SplitCountLookup finds. DjN turns a parsed query into a posted request, maps
 * response paths to column names and emits page tokens. Djl only requests the data-source list and
 * emits nothing.
 */
using jwo230I;
using System;
using System.Collections.Generic;

namespace jwo230I
{

  /// <summary>
  /// Djo's requester calls back uT for each first-page row, and the row fields feed the shared id,
  /// alias and description collections.
  /// </summary>
  internal class Djo : Djf, bP, Yj
  {
    private DjD requester;
    private int totalSources;
    private int maxThreads;
    private int timeout;
    private string aliasFilter;
    private string tableNameFilter;
    private string catalogName;
    /// <summary>
    /// Shared by reference with DataSourcePage, so rows from later pages land in the same list and
    /// maps before sorting and row writing.
    /// </summary>
    private Egx<string> sourceIds;
    private fgH<string, string> aliases;
    private fgH<string, string> descriptions;

    public void xw( fbM dax )
    {
      this.jw( dax );
      // The base setup from jw runs first; when lP.Ok rejects the context, no request is made and
      // no rows are written.
      if (!lP.Ok(dax))
      {
        return;
      }
      this.tableNameFilter = dax.dT("TableName");
      bool splitTables = DUq.W((oI) this.A);
      this.maxThreads = Hw.Hg(this.A.AP("MaxThreads"), 10);
      this.timeout = Hw.Hg(this.A.AP("Timeout"), 60);
      // Paging runs on one thread when lP.p fails for the connection, whatever MaxThreads says.
      if (!lP.p((oI) this.A))
        this.maxThreads = 1;
      this.catalogName = ((ND) dax.dZ("connection")).Ao();
      if (splitTables)
      {
        this.aliasFilter = Hw.Fe(this.tableNameFilter) ? (string) null : this.I(this.tableNameFilter);
      }
      else
      {
        this.aliasFilter = this.tableNameFilter;
      }
      // The first request always asks for at most 50 sources; the remaining pages are fetched only
      // if the reported total exceeds that.
      string url = this.b() + "/dataSources?limit=" + "".ToString() + "50";
      if (!Hw.Fe(this.aliasFilter))
        url = url + "&alias=" + Hw.FX(this.aliasFilter);
      Egx<string> egx = new Egx<string>();
      egx.Add("/data");
      DfU dfU = new DfU();
      dfU.g("/total", "@total");
      dfU.g("/data/id", "ID");
      this.Y.vL("URL", url);
      this.requester = new DjD();
      try
      {
        // Each returned row reaches uT below, which applies the alias filter and records the id,
        // alias and description.
        this.requester.R(dax, this.Y, this, egx, dfU, 1);
      }
      catch (System.Exception ex)
      {
        throw DND.D(ex);
      }
      if (this.totalSources > 50)
        this.FetchRemainingPages(dax, url);
      // Ordinal sorting gives a fixed row order that does not depend on the order in which
      // threaded pages appended their ids.
      Hw.VA<string>(this.sourceIds, new OrdinalStringComparer());
      if (!splitTables)
      {
        Dfl<string> ids = this.sourceIds.I();
        try
        {
          while (ids.MoveNext())
          {
            string text = ids.get_Current();
            this.WriteTableRow(dax, text, -1);
          }
        }
        finally
        {
          if (ids != null)
            ((IDisposable) ids).Dispose();
        }
      } else {
        this.DiscoverSplitTables(dax);
      }
    }

    /// <summary>
    /// Writes one table row for an id; split is -1 for an unsplit table, else the index of a 50-row
    /// range whose name comes from k.
    /// </summary>
    private void WriteTableRow( fbM dax, string id, int split )
    {
      // Rows that fail the table-name filter return before any field is set, so nothing is emitted
      // for them.
      dax.jP().Kc(false);
      string tableName = this.aliases.t(id);
      if (split >= 0)
      {
        tableName = this.k(tableName, split);
      }
      if (!Hw.Fe(this.tableNameFilter) && !Hw.HY(this.tableNameFilter, tableName))
      {
        return;
      }
      dax.FE("TableName", tableName);
      dax.FE("Description", this.descriptions.t(id));
      dax.FE("TableType", "VIEW");
      dax.FE("BaseCatalogName", this.catalogName);
      dax.FE("BaseSchemaName", "WQL");
      dax.FE("other:ID", id);
      dax.FE("other:alias", this.aliases.t(id));
      if (split >= 0)
      {
        // The lower bound of the split range, e.g. split 2 gives "100".
        dax.FE("other:splitRangeMin", "".ToString() + System.Convert.ToString(split * 50));
      }
      dax.jL();
    }

    /// <summary>
    /// Builds the offsets of every page after the first. For a total of 120: (120 + 49) / 50 = 3
    /// pages, so offsets 50 and 100 are queued and offset 0 is skipped because xw already fetched
    /// it.
    /// </summary>
    private void FetchRemainingPages( fbM dax, string uri )
    {
      // Integer division happens before the cast, so this is already a whole-number ceiling.
      double pageCount = (double) ((this.totalSources + 50 - 1) / 50);
      Egx<int> egx = new Egx<int>();
      for (int index = 1; (double) index < pageCount; ++index)
        egx.Add(index * 50);
      DjY<int> pager = new DjY<int>(this.maxThreads, this.timeout, 50);
      DataSourcePage pageRequest = new DataSourcePage(uri, this.tableNameFilter, this.sourceIds, this.aliases, this.descriptions);
      pager.H(dax, this.Y, pageRequest, egx);
    }

    /// <summary>
    /// Needs the sorted sourceIds; the pager runs one SplitCountLookup request per id, and
    /// SplitCounts is read only after H returns.
    /// </summary>
    private void DiscoverSplitTables( fbM dax )
    {
      DjY<string> pager = new DjY<string>(this.maxThreads, this.timeout, 50);
      SplitCountLookup lookup = new SplitCountLookup(this.b());
      pager.H(dax, this.Y, lookup, this.sourceIds);
      Dfl<string> ids = this.sourceIds.I();
      try
      {
        while (ids.MoveNext())
        {
          string id = ids.get_Current();
          int splits = lookup.SplitCounts.t(id);
          // An id whose split count is 0 produces no rows at all.
          for (int index = 0; index < splits; ++index)
            this.WriteTableRow(dax, id, index);
        }
      }
      finally
      {
        if (ids != null)
          ((IDisposable) ids).Dispose();
      }
    }

    public void uT( fbM dax )
    {
      // DjK.O runs on the row before any field is read.
      DIw diw = dax.jP();
      DjK.O(diw);
      string alias = diw.Kx("alias");
      if (Hw.Fe(alias))
        return;
      if (!Hw.Fe(this.aliasFilter) && !Hw.HY(this.aliasFilter, alias))
        return;
      string total = diw.Kx("@total");
      this.totalSources = Hw.Hg(total, this.totalSources);
      string id = diw.Kx("ID");
      this.sourceIds.Add(id);
      this.aliases.xK(id, diw.Kx("alias"));
      this.descriptions.xK(id, diw.Kx("description"));
    }

    public string PB()
    {
      return "";
    }

    public Djo()
    {
      this.sourceIds = new Egx<string>();
      this.aliases = new fgH<string, string>();
      this.descriptions = new fgH<string, string>();
    }
  }

  /// <summary>
  /// Pager callback for one offset page of /dataSources: Lv sets the page URL, Lc requests it, uT
  /// filters rows by alias, and LL adds each passed row to the collections shared with Djo.
  /// </summary>
  internal sealed class DataSourcePage : Yj, Djq<int>
  {
    private string uri;
    private string aliasFilter;
    private Egx<string> sourceIds;
    private fgH<string, string> aliases;
    private fgH<string, string> descriptions;

    public DataSourcePage( string uri, string a, Egx<string> b, fgH<string, string> c, fgH<string, string> d )
    {
      this.uri = uri;
      this.aliasFilter = a;
      this.sourceIds = b;
      this.aliases = c;
      this.descriptions = d;
    }

    public void Lv( DIw diw, int offset )
    {
      // The page URL comes from Djf.H applied to the base URL and this page's offset.
      diw.vL("URL", Djf.H(this.uri, offset));
    }

    public void LL( DIw diw, int offset )
    {
      string id = diw.Kx("ID");
      this.sourceIds.Add(id);
      this.aliases.xK(id, diw.Kx("alias"));
      this.descriptions.xK(id, diw.Kx("description"));
    }

    public void Lc( fbM dax, DIw diw )
    {
      Egx<string> egx = new Egx<string>();
      egx.Add("/data");
      DfU dfU = new DfU();
      dfU.g("/data/id", "ID");
      // Unlike the first page, alias and description are mapped here because LL reads them from
      // each row.
      dfU.g("/data/alias", "alias");
      dfU.g("/data/description", "description");
      DjD requester = new DjD();
      try
      {
        requester.R(dax, diw, this, egx, dfU, 1);
      }
      catch (System.Exception ex)
      {
        throw DND.D(ex);
      }
    }

    public void uT( fbM dax )
    {
      DIw diw = dax.jP();
      DjK.O(diw);
      string str = diw.Kx("alias");
      if (Hw.Fe(str))
        return;
      if (!Hw.Fe(this.aliasFilter) && !Hw.HY(this.aliasFilter, str))
        return;
      // Only rows that pass the alias filter are emitted with jL, so LL sees only those.
      dax.jL();
    }
  }

  /// <summary>
  /// Pager callback that finds each source's split count; SplitCounts is public so
  /// DiscoverSplitTables can read it once the pager is done.
  /// </summary>
  internal sealed class SplitCountLookup : Yj, Djq<string>
  {
    private string baseUrl;
    public fgH<string, int> SplitCounts;

    public SplitCountLookup( string a )
    {
      this.baseUrl = a;
      this.SplitCounts = new fgH<string, int>();
    }

    public void Lv( DIw diw, string id )
    {
      // Asks for a single field row, since only the reported total is needed.
      diw.vL("URL", this.baseUrl + "/dataSources/" + id + "/fields?limit=1");
    }

    public void LL( DIw diw, string id )
    {
      // Rows without a usable "splits" value count as 0 splits, so no tables are listed for that
      // id.
      int splits = Hw.Hg(diw.Kx("splits"), 0);
      this.SplitCounts.xK(id, splits);
    }

    public void Lc( fbM dax, DIw diw )
    {
      Egx<string> egx = new Egx<string>();
      // The root path is the row path, so the response's top-level total becomes one row.
      egx.Add("/");
      DfU dfU = new DfU();
      dfU.g("/total", "@total");
      DjD requester = new DjD();
      try
      {
        requester.R(dax, diw, this, egx, dfU, 1);
      }
      catch (System.Exception ex)
      {
        throw DND.D(ex);
      }
    }

    public void uT( fbM dax )
    {
      DIw diw = dax.jP();
      int total = Hw.Hg(diw.Kx("@total"), 0);
      // Ceiling division into 50-row splits: 120 gives 3, 50 gives 1, 0 gives 0.
      int splits = (total + 50 - 1) / 50;
      dax.jP().Kc(false);
      dax.FE("splits", "" + splits);
      dax.jL();
    }
  }

  internal sealed class OrdinalStringComparer : System.Collections.Generic.IComparer<string>
  {
    /// <summary>
    /// Ordinal comparison keeps the sort independent of the current culture.
    /// </summary>
    public int Compare( string a, string b )
    {
      return string.CompareOrdinal(a, b);
    }
  }

  /// <summary>
  /// Runs one query: xw translates it and posts it, uT handles each returned row, and PT merges
  /// descriptor pairs before emitting the row.
  /// </summary>
  internal class DjN : Djf, bP, EIo, Yj
  {
    public void xw( fbM dax )
    {
      this.jw( dax );
      wD logger = this.A.Aj();
      EUj queryRequest = (EUj) dax.dZ("query");
      this.parsedQuery = queryRequest.f();
      // A query with no table reference ends here without any request.
      if ( this.parsedQuery.cj() == null )
      {
        return;
      }
      ENq englishText = this.parsedQuery.cj();
      string startToken = dax.dT("rows@next");
      int pageSize = Hw.Hg(base.Y.Kx("PageSize"), 10000);
      // Out-of-range sizes fall back to the maximum: 0 or 20000 both become 10000.
      pageSize = 1 > pageSize || pageSize > 10000 ? 10000 : pageSize; //between 1, 10000
      string catalogName = Hw.ayh(englishText.S(), this.A.Ao());
      string schemaName = Hw.ayh(englishText.C(), "WQL");
      fIq statement = lP.s(this.A, catalogName, schemaName, englishText.W(), true, true);
      string tableAlias = statement.Lr("other:alias");
      KI schema = lP.R((oI) this.A, statement.t(), statement.k(), statement.n());
      this.queryBuilder = new Djj(tableAlias, schema, pageSize, startToken, this.A.Aj());
      string rowLimitSetting = this.A.AP("EnforceWQLRowLimit");
      this.queryBuilder.V(Hw.Hs(rowLimitSetting, false));
      this.splitRows = DUq.e((oI) this.A);
      if ( this.splitRows )
      {
        // In split-row mode every row passes through this index, which holds the sub-repeat path
        // registered for each column.
        this.subrepeatIndex = new DUK((DUL) null, "workdayIDIndex", DUq.t((oI) this.A) );
      }
      this.queryBuilder.Q(this.splitRows);
      this.smartDescriptors = DUq.S((oI) this.A);
      this.queryBuilder.M(this.smartDescriptors);
      DDv urlCtr = new DDv();
      urlCtr.Kh(this.b()).Kh("/data?");
      string queryInner =  this.TranslateQuery(this.parsedQuery, urlCtr);

      if ( logger != null )
      {
        logger.uG(2, "[Workday] ", "Finished translating input query into WQL.");
        logger.L(2, "[Workday] ", "Normalized input query: [{0}].", new string[1]
        {
          queryRequest.a().ToString()
        });
        logger.L(2, "[Workday] ", "Output query: [{0}].", new string[1]
        {
          queryInner
        });
      }

      // An empty translation sends no request.
      if ( Hw.Fe( queryInner ) )
      {
        return;
      }

      if ( queryInner.Length > 16000 )
      {
        throw DND.H("This query is too large for Workday to execute. SELECT fewer columns or simplify the WHERE clause.");
      }

      string key1 = "PostData";
      string url0 = Djj.H(queryInner);
      base.Y.vL(key1, url0);
      base.Y.vL("URL", urlCtr.ToString());
      
      // Fixed column values come from the builder as a flat key, value, key, value list.
      this.fixedValues = this.queryBuilder.H();
      this.descriptorPairs = new Egx<string>();
      Egx<string> egx = new Egx<string>();
      egx.Add("/");
      egx.Add("/data");
      egx.Add("/errors/");
      DfU dfU = new DfU();
      dfU.g("/total", "@total");

      ERR<ERN> ietRows = this.parsedQuery.cT().J();
      try
      {
        ERN ern;
        while (ietRows.MoveNext())
        {
          ern = ietRows.get_Current();
          // A whole-row projection maps every schema column; single columns and aggregates map one
          // path each.
          if (ern is ENK)
          {
            for (int i = 0; i < schema.O(); ++i)
              AddColumnMapping(schema.t(i), dfU);
          } else {
            if (ern is EcU)
            {
              Ezf attribVar = schema.k(ern.X());
              AddColumnMapping(attribVar, dfU);
            }
            else
            {
              if (ern is EcR)
              {
                AddAggregateMapping((EcR) ern, schema, dfU );
              }
            }
          }
        }
      } finally {
        if (ietRows != null)
          ((IDisposable) ietRows).Dispose();
      }

      DjD requester = new DjD();
      try
      {
        requester.R(dax, base.Y, this, egx, dfU, 3);
      }
      catch (System.Exception ex)
      {
        throw DND.D(ex);
      }

      // A start token means this call serves a later page, so no further page tokens are queued.
      if (!Hw.Fe(startToken))
      {
        return;
      }

      EYo eyo = (EYo) dax.dZ("pageprovider");
      int limit;
      int offset; 
      if ( this.splitRows )
      {
        limit = -1;
        offset = 0;
      }else {
        limit = this.parsedQuery.C();
        offset = Math.Max(0, this.parsedQuery.H());
      }
      // With limit 100 and offset 20 the total is capped at 80; split mode sets limit -1 so the
      // cap never applies.
      if ( limit - offset > 0 )
      {
        this.totalRows = Math.Min(this.totalRows, limit - offset);
      }
      // Tokens take the form "start|remaining". With 25000 rows, 10000 already read and a page
      // size of 10000, this queues "10000|15000" and "20000|5000".
      for ( int start = this.rowCount; this.totalRows - start > 0; start += pageSize )
      {
        eyo.io(start + "|" + (this.totalRows - start));
      }
    }

    private void AddColumnMapping( Ezf attribVar, DfU attribValConv )
    {
      string xpath = attribVar.Lr("other:xpath");
      if ( Hw.Fe( xpath ) )
      {
        return;
      }

      string subrepeat = attribVar.Lr("other:subrepeat");

      string innerValue = attribVar.e().ToLower();
      // With smart descriptors a ".descriptor" column is paired with a name built from its base
      // name plus ".id", and PT later merges the two.
      if ( this.smartDescriptors && innerValue.EndsWith(".descriptor") )
      {
        int num = innerValue.LastIndexOf('.');
        string baseName = DDE.M( innerValue, 0, num );
        this.descriptorPairs.Add(innerValue);
        this.descriptorPairs.Add(baseName + ".id");
      }

      attribValConv.g( xpath, innerValue );
      if ( Hw.Fe( subrepeat ) )
      {
        return;
      }

      this.subrepeatIndex.g( innerValue, subrepeat );
    }

    private void AddAggregateMapping( EcR ern, KI schema, DfU attribValConv )
    {
      // Count aggregates get no path mapping here.
      if ( Hw.HY(ern.X(), "count") )
      {
        return;
      }
      EcU ecU = ern.R().l(0);
      Ezf attribVar = schema.k( ecU.X() );
      string wqQType = attribVar.Lr("other:wqltype");
      if ( Hw.HY( wqQType, "currency") )
      {
        // Currency aggregates read a nested "/value" node and not the aggregate node itself.
        attribValConv.g( "/data/" + ((ERN) ern).R() + "/value", ((ERN) ern).R());
        return;
      }
      attribValConv.g("/data/" + ((ERN) ern).R(), ((ERN) ern).R());
    }

    private string TranslateQuery( ENI qEng, DDv urlCtr )
    {
      ENq ont = qEng.cj();
      try
      {
        string str = Hw.ayh(ont.S(), this.A.Ao());
        string str2 = Hw.ayh(ont.C(), "WQL");
        // When the catalog lookup fails, the original table reference is kept.
        fIq[] statements = this.A.iL(str, str2, ont.W());

        if (statements.Length >= 1)
        {
          ont = new ENq(statements[0].t(), statements[0].k(), statements[0].n());
        }
      }
      catch (System.Exception)
      {
      }
      return this.queryBuilder.U(qEng, ont, urlCtr);
    }

    public void uT( fbM dax )
    {
      DIw diw = dax.jP();
      DjK.O(diw);
      string str = diw.Kx("@total");
      if (!Hw.Fe(str))
      {
        this.totalRows = Hw.FC(str);
      }

      // A zero total emits no row and leaves rowCount unchanged.
      if ( this.totalRows == 0 )
      {
        return;
      }

      // Stepping by two while i + 1 stays in range skips a trailing key that has no value.
      for (int i = 0; i + 1 < this.fixedValues.cE(); i += 2)
      {
        string key = this.fixedValues.vw(i);
        string value = this.fixedValues.vw(i + 1);
        dax.FE(key, value);
      }

      if ( this.subrepeatIndex != null )
      {
        this.subrepeatIndex.M( dax, (EIo) this );
      } else {
        this.PT( dax.jP() );
      }

      // Counts processed rows; xw starts its page tokens from this value.
      ++this.rowCount;
    }

    public void PT( DIw diw )
    {
      // Pairs are descriptor name then id name; e.g. "Sales" and id "42" become "Sales / 42", and
      // rows with an empty id keep their descriptor.
      for(int i = 0; i < descriptorPairs.cE(); i += 2)
      {
        string key = descriptorPairs.vw(i);
        string idKey = descriptorPairs.vw(i + 1);
        string idValue = diw.Kx(idKey);
        if ( Hw.Fe(idValue) )
        {
          continue;
        }

        string value = "".ToString() + diw.Kx(key) + " / " + idValue;
        diw.vL(key, value);
      }
      this.s.jL();
    }

    public string PB()
    {
      return "";
    }

    public DjN()
    {
    }

    private int rowCount = 0;
    private int totalRows = 0;

    private ENI parsedQuery; //inbound query (after parsing)
    private Djj queryBuilder;
    private Egx<string> fixedValues;
    private Egx<string> descriptorPairs;
    private bool splitRows;
    private bool smartDescriptors;


    private DUK subrepeatIndex;
  }

  /// <summary>
  /// Requests the full /dataSources list with no field mapping; uT only runs DjK.O on each row and
  /// emits nothing.
  /// </summary>
  internal class Djl : Djf, bP, Yj
  {
    public void xw( fbM dax )
    {
      this.jw(dax);
      string url0 = "".ToString() + this.b() + "/dataSources";
      this.Y.vL("URL", url0);
      
      Egx<string> egx = new Egx<string>();
      egx.Add("/data");
      DjD requester = new DjD();
      try
      {
        requester.R(dax, this.Y, this, egx, (DfU) null, 1);
      }
      catch (System.Exception ex)
      {
        throw DND.D(ex);
      }
    }

    public void uT( fbM dax )
    {
      DIw diw = dax.jP();
      DjK.O(diw);
    }

    public string PB()
    {
      return "";
    }

    public Djl()
    {
    }
  }
}
