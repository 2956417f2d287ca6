/*
 * Retrieves deleted records for one table in pages. If the table's "supportgetdeleted" value is
 * not true, FE only logs and sends nothing. Otherwise the "rows@next" token picks one of three
 * paths. An empty token starts a GetDeleted run at page "1". A "GetDeleted" prefix continues that
 * run. Any other value becomes a search page index through setRecID. The first two paths use the
 * filter-building addToState and then the request-sending addToState. All paths end in the row
 * loop addToState, which reads the rows GT appended to C and passes the next page token to the
 * page provider. The fields p and localAction must be set before that loop runs.
 */
using System;
using System.Data.SqlTypes;

namespace dno230Y
{
    /// <summary>
    /// Handler class for retrieving deleted records.
    /// </summary>
    internal class qJe : qmf , Vc, Aey
    {
    /// <summary>
    /// Saved by FE so that every helper can reach the context, which means FE must run before any
    /// of them.
    /// </summary>
    private hKf p;
    private string nextPageToken = null;
    /// <summary>
    /// Set to "GetDeleted" or "Search" by the path that sends the request. The row loop then reads
    /// it to decide how the next page token is formed.
    /// </summary>
    private string localAction = "";

    public string GD()
    {
        string result = "";
        return result;
    }

    /// <summary>
    /// Default handler for this logical operation.
    /// </summary>
    /// <Param name="p">The operation context.</Param>
    public void FE(hKf p)
    {
      this.p = p;
      J(p);
      this.H();
      double version = qmf.nx(dhh);
      hem table = yX.s((cq)p.jU("connection"), (string)null, (string)null, Y.ty().Y(), true, true);
      // Without GetDeleted support no request is made. The case is only logged, and only when a
      // log file is configured and verbosity exceeds 1.
      if(!wn.ee(table.hL("supportgetdeleted"), true))
      { 
        string source = N.oG("logfile");
        // If wn.sT accepts the verbosity setting, 1 is used, so an unset verbosity never produces
        // the message below.
        int verbosity = (wn.sT(N.oG("verbosity"))) ? 1 : wn.s(N.oG("verbosity"), 1);
        if(!(wn.sT(source)) && verbosity > 1)
        {
          oZ.e(source).g(verbosity, "Unable to execute a GetDeleted query on the table " + table.u() + ". It is not supported by NetSuite.");
        }
      }
      else
      {
        string otherlist = wn.eu(table.hL("other:listname"), "");      
        qJR query = new qJR();
        query.Y(N);
        query.l(Y.k());  
        query.u(Y.ty().hV().O(), yX.s((cq)N, (string)null, (string)null, Y.ty().Y(), true, true));
        query.s(Y.ty().hV().O(), yX.n(p, Y.ty().Y())); 

        // An empty token starts a new run, a "GetDeleted" prefix continues one, and any other text
        // is passed to setRecID as the search page index.
        string nextPage = p.wm("rows@next");
        if (!(wn.sT(nextPage))) 
        {
          if(nextPage.StartsWith("GetDeleted"))
          {
            // Splitting "GetDeleted|2|5" on '|' gives the three fields "GetDeleted", "2" and "5".
            // A two-field token such as "GetDeleted|3", which the row loop produces, takes the
            // shorter branch below.
            string[] tokens = wn.tU(nextPage, true, '|');
            addToState(query, version, table, otherlist);
            if (tokens.Length > 2) 
            {
              int pageIndex = wn.sV(tokens[1]);
              int totalPages = wn.sV(tokens[2]);
              if(pageIndex < totalPages) 
              {
                // With pageIndex 2 and totalPages 5, the result is "GetDeleted|3|5" followed by
                // the text that qqw.t returns. The offset adds 2 to the three field lengths to
                // count the two separators.
                if(pageIndex+1 < totalPages)
                  nextPageToken = tokens[0]+"|"+(pageIndex+1)+"|"+tokens[2]+qqw.t(nextPage, (tokens[0].Length +  tokens[1].Length + tokens[2].Length + 2));
                else
                {
                  nextPageToken = qqw.t(nextPage, (tokens[0].Length +  tokens[1].Length + tokens[2].Length + 2));
                  if (nextPageToken.StartsWith("|"))
                    nextPageToken = qqw.t(nextPageToken, 1);
                }
                addToState(version, tokens[1], otherlist);
              }  
            }
            else
              addToState(version, tokens[1], otherlist);
          }
          else
          {
            string searchId="";
            string nextUrlCheck = nextPage;
            AXZ currentStateStore = (AXZ)p.jU("statestore");
            qyJ recIDToCheck = (qyJ)currentStateStore.NR("pageobj");
            // If the state store holds a "pageobj" whose search id wn.sT does not accept, FE
            // returns here without sending a request.
            if (recIDToCheck != null) 
            {
              searchId = recIDToCheck.c;
              if (!wn.sT(searchId)) 
              { 
                return;
              }
            }
            this.setRecID(query, table, searchId, nextUrlCheck, otherlist);
          }
        }
        else
        {
          AXZ currentStateStore = (AXZ)p.jU("statestore");
          // A new run calls Nz on "pageobj", so the row loop of this run does not read a search
          // state from an earlier run.
          currentStateStore.Nz("pageobj");

          // The filter is placed in dhh first, because the next overload passes dhh to the request
          // it starts.
          addToState(query, version, table, otherlist);
          addToState(version, "1", otherlist);
        }
        
      }//else
    }

