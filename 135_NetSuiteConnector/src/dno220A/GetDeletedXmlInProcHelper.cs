/*
 * Returns the records deleted from a table, or runs a paged search, and emits one output row per
 * result. Yq picks the path from the rows@next token. No token starts a fresh GetDeleted run at
 * page 1, and a token beginning with GetDeleted resumes those pages. Any other token is used as a
 * search page number, tied to a search id kept in the state store under pageobj.
 * BuildDeletedFilter stores the filter XML in this.l, and RunGetDeleted or RunSearch then calls X
 * with this. Rows handed back through gc collect in dhu until ProcessRows walks them and passes
 * the next page token to the page provider.
 */
using System;
using System.Data.Common;

using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;

namespace dno220A
{
  internal class GetDeletedXmlInProcHelper : BMq, Wl, Gi
  {
    /// <summary>
    /// Kept from Yq so the private helpers can read input values and write rows without passing the
    /// input along.
    /// </summary>
    private UJv context;

    public string gS()
    {
      return "";
    }

    public void Yq(UJv input)
    {
      this.context = input;
      this.A(input);
      this.G();

      // Compared against 2015 to decide whether page indexes and scriptId criteria are sent.
      double version = BMq.jp(this.l);
      ypq table = CR.q((lM)input.JH("connection"), null, null, ((yRU)dhw.oN()).V(), true, true);
      string listName = "";
      string next = "";
      // When ap.Ic does not accept the table's supportgetdeleted value, the call returns with no
      // rows. A log line is written only when a log file is set and verbosity is above 1;
      // verbosity defaults to 1.
      if (!(ap.Ic(table.pm("supportgetdeleted"), true)))
      {
        string logFile = dhv.mc("logfile");
        int verbosity = (!ap.uW(dhv.mc("verbosity"))) ? ap.Iu(dhv.mc("verbosity"), 1) : 1;
        if (!(ap.uW(logFile)) && verbosity > 1)
        {
          TD.h(logFile).U(verbosity, "Unable to execute a GetDeleted query on the table " + table.K() + ". It is not supported by NetSuite.");
        }
        return;
      }
      listName = ap.Ia(table.pm("other:listname"), "");
      BRK filter = new BRK();
      filter.K(dhv);
      filter.X(dhw.o());
      filter.G(dhw.oN().pz().M(), CR.q(dhv, null, null, ((yRU)dhw.oN()).V(), true, true));
      filter.j(dhw.oN().pz().M(), CR.M(input, ((yRU)dhw.oN()).V()));
      next = input.Jt("rows@next");
      if (!(ap.uW(next)))
      {
        if (next.StartsWith("GetDeleted"))
        {
          string[] parts = ap.fy(next, true, '|');
          BuildDeletedFilter(filter, version, table, listName);
          // Longer tokens are read as GetDeleted|page|count followed by a remainder. For page 1 of
          // 3, nextRows becomes GetDeleted|2|3 plus the remainder. For page 2 of 3, only the
          // remainder is kept, with a leading separator dropped. The offset adds 2 for the
          // separators between the first three pieces.
          if (parts.Length > 2)
          {
            int page = ap.uI(parts[1]);
            int pageCount = ap.uI(parts[2]);
            if (page < pageCount)
            {
              if (page + 1 < pageCount)
              {
                nextRows = parts[0] + "|" + (page + 1) + "|" + parts[2] + UvU.K(next, parts[0].Length + parts[1].Length + parts[2].Length + 2);
              }
              else
              {
                nextRows = UvU.K(next, parts[0].Length + parts[1].Length + parts[2].Length + 2);
                if (nextRows.StartsWith("|"))
                {
                  nextRows = UvU.K(nextRows, 1);
                }
              }
              RunGetDeleted(version, parts[1], listName);
            }
          }
          else
          {
            // The short GetDeleted|N form written by ProcessRows runs page N directly.
            RunGetDeleted(version, parts[1], listName);
          }
        }
        else
        {
          string searchId = "";
          string pageIndex = next;
          yXN store = (yXN)input.JH("statestore");
          BiT pageObject = (BiT)(object)store.tl("pageobj");
          // A stored page object supplies the search id, and a stored object without one ends the
          // call with no rows. With no stored object, searchId stays empty and RunSearch builds a
          // new query.
          if (pageObject != null)
          {
            searchId = pageObject.R;
            if (ap.uW(searchId))
            {
              return;
            }
          }
          RunSearch(filter, table, searchId, pageIndex, listName);
        }
      }
      else
      {
        yXN store = (yXN)input.JH("statestore");
        // A fresh request first passes pageobj to store.tx, then starts GetDeleted at page 1.
        store.tx("pageobj");

        BuildDeletedFilter(filter, version, table, listName);
        RunGetDeleted(version, "1", listName);
      }
    }

