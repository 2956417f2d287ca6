/*
 * Script that runs a paged table query. rj checks the table and url, copies the query's
 * ODataSelect, ODataOrderBy, offset, ODataCount, limit and ODataFilter values into settings, and
 * calls a.tS with yhr, settings and this object. Pages handed to rU are counted and collected, and
 * rU tags a page that has a next link as 'nextpage|count'. WriteRows then writes one row per
 * collected page over the table's columns. A later call that passes rows@next back resumes with
 * the skip token and the page count, so the single limit value is sent as top and also caps the
 * pages across calls.
 */
using System;
using efdR;
using rsbdto150P;

namespace dto150P
{
  internal class QueryScript: ExcelServicesScriptBase, BG, Kj
   {
     /// <summary>
     /// Pages collected by rU in arrival order; WriteRows writes one row per entry.
     /// </summary>
     private yrP pages = new yrP();
   /// <summary>
   /// Number of pages seen so far, restored from the rows@next input when a query resumes.
   /// </summary>
   private int pageCount = 0;
   private int limit = 0;

   public string HX()
     {
       string a = null;
       return a;
     }
     public void rj(yxw a)
     {
       Initialize(a);
       string table = query.cm("table");
       if (ytj.NX(table))
       {
         throw wyP.K("adoQuery", "The table name is required");
       }

       string url = settings.cm("url");
       if (ytj.NX(url))
       {
         throw wyP.K("adoQuery", "The URL is required");
       }

       // A limit of 0 or less sends no top entry and never stops paging.
       limit = ytj.i(query.cm("limit"), 0);
       // GetEntityName is called twice, once for tablehref and once for entityset; each call goes
       // through GetTables and its cache.
       string tableHref = ytj.g(url, GetEntityName(a));
       settings.Hz("select", query.cm("ODataSelect"));
       settings.Hz("orderby", query.cm("ODataOrderBy"));
       settings.Hz("skip", query.cm("offset"));
       settings.Hz("count", query.cm("ODataCount"));
       if (limit > 0)
       {
         settings.Hz("top", query.cm("limit"));
       }

       settings.Hz("tablehref", tableHref);
       settings.Hz("entityset", GetEntityName(a));
       settings.Hz("urltype", "search");
       settings.Hz("filter", query.cm("ODataFilter"));
       // A rows@next input has the 'nextpage|count' form that rU writes. The part before '|'
       // yields the skip token and the part after it restores pageCount; for example,
       // '...$skiptoken=X|2' resumes with pageCount 2.
       if (!ytj.NX(output.Ip("rows@next")))
       {
         string[] next = ytj.e(output.Ip("rows@next"), true, "|");
         settings.Hz("skiptoken", ExtractSkipToken(next[0]));
         pageCount = ytj.i(next[1], 0);
       }

       // Once pageCount reaches a positive limit, nothing is requested and no rows are written;
       // for example, limit 2 with a resumed pageCount of 2 stops here.
       if (limit <= 0 || pageCount < limit)
       {
         a.tS(new yhr(), settings, this);
         WriteRows(a);
       }
     }

   /// <summary>
   /// Writes one output row per collected page. Each column value is what page.P gives for
   /// 'properties:' plus the lower-cased column name. The odata:count value is appended after the
   /// columns, and the last page also appends its rows@next value.
   /// </summary>
   private void WriteRows(yxw a)
     {
       yrP columns = new yrP();
       yjV row = output.ff();
       yrf columnIndexes = new yrf();
       yrf columnNames = new yrf();
       row.cB(true);
       yrt<string, yrP> tables = this.GetTables(a);
       string table = query.cm("table").ToUpper();
       if (tables.ContainsKey(table))
       {
         columns = tables.s(table);
       }

       string count = null;
       for (int pageIndex = 0; pageIndex < this.pages.q(); pageIndex++)
       {
         yrP values = new yrP();
         yxE page = (yxE) this.pages.q(pageIndex);

         for (int index = 0; index < columns.q(); index++)
         {
           // The index maps and count are built only from page 0, so later rows reuse its column
           // order and repeat its count. With no columns, count stays null.
           if (pageIndex == 0)
           {
             yjV column = (yjV)columns.q(index);
             string columnName = column.cm("ColumnName");
             columnIndexes.v(columnName.ToLower(), index);
             columnNames.v(index, columnName.ToLower());
             count = page.F("odata:count");
           }

           yqV path = new yqV();
           path.cD("properties:");
           path.cD(columnNames.R(index));
           values.Add(page.P(path.ToString(), 1));
         }

         if (!ytj.NX(count))
         {
           if (pageIndex == 0)
           {
             // The count slot goes after the last column, at the index columnIndexes.v() returns
             // at that moment.
             columnIndexes.v("count", columnIndexes.v());
           }
           values.Add(count);
         }

         // Only the last page adds rows@next to its row, which is what a caller passes back to
         // resume.
         if (pageIndex == this.pages.q() - 1 && page.F("rows@next") != null)
         {
           int position = columnIndexes.v();
           columnIndexes.v("rows@next", position);
           values.Add(page.F("rows@next"));
         }

         row.cn(columnIndexes);
         row.cS(values);
         output.fl();
       }
     }

   /// <summary>
   /// Handed a page, which must also be a yjx. While under the limit, it increments pageCount, tags
   /// rows@next as nextpage|pageCount when meta:nextpage is present, and keeps the yxE from L() for
   /// WriteRows; for example, a second page with a next link gets '...|2'.
   /// </summary>
   public void rU(yjV a)
     {
       if (limit <= 0 || pageCount < limit)
       {
         pageCount++;
         string nextPage = a.cm("meta:nextpage");
         if (!ytj.NX(nextPage))
         {
           a.Hz("rows@next", nextPage + "|" + pageCount);
         }

         yxE page = ((yjx) a).L();
         this.pages.Add(page);
       }
     }

   /// <summary>
   /// Passes the next-page value and the index where '$skiptoken=' starts in it to yqw.x, and the
   /// result becomes the skiptoken setting.
   /// </summary>
   private string ExtractSkipToken(string nextPage)
     {
       int start = nextPage.IndexOf("$skiptoken=");
       string token = yqw.x(nextPage, start);
       return token;
     }
   }
}