    private void addToState(qJR query, double version, hem table, string otherlist)
    {
      bool iscuststdrecord = wn.ee(table.hL("other:iscustomtable"), false);
      
      // Custom tables whose search name is "GetList" are rejected before any filter is built.
      if(iscuststdrecord && "GetList".Equals(table.hL("other:searchname")))
      {
        throw qyc.X("GetDeleted", "Unable to get deleted results for {0}.", new object[] {p.wm("tablename")});
      }
      string sdate=query.d();
      string edate=query.n();      
      qqX deletedInfo = new qqX();
      deletedInfo.yi("      <getDeletedFilter>\r\n");
      String occurrence = "onOrAfter";
      // The dates choose the operator. Both dates give "within" with two search values, and only a
      // start date gives "onOrAfter". Only an end date gives "onOrBefore". Neither date writes no
      // deletedDate element.
      if (!(wn.sT(sdate))) 
      {
        if (!(wn.sT(edate))) 
        {
          occurrence = "within";
        }        
        deletedInfo.yi(string.Format("        <deletedDate operator=\"{0}\" xmlns=\"urn:core_{1}.platform.webservices.netsuite.com\">\r\n", occurrence, qmf.nG(N)));
        deletedInfo.yi(string.Format("          <searchValue>{0}</searchValue>\r\n", sdate));        
        if (!(wn.sT(edate))) 
        {
          deletedInfo.yi(string.Format("          <searchValue2>{0}</searchValue2>\r\n", edate));
        }
        deletedInfo.yi("        </deletedDate>\r\n");
      } 
      else 
      {
        if (!(wn.sT(edate))) 
        {
          occurrence = "onOrBefore";
          deletedInfo.yi(string.Format("        <deletedDate platformCore:operator=\"{0}\" xmlns=\"urn:core_{1}.platform.webservices.netsuite.com\">\r\n", occurrence, qmf.nG(N)));
          deletedInfo.yi(string.Format("          <searchValue>{0}</searchValue>\r\n", edate));
          deletedInfo.yi("        </deletedDate>\r\n");
        }
      }

      // Custom records are matched by the type customRecord. From version 2015 on, they are also
      // matched by scriptId when the table stores a scriptid.
      if(iscuststdrecord)
      {
        deletedInfo.yi(string.Format("        <type platformCore:operator=\"anyOf\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">\r\n           <searchValue>customRecord</searchValue>\r\n        </type>\r\n", qmf.nG(N)));
        if(version >= 2015 && !wn.sT(table.hL("other:scriptid")))
          deletedInfo.yi(string.Format("        <scriptId platformCore:operator=\"is\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">{1}</scriptId>\r\n", qmf.nG(N), table.hL("other:scriptid")));
      }
      else
      {
        string recordtype = table.u();
        // The "_" + listname part of the table name is cut off only when a listname is set and
        // that text occurs in the name. The first character is then lowered.
        if(!(wn.sT(otherlist)) && (recordtype.IndexOf("_"+otherlist)>-1))
        {
          recordtype = qqw.W(recordtype, 0, recordtype.IndexOf("_"+otherlist));
        }
        recordtype = qqw.W(recordtype, 0, 1).ToLower() + qqw.t(recordtype, 1);
        deletedInfo.yi(string.Format("        <type operator=\"anyOf\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">\r\n          <searchValue>{1}</searchValue>\r\n        </type>\r\n", qmf.nG(N), recordtype)); 
      }

      deletedInfo.yi("      </getDeletedFilter>\r\n");  
      // The finished XML fragment is stored under "filter" in dhh for the GetDeleted request.
      dhh.PP("filter", deletedInfo.ToString()) ; 
    }

    private void addToState(double version, string pindex, string otherlist)
    {   
      localAction = "GetDeleted";
      // A page index is passed only from version 2015 on, and an index that wn.sT accepts becomes
      // "1".
      if(version >= 2015) 
      {
        if (wn.sT(pindex)) 
          dhh.PP("pageindex", "1");
        else
          dhh.PP("pageindex", pindex);
      }

      // GT appends received rows to C and the row loop reads all of C, so C.Clear runs before d.
      C.Clear();
      d(new qyL(), p, dhh, this);  
      addToState(otherlist, pindex);
    }

    private void setRecID(qJR query, hem table, string searchId, string nextUrlCheck, string otherlist)
    {
      // The search path always asks for body fields only. The page size comes from the qyP.j
      // setting, or 25 when that setting is empty.
      localAction = "Search";           
      dhh.PP("bodyfieldsonly", "true");   
      if (!wn.sT(N.oG(qyP.j))) 
        dhh.PP("pagesize", N.oG(qyP.j)) ;
      else 
        dhh.PP("pagesize", "" + 25) ;
      // The search XML is built only when no search id is held. With an id, only "searchid" and
      // "pageindex" go into dhh.
      if (wn.sT(searchId)) 
      {
        string searchNamespace = wn.eu(table.hL("other:namespaceuri"), "");
        query.g(Y.k());
        string searchType = "";
        string messageVersion = qmf.nG(N);
        string searchName = wn.eu(table.hL("other:searchname"), "");
        string columns = query.v();
        string advancedColumn = "<platformSearch:columns><platformSearch:basic><platformCommon:internalId/></platformSearch:basic></platformSearch:columns>";
        if(!(wn.sT(searchName)))
        {
          // Advanced transaction or item searches that have a searchtype switch to a fixed
          // namespace built with the message version.
          if(searchName.Equals("TransactionSearchAdvanced") && !(wn.sT(table.hL("other:searchtype"))))
          {
            searchNamespace = String.Format("urn:sales_{0}.transactions.webservices.netsuite.com", messageVersion);
          }
          else if(searchName.Equals("ItemSearchAdvanced") && !(wn.sT(table.hL("other:searchtype"))))
          {
            searchNamespace = String.Format("urn:accounting_{0}.lists.webservices.netsuite.com", messageVersion);
          }
        }
        
        // The placeholders are, in order, the message version, the namespace, the search name, the
        // columns from query.v and a fixed basic internalId column.
        searchType = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\">\r\n{3}{4}  </searchRecord>\r\n</search>";
        searchType = String.Format(searchType, messageVersion, searchNamespace, searchName, columns, advancedColumn);        

        dhh.PP("query", searchType);
      }
      dhh.PP("searchid", searchId); 
      dhh.PP("pageindex", nextUrlCheck);
       
      if (!(wn.sT(searchId))) 
        C.Clear();
      
      // Page "1" is sent with qyy on p, and every other page is sent with qyI on this.c.
      if (nextUrlCheck.Equals("1"))
      {
        d(new qyy(), p, dhh, this);
      }
      else 
      {
        d(new qyI(), this.c, dhh, this);         
      }
      addToState(otherlist, nextUrlCheck);    
    }

    /// <summary>
    /// Walks the buffered rows and passes each row's internal id to p with deleteby "InternalId".
    /// Only the first row sets the next page token.
    /// </summary>
    private void addToState(string otherlist, string pindex) 
    {
      bool isGetDeleted = localAction.Equals("GetDeleted");      
      qqe keyIndex = (qqe) p.jU("sharedkeyindex");
      Aty pageProvider = (Aty) p.jU("pageprovider");
      // A GetDeleted page with no rows for a table that has a listname still gets the next token
      // "1".
      if(C.C()==0 && !(wn.sT(otherlist)) && isGetDeleted)
      {
        pageProvider.ic("1");
      }
      int currPage = wn.s(pindex, 0);
      for(int i=0;i < C.C();i++) 
      {
        qeR item = C.f(i);
        if(!(p.yQ().yT()) && keyIndex!=null) 
        {
          p.yQ().jD(true);
          p.yQ().jw(keyIndex);
        }
        // The id is taken from the first of three fields that wn.sT does not accept:
        // searchrow_internalid, then record_internalid, then internalid_searchvalue_internalid. A
        // row with none of them gets no InternalId.
        string tempid = item.jQ("searchrow_internalid");
        if (wn.sT(tempid))
          tempid = item.jQ("record_internalid");
        if (wn.sT(tempid))
          tempid = item.jQ("internalid_searchvalue_internalid");
        if(!(wn.sT(tempid)))
        {
          p.NB("InternalId", tempid);
          p.NB("deleteby", "InternalId");
        }
        // For GetDeleted, row 0 decides the next token. With totalpages 3 on page 1 the token is
        // "GetDeleted|2". On page 3 the token is "1" if a listname is set, and otherwise no token
        // is given.
        if(i == 0 && isGetDeleted)
        {
          int ptotal = wn.s(item.jQ("totalpages"),0);
          if(ptotal > currPage)
          {
            pageProvider.ic("GetDeleted" + "|" + (currPage+1));
          }else if(!(wn.sT(otherlist)))
          {
            pageProvider.ic("1");
          }
        }
        else if (i == 0)
        {
          AXZ currentStateStore = (AXZ)p.jU("statestore");
          qyJ recIDToCheck = (qyJ)currentStateStore.NR("pageobj");
        
          // The first search page stores the searchid and totalpages in "pageobj". Page 0 counts
          // as 1, so 4 total pages give the next token "2". Later pages compare against the stored
          // total.
          if (recIDToCheck == null)
          {
            int ptotal = wn.s(item.jQ("totalpages"),0);
            recIDToCheck = new qyJ();
            recIDToCheck.c = item.jQ("searchid");
            recIDToCheck.g = ptotal;
            currentStateStore.oy("pageobj", recIDToCheck);

            if (currPage == 0)
              currPage = currPage + 1;
            if(ptotal > currPage)
            {
              pageProvider.ic(Convert.ToString(currPage+1));
            }

          }
          else if(recIDToCheck.g > currPage)
          {
            pageProvider.ic(Convert.ToString(currPage+1));
          }
        }

        // Called once per row, after that row's InternalId and deleteby values.
        p.yK();      
      }//for      
    }

    ///<summary>
    /// Adds a row received from the service to the buffered rows.
    ///</summary>
    ///<Param name="rowInfo">The received row.</param>
    public void GT(qeR rowInfo)
    {
      C.Add(rowInfo);
    }
  }//Handler class
}