    /// <summary>
    /// Rejects GetList-based custom tables before any XML is written. Otherwise it stores the
    /// getDeletedFilter XML under the filter key of this.l.
    /// </summary>
    private void BuildDeletedFilter(BRK filter, double version, ypq table, string listName)
    {
      bool isCustomTable = ap.Ic(table.pm("other:iscustomtable"), false);
      if ("GetList".Equals(table.pm("other:searchname")) && isCustomTable)
      {
        string code = "GetDeleted";
        string message = "Unable to get deleted results for {0}.";
        object[] args = new object[1];
        args[0] = context.Jt("tablename");
        throw BiU.A(code, message, args);
      }

      // The from/to pair picks the operator. Both set gives within with two search values, only
      // from gives onOrAfter, and only to gives onOrBefore. Neither set leaves the date criterion
      // out.
      string from = filter.K();
      string to = filter.h();
      Uvf xml = new Uvf();
      xml.cw("      <getDeletedFilter>\r\n");
      if (!(ap.uW(from)))
      {
        string op = "onOrAfter";
        if (!(ap.uW(to)))
        {
          op = "within";
        }

        xml.cw(string.Format("        <deletedDate operator=\"{0}\" xmlns=\"urn:core_{1}.platform.webservices.netsuite.com\">\r\n", op, BMq.ji(dhv)));
        xml.cw(string.Format("          <searchValue>{0}</searchValue>\r\n", from));
        if (!(ap.uW(to)))
        {
          xml.cw(string.Format("          <searchValue2>{0}</searchValue2>\r\n", to));
        }

        xml.cw("        </deletedDate>\r\n");
      }
      else
      {
        if (!(ap.uW(to)))
        {
          string op = "onOrBefore";
          xml.cw(string.Format("        <deletedDate platformCore:operator=\"{0}\" xmlns=\"urn:core_{1}.platform.webservices.netsuite.com\">\r\n", op, BMq.ji(dhv)));
          xml.cw(string.Format("          <searchValue>{0}</searchValue>\r\n", to));
          xml.cw("        </deletedDate>\r\n");
        }
      }

      // Custom tables are filtered by the customRecord type. They are narrowed by scriptId only
      // from version 2015 on, and only when the table has a script id.
      if (isCustomTable)
      {
        xml.cw(string.Format("        <type platformCore:operator=\"anyOf\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">\r\n           <searchValue>customRecord</searchValue>\r\n        </type>\r\n", BMq.ji(dhv)));

        if (version >= 2015 && !(ap.uW(table.pm("other:scriptid"))))
        {
          xml.cw(string.Format("        <scriptId platformCore:operator=\"is\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">{1}</scriptId>\r\n", BMq.ji(dhv), table.pm("other:scriptid")));
        }
      }
      else
      {
        // For other tables, the search value comes from the table name. When the name contains an
        // underscore followed by listName, that position is passed to UvU.C, and the first
        // character then goes through ToLower.
        string recordType = table.K();
        if (!(ap.uW(listName)))
        {
          if (recordType.IndexOf("_" + listName) > -1)
          {
            recordType = UvU.C(recordType, 0, recordType.IndexOf("_" + listName));
          }
        }

        recordType = UvU.C(recordType, 0, 1).ToLower() + UvU.K(recordType, 1);
        xml.cw(string.Format("        <type operator=\"anyOf\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">\r\n          <searchValue>{1}</searchValue>\r\n        </type>\r\n", BMq.ji(dhv), recordType));
      }
      xml.cw("      </getDeletedFilter>\r\n");

      this.l.tg("filter", xml.ToString());
    }

    /// <summary>
    /// Setting operation steers ProcessRows onto the GetDeleted paging path. Below version 2015 no
    /// page index is sent, and an empty index is sent as 1. dhu is cleared before X so earlier rows
    /// are not processed twice.
    /// </summary>
    private void RunGetDeleted(double version, string pageIndex, string listName)
    {
      operation = "GetDeleted";
      if (version >= 2015)
      {
        if (ap.uW(pageIndex))
        {
          this.l.tg("pageindex", "1");
        }
        else
        {
          this.l.tg("pageindex", pageIndex);
        }
      }

      dhu.Clear();
      this.X(new BiD(), context, this.l, this);
      ProcessRows(listName, pageIndex);
    }

    private void RunSearch(BRK filter, ypq table, string searchId, string pageIndex, string listName)
    {
      operation = "Search";
      this.l.tg("bodyfieldsonly", "true");

      if (!(ap.uW(dhv.mc(Biy.s))))
      {
        this.l.tg("pagesize", dhv.mc(Biy.s));
      }
      else
      {
        this.l.tg("pagesize", "25");
      }
      // A query is built only without a search id. It asks for internalId alone. For
      // TransactionSearchAdvanced or ItemSearchAdvanced with a search type set, the namespace
      // switches to the sales or accounting one for the same service version.
      if (ap.uW(searchId))
      {
        string namespaceUri = ap.Ia(table.pm("other:namespaceuri"), "");
        filter.r(dhw.o());
        string query = "";
        string serviceVersion = BMq.ji(dhv);
        string searchName = ap.Ia(table.pm("other:searchname"), "");

        string criteria = filter.y();
        string columns = "<platformSearch:columns><platformSearch:basic><platformCommon:internalId/></platformSearch:basic></platformSearch:columns>";
        if (!(ap.uW(searchName)))
        {
          if (searchName.Equals("TransactionSearchAdvanced") && !ap.uW(table.pm("other:searchtype")))
          {
            namespaceUri = string.Format("urn:sales_{0}.transactions.webservices.netsuite.com", serviceVersion);
          }

          if (searchName.Equals("ItemSearchAdvanced") && !ap.uW(table.pm("other:searchtype")))
          {
            namespaceUri = string.Format("urn:accounting_{0}.lists.webservices.netsuite.com", serviceVersion);
          }
        }
        query = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\">\r\n{3}{4}  </searchRecord>\r\n</search>";
        query = string.Format(query, serviceVersion, namespaceUri, searchName, criteria, columns);
        this.l.tg("query", query);
      }

      this.l.tg("searchid", searchId);
      this.l.tg("pageindex", pageIndex);

      // Rows are cleared only when continuing an existing search. Page 1 goes through Bia with the
      // input, and later pages go through BiE with this.q.
      if (!ap.uW(searchId))
      {
        dhu.Clear();
      }

      if (pageIndex.Equals("1"))
      {
        this.X(new Bia(), context, this.l, this);
      }
      else
      {
        this.X(new BiE(), this.q, this.l, this);
      }
      ProcessRows(listName, pageIndex);
    }

    /// <summary>
    /// The next page token is decided on the first row. For GetDeleted, totalpages 3 on page 1
    /// gives GetDeleted|2. On the last page, or when no rows came back and a list name is set, the
    /// token is 1. For searches, the first page stores the search id and page count under pageobj,
    /// and a page index of 0 counts as 1, so 4 pages on page 1 gives 2.
    /// </summary>
    private void ProcessRows(string listName, string pageIndex)
    {
      bool isGetDeleted = operation.Equals("GetDeleted");
      UGq sharedKeyIndex = (UGq)context.JH("sharedkeyindex");
      yyC pageProvider = (yyC)context.JH("pageprovider");
      int currentPage, rowIndex, totalPages;
      UHE row;
      string internalId;
      yXN store;
      BiT pageObject;
      if (dhu.E() == 0 && !ap.uW(listName) && isGetDeleted)
      {
        pageProvider.lu("1");
      }
      currentPage = ap.Iu(pageIndex, 0);
      rowIndex = 0;
      while (rowIndex < dhu.E())
      {
        row = dhu.K(rowIndex);
        if (!context.cz().Ft() && sharedKeyIndex != null)
        {
          context.cz().ck(true);
          context.cz().cl(sharedKeyIndex);
        }
        // The first of three row keys that ap.uW does not flag wins. If none is usable, InternalId
        // and deleteby are not set for this row.
        internalId = row.JD("searchrow_internalid");
        if (ap.uW(internalId))
        {
          internalId = row.JD("record_internalid");
        }
        if (ap.uW(internalId))
        {
          internalId = row.JD("internalid_searchvalue_internalid");
        }
        if (!ap.uW(internalId))
        {
          context.ne("InternalId", internalId);
          context.ne("deleteby", "InternalId");
        }
        if (rowIndex == 0 && isGetDeleted)
        {
          totalPages = ap.Iu(row.JD("totalpages"), 0);
          if (totalPages > currentPage)
          {
            pageProvider.lu("GetDeleted|" + (currentPage + 1));
          }
          else
          {
            if (!ap.uW(listName))
            {
              pageProvider.lu("1");
            }
          }
        }
        else
        {
          if (rowIndex == 0)
          {
            store = (yXN)context.JH("statestore");
            pageObject = (BiT)(object)store.tl("pageobj");
            if (pageObject == null)
            {
              totalPages = ap.Iu(row.JD("totalpages"), 0);
              pageObject = new BiT();
              pageObject.R = row.JD("searchid");
              pageObject.dls = totalPages;
              store.mu("pageobj", pageObject);
              if (currentPage == 0)
              {
                currentPage++;
              }
              if (totalPages > currentPage)
              {
                pageProvider.lu((currentPage + 1).ToString());
              }
            }
            else if (pageObject.dls > currentPage)
            {
              pageProvider.lu((currentPage + 1).ToString());
            }
          }
        }
        context.Fx();
        rowIndex++;
      }
    }

    /// <summary>
    /// Called back with result rows while X runs. Rows are only collected here and are processed
    /// afterwards.
    /// </summary>
    public void gc(UHE row)
    {
      dhu.Add(row);
    }

    private string nextRows = null;

    private string operation = "";

    public GetDeletedXmlInProcHelper ()
    {
    }

  }
}
