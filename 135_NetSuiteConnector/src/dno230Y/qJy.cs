/*
 * Runs a select query against the web service's search and list operations and turns each response
 * record into output rows. FE checks the query kind, builds or reloads the selection object kept
 * in the state store under "selectitem", decides whether a row limit may be pushed down, and hands
 * over to T. T resolves table metadata, builds per-table column and custom-field maps (cached on
 * the selection state so later pages reuse them), passes request settings to dhh.PP by name, picks
 * one of four operation types and calls d with this instance. GT takes one response record at a
 * time, records paging state once, and routes the record to a row emitter, which fills currentRow
 * through SetColumnValue and finishes it with EndRow. The instance fields carry state from one
 * response to the next, so the emitters' choices depend on the order in which responses reach GT.
 */
using System;
using dno230Y;
namespace dno230Y {
  /// <summary>
  /// The fields at the end of the class keep per-query state: the maps and flags set up by T and
  /// the row bookkeeping that GT updates after each response.
  /// </summary>
  internal class qJy: qmf, Vc, Aey {
    /// <summary>
    /// Returns an empty string on every call.
    /// </summary>
    public string GD() {
      string result= "";
      return result;
    }
    /// <summary>
    /// Entry point for one query. It accepts only queries whose l() equals 1 and reuses the
    /// selection cached in the state store, so a later page of the same query skips the set-up work
    /// below.
    /// </summary>
    public void FE(hKf context) {
      qmf.n(context);
      Auq query= (Auq)context.jU("query");
      // Any other query kind is rejected with a "500" error that includes query.O() in its
      // message.
      if(query.l()!=(AyG)1) {
        throw qyc.X("500", "Unsupported request: {0}.", (object)query.O());
      }
      uo connection= (uo)context.jU("connection");
      qJR selection= null;
      Afh stateStore= (Afh)context.jU("statestore");
      // Assigns the field, not a local. A null result means this is the first call for the query,
      // and the else branch builds and stores a new selection.
      selectState= (qJV)stateStore.NR("selectitem");
      if(selectState!=null) {
        selection=selectState.x;
      }
      else {
        // The selection gets the main table's metadata and a second value from yX.n, both keyed by
        // the main alias. When hR() is true, every join gets the same two calls under its own
        // alias.
        selectState=new qJV();
        selection=selectState.x=new qJR();
        if(query.b().hR()) {
          selection.u(query.b().hV().O(), yX.s((cq)context.jU("connection"), null, null, query.b().Y(), true, true));
          selection.s(query.b().hV().O(), yX.n(context, query.b().Y()));
          using(ARK<AJD> joins= query.b().Bc().a()) {
            while(joins.MoveNext()) {
              AJD join= joins.Current;
              selection.u(join.u().O(), yX.s((cq)context.jU("connection"), null, null, join.W(), true, true));
              selection.s(join.u().O(), yX.n(context, join.W()));
            }
          }
        }
        else {
          selection.u(query.b().hV().O(), yX.s((cq)context.jU("connection"), null, null, query.b().Y(), true, true));
          selection.s(query.b().hV().O(), yX.n(context, query.b().Y()));
        }
        selection.Y(connection);
        selection.g(query.b());
        stateStore.oy("selectitem", selectState);
      }
      // Recomputed on every call, so the count target columns track query.k() even when the
      // selection came from the state store.
      countColumns=yX.r("count", query.k());
      int limit= query.b().p();
      // A positive limit is kept only when selection.f accepts it. If f returns qan.e or throws,
      // the limit becomes 0; for example, a limit of 10 with a throwing f reaches T as 0.
      if(limit>0) {
        bool dropLimit= false;
        try {
          hen limitType= selection.f(query.b());
          if(limitType==(hen)qan.e) {
            dropLimit=true;
          }
        }catch(System.Exception) {
          dropLimit=true;
        }
        if(dropLimit) {
          limit=0;
        }
      }
      // Mode 0 and exactAggregates false are fixed here. The "rows@next" value becomes nextPage
      // and decides whether T starts a new search or asks for a later page.
      T(context, query.k().Y(), limit, query.b().hR(), selection, 0, query.k().hV().O(), context.wm("rows@next"), false);
    }
    /// <summary>
    /// Prepares and sends one request. mode 0 sends each finished row to c.yK(); any other value
    /// buffers rows for W(). When nextPage is set, only paging parameters are sent and the search
    /// description is skipped.
    /// </summary>
    public void T(hKf context, string table, int limit, bool isJoin, qJR selection, int mode, string alias, string nextPage, bool exactAggregates) {
      J(context);
      pageProvider=(Aty)context.jU("pageprovider");
      AXZ stateStore= (AXZ)context.jU("statestore");
      // Null until SavePageState stores a page object after the first response that carries a
      // searchid.
      pageState= (qyJ)stateStore.NR("pageobj");
      if(exactAggregates) {
        dhh.PP("pushexactnetsuiteaggregates", "true");
      }
      H();
      tableAlias=alias;
      // selectedColumns keeps its empty initial map when selectState is null. In that case
      // SetColumnValue writes a column only through selectAll or force.
      if(selectState!=null) {
        selectedColumns=selection.Y();
      }
      selectAll=selection.s();

      bufferMode=mode;
      string searchXml= "";
      // schemaYear keeps its 2013 default unless the version string has at least four characters.
      // Then wn.sV applied to qqw.W(schemaVersion, 0, 4) replaces it.
      schemaVersion= qmf.nG(base.N);
      if(schemaVersion.Length>=4) {
        schemaYear=wn.sV(qqw.W(schemaVersion, 0, 4));
      }
      bool skipChildCustomFields= base.N.iA(qyP.dkx, false);
      dateSetting=base.N.oG(qyP.aP);
      listName="";
      // The metadata is fetched again on every call. selectState.Q is set on the first call with a
      // selection state, and later calls only test it, without reusing the stored value.
      if(selectState!=null&&selectState.Q!=null) {
        tableInfo=yX.s((cq)context.jU("connection"), null, null, table, true, true);
      }
      else if(selectState!=null) {
        tableInfo=selectState.Q=yX.s((cq)context.jU("connection"), null, null, table, true, true);
      }
      else {
        tableInfo=yX.s((cq)context.jU("connection"), null, null, table, true, true);
      }
      if(!isJoin&&!wn.sT(tableInfo.hL("other:listname"))) {
        limit=0;
      }
      // From here on, table and tableName hold the name resolved from the metadata, not the name
      // passed in by the caller.
      table=tableName=tableInfo.u();
      if(tableInfo.I()) {
        throw qyc.X("500", "The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.", (object)table);
      }
      // Custom tables change the record type, the operation choice and the baseRef form used
      // below, and they decide GT's dispatch.
      isCustomTable=wn.ee(tableInfo.hL("other:iscustomtable"), false);
      bool listAndRetrieve= false;
      if(!wn.sT(base.N.oG(qyP.dks))) {
        string searchMode= base.N.oG(qyP.dks);
        if(qqw.f(searchMode, "ListAndRetrieve")) {
          listAndRetrieve=true;
        }
      }
      AZb[] columns= null;
      // The table's column metadata is cached on selectState.j, so later pages of the same query
      // reuse the array and skip the yX.f call.
      if(selectState==null) {
        columns=yX.f(context, table);
      }
      else if(selectState.j==null) {
        columns=selectState.j=yX.f(context, table);
      }
      else {
        columns=selectState.j;
      }
      joinSpecs=new string[0];
      if(isJoin) {
        // Join tables and their field maps are built once and then kept on selectState, so later
        // pages reuse the same objects; the join specs are read again on every call.
        if(selectState!=null&&selectState.f!=null) {
          joinSpecs=selection.u();
          joinTables=selectState.f;
          customFieldMaps=selectState.V;
          columnMaps=selectState.A;
        }
        else {
          // Each join spec has the form "table=alias" and is split at its first '='. For example,
          // "Customer=C" gives join table "Customer" and alias "C".
          joinSpecs=selection.u();
          joinTables=new AXI<qJI>();
          for(int index= 0;index<joinSpecs.Length;index++) {
            // Passes the field c rather than the context parameter to CreateJoinTable.
            joinTables.Add(CreateJoinTable(c, joinSpecs[index].Substring(0, joinSpecs[index].IndexOf('=')), joinSpecs[index].Substring(joinSpecs[index].IndexOf('=')+1)));
          }
          for(int index= 0;index<joinSpecs.Length;index++) {
            hXJ<string, qJL> customMap= new hXJ<string, qJL>();
            hXJ<string, qJL> columnMap= new hXJ<string, qJL>();
            string joinTable= joinSpecs[index].Substring(0, joinSpecs[index].IndexOf('='));
            // Passes the join table to dhh.PP under "query:table" before that join's columns are
            // loaded on the next line.
            dhh.PP("query:table", joinTable);
            AZb[] joinColumns= yX.f(context, base.Y.k().Qc(joinTable).v());
            MapCustomFields(joinColumns, customMap);
            // Join maps are keyed by the lower-cased join table name (the text before '=').
            // CopyFields later looks them up with join.U, which holds that same name.
            customFieldMaps.H(joinTable.ToLower(), customMap);
            MapColumns(joinColumns, columnMap);
            columnMaps.H(joinTable.ToLower(), columnMap);
            if(selectState!=null) {
              selectState.f=joinTables;
              selectState.V=customFieldMaps;
            }
          }
          // Runs outside the null check inside the loop, so this branch needs a non-null
          // selectState, as it has when T is reached from FE.
          selectState.A=columnMaps;
          dhh.PP("isjoin", "true");
        }
      }
      else {
        // Without joins, both maps are keyed by the lower-cased alias. SetColumnValue and
        // CopyCustomFields look them up under that key.
        if(selectState!=null&&selectState.V!=null) {
          customFieldMaps=selectState.V;
          columnMaps=selectState.A;
        }
        else {
          hXJ<string, qJL> customMap= new hXJ<string, qJL>();
          hXJ<string, qJL> columnMap= new hXJ<string, qJL>();
          MapCustomFields(columns, customMap);
          customFieldMaps.H(alias.ToLower(), customMap);
          MapColumns(columns, columnMap);
          columnMaps.H(alias.ToLower(), columnMap);
          if(selectState!=null) {
            selectState.V=customFieldMaps;
            selectState.A=columnMaps;
          }
        }
      }
      dhh.PP("limit", "" + limit);
      if(!wn.sT(base.N.oG(qyP.j))) {
        dhh.PP("pagesize", base.N.oG(qyP.j));
      }
      else if(listAndRetrieve||!wn.sT(tableInfo.hL("other:listname"))) {
        dhh.PP("pagesize", "" + 25);
      }
      else {
        dhh.PP("pagesize", "" + 1000);
      }
      if(!wn.sT(tableInfo.hL("other:listname"))) {
        listName=tableInfo.hL("other:listname");
        listAndRetrieve=true;
        // For a list name containing '_', wn.cf is applied with "_" and the first of its parts
        // becomes listName. "secondlevelchildtable" is then passed to dhh.PP as "True".
        string[] listParts= wn.cf(listName, "_");
        if(listParts.Length>1) {
          listName=listParts[0];
          dhh.PP("secondlevelchildtable", "" + true);
        }
        dhh.PP("pushOnList", listName);
      }
      string listNames= "";
      // The names of the table's aggregate columns are sent only in ListAndRetrieve mode.
      // Otherwise "listnames" receives an empty string.
      if(listAndRetrieve) {
        listNames=GetListNames(listName, skipChildCustomFields, columns);
      }
      dhh.PP("listnames", listNames);
      // countMode decides the output shape. "CountOnly" gives one row with the total,
      // "InlineCount" adds the total to every row, and any other value gives plain rows.
      countMode=selection.q();
      if(countMode.Equals("CountOnly")) {
        dhh.PP("pagesize", "10");
      }
      bool recordMissing= false;
      // A later page only resumes the stored search: the searchid from pageState and the page
      // index go to FetchNextPage. No criteria, namespace or operation choice is built.
      if(!wn.sT(nextPage)) {
        string searchId= pageState.c;
        string pageIndex= nextPage;
        FetchNextPage(searchId, pageIndex);
      }
      else {
        if(listAndRetrieve&&!countMode.Equals("CountOnly")) {
          dhh.PP("bodyfieldsonly", "false");
        }
        Vc operation= new qyy();
        string searchName= wn.eu(tableInfo.hL("other:searchname"), "");
        // A table whose name ends with "_" plus the list name also passes "bodyfieldsonly" as
        // "false".
        if(!wn.sT(listName)&&table.EndsWith("_"+listName)) {
          dhh.PP("bodyfieldsonly", "false");
        }
        string recordType= table;
        string namespaceUri= wn.eu(tableInfo.hL("other:namespaceuri"), "");
        // The namespace from the metadata must agree with the configured schema version under
        // wn.tN. Otherwise the request fails with "500" before anything is sent.
        if(!wn.tN(namespaceUri, schemaVersion, true)) {
          throw qyc.X("500", "The schema version does not match version {0}", (object)schemaVersion);
        }
        if(!wn.sT(searchName)) {
          // For the two advanced search names, a table with an other:searchtype value gets its
          // namespace rebuilt from the schema version. With version "2019_2", for example, the
          // transaction case yields "urn:sales_2019_2.transactions.webservices.netsuite.com".
          if(searchName.Equals("TransactionSearchAdvanced")&&!wn.sT(tableInfo.hL("other:searchtype"))) {
            namespaceUri = string.Format("urn:sales_{0}.transactions.webservices.netsuite.com", schemaVersion);
          }
          else if(searchName.Equals("ItemSearchAdvanced")&&!wn.sT(tableInfo.hL("other:searchtype"))) {
            namespaceUri = string.Format("urn:accounting_{0}.lists.webservices.netsuite.com", schemaVersion);
          }
          else if(searchName.Equals("GetAll")) {
            recordType=wn.eu(tableInfo.hL("other:searchtype"), "");
            operation=new quy();
          }
          else if(searchName.Equals("GetList") && isCustomTable) {
            operation=new qyq();
          }
        }
        string criteria= "";
        string columnsXml= "";
        criteria=selection.v();
        if(isCustomTable) {
          recordType="CustomRecord";
        }
        // Column XML is included for joins, when the connection setting asks for it, or when wn.er
        // matches the table name against "charge".
        bool includeColumns= base.N.iA(qyP.aC, false);
        if(wn.er(table, "charge")) {
          includeColumns=true;
        }
        if(isJoin||includeColumns) {
          columnsXml=selection.W();
        }
        else {
          // Date columns are found only on this path and cached on selectState.C. On the join or
          // column path, dateColumns keeps its earlier contents.
          if(selectState!=null&&selectState.C!=null) {
            dateColumns=selectState.C;
          }
          else {
            dateColumns=GetDateColumns(columns);
            if(selectState!=null) {
              selectState.C=dateColumns;
            }
          }
          // Switches to quu only when selection.O() is non-empty, qyq was not chosen, and both
          // countMode and listName are empty. For that operation, O() supplies the internalId of
          // the baseRef.
          if(!wn.sT(selection.O())&&!(operation is qyq)&&wn.sT(countMode)&&wn.sT(listName)) {
            operation=new quu();
          }
        }
        string savedSearch= "";
        if(!wn.sT(context.wm("savedsearchid"))) {
          // The saved search id passes through wn.UE before it goes inside the quoted attribute,
          // and the attribute is added to the searchRecord element.
          savedSearch=" platformSearch:savedSearchId=\""+wn.UE(context.wm("savedsearchid"))+"\"";
        }
        if(operation is quu) {
          string matchedType= "";
          if(isCustomTable) {
            // Custom records refer to their type through typeId, taken from the table's
            // other:internalid metadata. Standard records need a type name found in the RecordType
            // list.
            string baseRef= "<platformMsgs:baseRef xsi:type=\"platformCore:CustomRecordRef\" internalId=\""+wn.UE(selection.O())+"\" typeId=\""+wn.eu(tableInfo.hL("other:internalid"), "")+"\"/>";
            dhh.PP("baseref", baseRef);
          }
          else {
            qLL recordTypes= qmf.e("RecordType", schemaVersion, false);
            string recordName= tableInfo.u();
            // For child list tables, qqw.W(recordName, 0, IndexOf('_')) gives the name that is
            // compared with the RecordType entries.
            if(!wn.sT(listName)) {
              recordName=qqw.W(recordName, 0, recordName.IndexOf('_'));
            }
            if(recordTypes!=null&&recordTypes is qLV) {
              qLV typeList= (qLV)recordTypes;
              foreach(string typeName in typeList.e) {
                if(wn.er(recordName, typeName)) {
                  matchedType=typeName;
                  break;
                }
              }
            }
            if(!wn.sT(matchedType)) {
              string baseRef= "<platformMsgs:baseRef xsi:type=\"platformCore:RecordRef\" internalId=\""+wn.UE(selection.O())+"\" type=\""+matchedType+"\"/>";
              dhh.PP("baseref", baseRef);
            }
            else {
              operation = new qyy();
            }
          }
        }
        if(operation is qyy) {
          searchXml="<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n{4}{5}  </searchRecord>\r\n</search>";
          searchXml=string.Format(searchXml, schemaVersion, namespaceUri, searchName, savedSearch, criteria, columnsXml);
          dhh.PP("query", searchXml);
        }
        else if(operation is quy) {
          dhh.PP("recordtype", recordType);
        }
        else if(operation is qyq&&isCustomTable) {
          dhh.PP("basereftype", "CustomizationRef");
          dhh.PP("type", "customList");
          dhh.PP("internalid", wn.eu(tableInfo.hL("other:internalid"), ""));
          dhh.PP("scriptid", "");
          dhh.PP("pushonlist", "customValueList");
        }
        // If d fails with one of the two listed messages, the query is treated as returning no
        // rows. Any other failure is rethrown unchanged.
        try {
          d(operation, context, dhh, this);
        }catch(DD error) {
          string message= wn.gC(error);
          if(message.Contains("That record does not exist.")||message.Contains("Transaction type specified is incorrect.")) {
            recordMissing=true;
          }
          else {
            throw;
          }
        }
      }
      // A CountOnly query that has not emitted a count row yet (firstResponseDone is false) gets
      // one row with count "0". A query that hit a missing-record error gets no row.
      if(!recordMissing&&countMode.Equals("CountOnly")) {
        if(!firstResponseDone) {
          if(currentRow==null) {
            currentRow=c.yQ();
          }
          yX.u(countColumns, "0", currentRow);
          EndRow();
        }
      }
    }
    /// <summary>
    /// Returns "" for an empty list field and "item" by default. For itemList, expenseList and
    /// lineList it reads the parent record's metadata from I (using the part of tableName before
    /// '_') and takes the first child name of the matching list field. The loop does not stop
    /// early, so the last matching field wins.
    /// </summary>
    string GetLineItemName(string listField) {
      if(wn.sT(listField)) {
        return "";
      }
      string itemName= "item";
      if(listField.Equals("itemList")||listField.Equals("expenseList")||listField.Equals("lineList")) {
        qLL record= I(qqw.W(tableName, 0, tableName.IndexOf('_')));
        qLI recordInfo= (qLI)record;
        for(int index= 0;index<recordInfo.T.C();index++) {
          qLL field= recordInfo.T.f(index);
          if(listField.Equals(field.W)&&((qLI)field.j)!=null) {
            qLI fieldInfo= (qLI)field.j;
            if(fieldInfo.T.C()>0) {
              itemName=fieldInfo.T.f(0).W;
            }
          }
        }
      }
      return itemName;
    }
    /// <summary>
    /// Passes the stored searchid and the page index to dhh.PP, then runs qyI. It uses the field c
    /// as the context.
    /// </summary>
    void FetchNextPage(string searchId, string pageIndex) {
      dhh.PP("searchid", searchId);
      dhh.PP("pageindex", pageIndex);
      d(new qyI(), c, dhh, this);
    }
    /// <summary>
    /// Uses the join list, so CopyFields reads each join's prefixed fields. repeated is
    /// firstResponseDone, which is true for every response after the first.
    /// </summary>
    void EmitJoinedRow(AXI<qJI> joins, string table, string alias, qeR response) {
      BeginRow(response);
      CopyFields(response, 0, joins, table, alias, firstResponseDone);
      EndRow();
    }
    void EmitSimpleRow(string table, string alias, qeR response) {
      BeginRow(response);
      CopyFields(response, 0, null, table, alias, firstResponseDone);
      EndRow();
    }
    /// <summary>
    /// A response with no keys under listField + "_*" produces no row at all.
    /// </summary>
    void EmitListRows(string listField, string table, string alias, qeR response) {
      string itemName= GetLineItemName(listField);
      string[] listKeys= response.jB(listField+"_*");
      if(listKeys.Length>0) {
        BeginRow(response);
        hXJ<string, qJL> customMap= customFieldMaps.M(alias.ToLower());
        // Fast path while streaming: after a row has been emitted and the response has no more
        // fields than the previous one, CopyFields runs with repeated = rowEmitted. Each list key
        // that has values is then written under its custom-field name if the alias map knows it,
        // or under its own name otherwise.
        if(bufferMode==0&&rowEmitted&&previousFieldCount>=response.yE().Count) {
          hXJ<string, qJL> aliasMap= customFieldMaps.M(alias.ToLower());
          CopyFields(response, 0, null, table, alias, rowEmitted);
          for(int index= 0;index<listKeys.Length;index++) {
            if(response.jh(listKeys[index])>0) {
              string column= listKeys[index];
              string value= response.PN(column, 0);
              if(aliasMap.ContainsKey(column)) {
                column=aliasMap.M(column).S;
              }
              SetValue("", alias, column, listKeys[index], value);
            }
          }
        }
        else {
          if(!wn.sT(listField)) {
            CopyCustomFields(schemaYear, customMap, response, "", "", alias);
          }
          // The slow path copies custom fields twice: once for the record body with no prefix, and
          // once for the line item with a prefix such as "itemList_item_".
          CopyCustomFields(schemaYear, customMap, response, listField + "_"+ itemName + "_", "", alias);
          using(qqh<qJL> dates= dateColumns.r()) {
            while(dates.MoveNext()) {
              qJL dateColumn= dates.Current;
              string dateValue= currentRow.jQ(dateColumn.S);
              if(!wn.sT(dateValue)) {
                SetValue("", alias, dateColumn.S, null, qqw.W(dateValue, 0, 10)??"");
              }
            }
          }
        }
        // listid numbers the lines of each record. A record with three lines gives 1, 2 and 3, and
        // the counter restarts at 1 when the internal id changes.
        string recordId= GetInternalId(currentRow, response);
        if(!string.Equals(lastRecordId, recordId)) {
          lastRecordId=recordId;
          listItemIndex=1;
        }
        SetValue("", alias, "listid", null, "" + listItemIndex++);
        EndRow();
      }
    }
    /// <summary>
    /// Looks up the internal id in a fixed order: the row's "internalid", then the response's
    /// "internalid", "searchrow_internalid" and "searchrow_internalid_internalid". The first
    /// non-null value wins, and null is returned if none is found.
    /// </summary>
    static string GetInternalId(qeR row, qeR response) {
      string internalId= null;
      if(row.jQ("internalid")!=null) {
        internalId=row.jQ("internalid");
      }
      if(internalId==null) {
        internalId=response.jQ("internalid");
      }
      if(internalId==null) {
        internalId=response.jQ("searchrow_internalid");
      }
      if(internalId==null) {
        internalId=response.jQ("searchrow_internalid_internalid");
      }
      return internalId;
    }
    void EmitCustomListRow(string alias, qeR response) {
      BeginRow(response);
      // The four customValueList columns are written for the first response, and for every
      // response when rows are buffered. Streamed later responses skip them.
      if(!(bufferMode==0&&firstResponseDone)) {
        SetValue("", alias, "value", "customValueList_customValue_value", response.jQ("customValueList_customValue_value"));
        SetValue("", alias, "valueId", "customValueList_customValue_valueId", response.jQ("customValueList_customValue_valueId"));
        SetValue("", alias, "isInactive", "customValueList_customValue_isInactive", response.jQ("customValueList_customValue_isInactive"));
        SetValue("", alias, "abbreviation", "customValueList_customValue_abbreviation", response.jQ("customValueList_customValue_abbreviation"));
      }
      EndRow();
    }
    /// <summary>
    /// Copies a response's plain fields into currentRow, then custom, join, count and date values.
    /// For a repeated response while streaming with no more fields than before, the plain-field
    /// block is skipped.
    /// </summary>
    void CopyFields(qeR response, int index, AXI<qJI> joins, string table, string alias, bool repeated) {
      if(!(bufferMode==0&&repeated&&previousFieldCount>=response.yE().Count)) {
        string[] keys= null;
        // The first response, and every buffered response, copies all keys. Later streamed
        // responses copy only keys never seen before, through FilterNewFields.
        if(previousFieldCount==0||bufferMode!=0) {
          keys=response.jB("*");
        }
        else {
          keys=FilterNewFields(response.jB("*"));
        }
        for(int position= 0;position<keys.Length;position++) {
          // Keys containing '.' are skipped, and only keys for which response.jh gives exactly 1
          // are copied. A "_searchvalue" marker is removed from the column name, so
          // "entity_searchvalue" becomes "entity".
          if(keys[position].IndexOf('.')<0) {
            string key= wn.UU(keys[position]);
            if(response.jh(key)==1) {
              string value= response.jQ(key);
              string column= key;
              if(column.Contains("_searchvalue")) {
                column=column.Replace("_searchvalue", "");
              }
              if(joins==null) {
                SetValue("", alias, column, keys[position], value);
              }
              else {
                // For joins, a field already present in rowFields is passed with rowFields.J to
                // rowFields.e instead of writing the value again.
                if(currentRow.yT()) {
                  if(rowFields.ContainsKey(keys[position])) {
                    rowFields.e(column, rowFields.J(keys[position]));
                  }
                  else {
                    currentRow.PP(column, value);
                  }
                }
                else {
                  currentRow.PP(column, value);
                }
              }
            }
          }
        }
        keys=response.jB("searchRow_*");
        for(int position= 0;position<keys.Length;position++) {
          string key= keys[position];
          // 10 is the length of the "searchRow_" prefix, so "searchRow_amount" is written under
          // the text after that prefix.
          string column= qqw.t(key, 10);
          string value= response.jQ(key);
          SetValue("", alias, column, keys[position], value);
        }
        if(!wn.sT(response.jQ("internalid_searchvalue_internalid"))) {
          SetValue("", alias, "internalid", "internalid_searchvalue_internalid", response.jQ("internalid_searchvalue_internalid"));
        }
        if(!wn.sT(response.jQ("externalid_searchvalue_externalid"))) {
          SetValue("", alias, "externalid", "externalid_searchvalue_externalid", response.jQ("externalid_searchvalue_externalid"));
        }
      }
      // Mapped columns are copied again only for repeated streamed responses, the same case in
      // which the plain-field block above was skipped.
      if(joins==null) {
        if(repeated&&bufferMode==0&&previousFieldCount>=response.yE().Count) {
          CopyMappedValues(response, alias, index,"","", false);
        }
        CopyCustomFields(schemaYear, customFieldMaps.M(alias.ToLower()), response, "", "", alias);
      }
      else {
        string joinType= null;
        using(qqh<qJI> joinItems= joins.r()) {
          while(joinItems.MoveNext()) {
            qJI join= joinItems.Current;
            // A join is handled if its table name equals the alias, or if its search name is
            // neither of the two advanced searches.
            if(join.U.Equals(alias)||(!join.l.Equals("TransactionSearchAdvanced")&&!join.l.Equals("ItemSearchAdvanced"))) {
              joinType=response.jQ(join.J+"_type_searchvalue");
              // When the response's "<alias>_type_searchvalue" equals the join's search type, that
              // join is skipped for this response.
              if(joinType!=null&&join.V.Equals(joinType)) {
                continue;
              }
              if(joinType==null&&firstResponseDone&&bufferMode==0&&previousFieldCount>=response.yE().Count) {
                CopyMappedValues(response, join.U, index,join.J+"_", join.U+".", joinType!=null);
              }
              CopyCustomFields(schemaYear, customFieldMaps.M(join.U.ToLower()), response, join.J+"_", join.U+".", join.U);
              // On repeated streamed responses, every key under the join alias prefix is written
              // to the join's columns. The prefix and a trailing "_searchvalue" are removed, so
              // "C_entity_searchvalue" becomes "entity".
              if(joinType==null&&firstResponseDone&&bufferMode==0) {
                if(currentRow.jh(join.J+"_internalid_internalid")==1) {
                  SetColumnValue(join.g+".", join.U, "internalid", join.J+"_internalid_internalid", currentRow.jQ(join.J+"_internalid_internalid"), joinType!=null, false);
                }
                string[] joinKeys= currentRow.jB(join.J+"_*");
                for(int position= 0;position<joinKeys.Length;position++) {
                  string column= joinKeys[position].Substring(join.J.Length + 1);
                  if(column.EndsWith("_searchvalue")) {
                    column=qqw.W(column, 0, column.LastIndexOf("_searchvalue"));
                  }
                  SetColumnValue(join.g+".", join.U, column, joinKeys[position], currentRow.jQ(joinKeys[position]), joinType!=null, false);
                }
              }
            }
          }
        }
      }
      // InlineCount puts the response's totalrecords value into every row's count columns.
      if(countMode.Equals("InlineCount")) {
        yX.u(countColumns, response.jQ("totalrecords"), currentRow);
      }
      // Every non-empty value of the table's non-custom date columns is replaced with qqw.W(value,
      // 0, 10).
      using(qqh<qJL> dates= dateColumns.r()) {
        while(dates.MoveNext()) {
          qJL dateColumn= dates.Current;
          string dateValue= currentRow.jQ(dateColumn.S);
          if(!wn.sT(dateValue)) {
            SetValue("", alias, dateColumn.S, null, qqw.W(dateValue, 0, 10));
          }
        }
      }
    }
    void SavePageState(qeR response) {
      // Paging state is stored at most once per query: only when none exists, the query is not
      // CountOnly, this is not already a later-page request, and the response carries a searchid.
      if(pageState==null&&!"CountOnly".Equals(countMode)&&c.wm("rows@next")==null&&!wn.sT(response.jQ("searchid"))) {
        pageState=new qyJ();
        // A totalpages value that wn.s cannot read falls back to -1.
        pageState.g=wn.s(response.jQ("totalpages"), -1);
        pageState.c=response.jQ("searchid");
        AXZ stateStore= (AXZ)c.jU("statestore");
        stateStore.oy("pageobj", pageState);
        pageProvider.ic("2");
      }
    }
    /// <summary>
    /// Copies the values of mapped columns at position index. Date-type values go through the same
    /// conversion as "_date" custom fields, and time-type values through the one used for
    /// "_timeOfDay".
    /// </summary>
    void CopyMappedValues(qeR response, string table, int index, string keyPrefix, string columnPrefix, bool noFieldCopy) {
      hXJ<string, qJL> columnMap= columnMaps.M(table.ToLower());
      qhI keys= columnMap.f();
      while(keys.TG()) {
        string key= (string)keys.TF();
        qJL column= columnMap.M(key);
        if(response.jh(keyPrefix+key)>index) {
          string value= response.PN(keyPrefix+key, index);
          int columnType= column.f;
          if(columnType==(int)qOO.a&&!wn.sT(value)) {
            value=qmf.H(dateSetting, value);
          }
          if(columnType==(int)qOO.b&&!wn.sT(value)) {
            value=qmf.v(dateSetting, value);
          }
          SetColumnValue(columnPrefix, table, column.S, keyPrefix+key, value, noFieldCopy, false);
        }
        else if(!(bufferMode!=0||selectedColumns.ContainsKey(table+"."+column.S.ToLower())||selectAll)) {
          columnMap.f(key);
        }
      }
    }
    /// <summary>
    /// Custom-field entries arrive as parallel arrays under keyPrefix. Entries without their own id
    /// keep the last seen internal id and script id, so the values of a multi-select field that
    /// follow its id are collected into that same field.
    /// </summary>
    void CopyCustomFields(int year, hXJ<string, qJL> fieldMap, qeR response, string keyPrefix, string columnPrefix, string alias) {
      string idKey= keyPrefix+"customfieldlist_customfield_internalid";
      string scriptKey= keyPrefix+"customfieldlist_customfield_scriptid";
      qqX internalIds= new qqX();
      qqX externalIds= new qqX();
      qqX typeIds= new qqX();
      qqX names= new qqX();
      qJL field= null;
      string scriptId= "";
      string internalId= "";
      int count= response.jh(idKey);
      for(int index= 0;index<count;index++) {
        string rowId= response.PN(idKey, index);
        string rowScript= response.PN(scriptKey, index);
        // A new id ends the multi-select being collected. The buffered names and ids are written
        // out and the four buffers are cleared before the new field starts.
        if(!wn.sT(rowId)) {
          if(names.b()>0) {
            WriteMultiSelect(columnPrefix, field, internalIds, externalIds, typeIds, names, alias);
            names.l(0);
            internalIds.l(0);
            externalIds.l(0);
            typeIds.l(0);
          }
        }
        internalId=!wn.sT(rowId)?rowId.ToLower():internalId;
        scriptId=!wn.sT(rowScript)?rowScript.ToLower():scriptId;
        // The column is looked up by script id first and by internal id second. valueField is set
        // only when the entry carries its own id, so an entry without one writes no single value.
        if(fieldMap.ContainsKey(scriptId)||fieldMap.ContainsKey(internalId)) {
          if(!wn.sT(scriptId)&&fieldMap.ContainsKey(scriptId)) {
            field=fieldMap.M(scriptId);
          }
          else if(!wn.sT(internalId)) {
            field=fieldMap.M(internalId);
          }
          qJL valueField= null;
          if(!wn.sT(rowScript)&&fieldMap.ContainsKey(rowScript)) {
            valueField=fieldMap.M(rowScript);
          }
          else if(!wn.sT(rowId)) {
            valueField=fieldMap.M(rowId);
          }
          if(field==null) {
            continue;
          }
          string column= field.S;
          if(field.L.Equals("_multipleSelect")) {
            AppendCsvValue(names, response.PN(keyPrefix+"customfieldlist_customfield_value_name", index), true);
            AppendCsvValue(internalIds, response.PN(keyPrefix+"customfieldlist_customfield_value_internalid", index), false);
            AppendCsvValue(externalIds, response.PN(keyPrefix+"customfieldlist_customfield_value_externalid", index), false);
            AppendCsvValue(typeIds, response.PN(keyPrefix+"customfieldlist_customfield_value_typeid", index), false);
          }
          else {
            if(valueField!=null) {
              // The value shown prefers the search value, then the value name, then the raw value.
              // Date and time-of-day fields are then converted using the connection's date
              // setting.
              string value= response.PN(keyPrefix+"customfieldlist_customfield_value", index);
              if(!wn.sT(response.PN(keyPrefix+"customfieldlist_customfield_searchvalue", index))) {
                value=response.PN(keyPrefix+"customfieldlist_customfield_searchvalue", index);
              }
              else if(!wn.sT(response.PN(keyPrefix+"customfieldlist_customfield_value_name", index))) {
                value=response.PN(keyPrefix+"customfieldlist_customfield_value_name", index);
              }
              if(valueField.L.Equals("_date")&&!wn.sT(value)) {
                value=qmf.H(dateSetting, value);
              }
              else if(valueField.L.Equals("_timeOfDay")&&!wn.sT(value)) {
                value=qmf.v(dateSetting, value);
              }
              // Custom values are written with force set, so they appear even when the column is
              // not selected and selectAll is off.
              SetColumnValue(columnPrefix, alias, column, null, value, false, true);
              // A trailing '_' is dropped before the suffixes are added, so "custfield_" gives
              // "custfield_internalid", "custfield_externalid" and "custfield_typeid".
              if(column.LastIndexOf('_')==column.Length-1) {
                column=qqw.W(column, 0, column.Length-1);
              }
              string internalValue= response.PN(keyPrefix+"customfieldlist_customfield_value_internalid", index);
              if(internalValue==null) {
                internalValue=response.PN(keyPrefix+"customfieldlist_customfield_searchvalue_internalid", index);
              }
              SetColumnValue(columnPrefix, alias, column+"_internalid", null, internalValue, false, true);
              string externalValue = response.PN(keyPrefix+"customfieldlist_customfield_value_externalid", index);
              if (externalValue==null) {
                externalValue=response.PN(keyPrefix+"customfieldlist_customfield_searchvalue_externalid", index);
              }
              SetColumnValue(columnPrefix, alias, column+"_externalid", null, externalValue, false, true);
              string typeValue = response.PN(keyPrefix+"customfieldlist_customfield_value_typeid", index);
              if (typeValue==null) {
                typeValue=response.PN(keyPrefix+"customfieldlist_customfield_searchvalue_typeid", index);
              }
              SetColumnValue(columnPrefix, alias, column+"_typeid", null, typeValue, false, true);
            }
          }
        }
      }
      // Value entries beyond the custom-field count belong to the last multi-select. They are
      // appended before that final field is written out.
      if(names.b()>0) {
        if (count<response.jh(keyPrefix+"customfieldlist_customfield_value_internalid")) {
          int valueCount= response.jh(keyPrefix + "customfieldlist_customfield_value_internalid");
          for (int index= count; index<valueCount; index++) {
            AppendCsvValue(names, response.PN(keyPrefix+"customfieldlist_customfield_value_name", index), true);
            AppendCsvValue(internalIds, response.PN(keyPrefix+"customfieldlist_customfield_value_internalid", index), false);
            AppendCsvValue(externalIds, response.PN(keyPrefix+"customfieldlist_customfield_value_externalid", index), false);
            AppendCsvValue(typeIds, response.PN(keyPrefix+"customfieldlist_customfield_value_typeid", index), false);
          }
        }
        WriteMultiSelect(columnPrefix, field, internalIds, externalIds, typeIds, names, alias);
        names.l(0);
        internalIds.l(0);
        externalIds.l(0);
        typeIds.l(0);
      }
    }
    /// <summary>
    /// Wraps each value in double quotes and adds a comma before every value after the first. With
    /// escapeQuotes, embedded quotes are doubled first, so a"b is written as "a""b". A null value
    /// becomes "".
    /// </summary>
    static void AppendCsvValue(qqX buffer, string value, bool escapeQuotes) {
      if(value==null) {
        value="";
      }
      if(buffer.b()>0) {
        buffer.yi(",");
      }
      if(escapeQuotes) {
        value=value.Replace("\"", "\"\"");
      }
      value="\""+value+"\"";
      buffer.yi(value);
    }
    /// <summary>
    /// The names go under the field's column, and the three id lists go under that column with
    /// "_internalids", "_externalids" and "_typeids" added, after a trailing '_' is dropped.
    /// </summary>
    void WriteMultiSelect(string prefix, qJL field, qqX internalIds, qqX externalIds, qqX typeIds, qqX names, string alias) {
      string column= field.S;
      this.SetValue(prefix, alias, column, null, names.ToString());
      if(column.LastIndexOf('_')==column.Length-1) {
        column=qqw.W(column, 0, column.Length-1);
      }
      this.SetValue(prefix, alias, column+"_internalids", null, internalIds.ToString());
      this.SetValue(prefix, alias, column+"_externalids", null, externalIds.ToString());
      this.SetValue(prefix, alias, column+"_typeids", null, typeIds.ToString());
    }
    void SetValue(string prefix, string table, string column, string sourceKey, string value) {
      SetColumnValue(prefix, table, column, sourceKey, value, false, false);
    }
    /// <summary>
    /// Precedence: a column selected as table + "." + lower-cased column goes to each of its target
    /// names; otherwise selectAll writes it under prefix + column; otherwise it is written only
    /// when force is set. For example, alias "Customer" and column "EntityId" are looked up as
    /// "Customer.entityid".
    /// </summary>
    void SetColumnValue(string prefix, string table, string column, string sourceKey, string value, bool noFieldCopy, bool force) {
      column= column.ToLower();
      if(!wn.sT(sourceKey)) {
        sourceKey=sourceKey.ToLower();
      }
      if(selectedColumns.ContainsKey(table+"."+column)) {
        AXI<string> targets= selectedColumns.M(table+"."+column);
        for(int index= 0;index<targets.hw();index++) {
          if(currentRow.yT()) {
            // When the source key is already in rowFields, the field is passed with rowFields.J to
            // rowFields.e rather than copied. force or noFieldCopy makes the value be written
            // directly instead.
            if(!noFieldCopy&&!wn.sT(sourceKey)&&rowFields.ContainsKey(sourceKey)) {
              if(force) {
                currentRow.PP(targets.PR(index), value);
              }
              else {
                rowFields.e(targets.PR(index).ToLower(), rowFields.J(sourceKey));
              }
            }
            else {
              currentRow.PP(targets.PR(index), value);
            }
          }
          else {
            currentRow.PP(wn.UU(targets.PR(index)), value);
          }
        }
      }
      else if(selectAll) {
        if(currentRow.yT()) {
          if(!noFieldCopy&&!wn.sT(sourceKey)&&rowFields.ContainsKey(sourceKey)) {
            if(force) {
              currentRow.PP((prefix+column).ToLower(), value);
            }
            else {
              rowFields.e((prefix+column).ToLower(), rowFields.J(sourceKey));
            }
          }
          else {
            currentRow.PP(prefix+column, value);
          }
        }
        else {
          currentRow.PP(wn.UU(prefix+column), value);
        }
      }
      else {
        if(force) {
          currentRow.PP(wn.UU(prefix+column), value);
        }
      }
    }
    /// <summary>
    /// Adds a custom column when its script id or its original script id is non-empty and not yet
    /// mapped. The entry is registered under the lower-cased script id, original script id and
    /// internal id, so CopyCustomFields finds it by any of the three.
    /// </summary>
    void MapCustomFields(AZb[] columns, hXJ<string, qJL> fieldMap) {
      foreach(AZb column in columns) {
        if(wn.ee(column.hL("other:iscustom"), false)) {
          string scriptId= wn.eu(column.hL("other:scriptid"), "").ToLower();
          string originalScriptId= wn.eu(column.hL("other:origscriptid"), "").ToLower();
          if(!(wn.sT(scriptId)||fieldMap.ContainsKey(scriptId))||!(wn.sT(originalScriptId)||fieldMap.ContainsKey(originalScriptId))) {
            qJL field= new qJL();
            field.S=column.X();
            // For columns whose internal column name contains '.', qqw.W cuts the output name at
            // its last '_'.
            if(column.hL("other:internalcolumnname").IndexOf('.')>-1&&field.S.IndexOf('_')>-1) {
              string name = field.S;
              field.S=qqw.W(name, 0, name.LastIndexOf('_'));
            }
            field.L=wn.eu(column.hL("other:internaltype"), "");
            field.f=column.b();
            fieldMap.H(wn.eu(column.hL("other:scriptid"), "").ToLower(), field);
            if(!wn.sT(column.hL("other:origscriptid"))) {
              fieldMap.H(wn.eu(column.hL("other:origscriptid"), "").ToLower(), field);
            }
            if(!wn.sT(column.hL("other:internalid"))) {
              fieldMap.H(wn.eu(column.hL("other:internalid"), "").ToLower(), field);
            }
          }
        }
      }
    }
    /// <summary>
    /// Maps lower-cased response keys to output columns, with ',' and '.' in the internal name
    /// turned into '_'. For example, "Entity.InternalId" becomes "entity_internalid", with
    /// sub-field "internalid".
    /// </summary>
    void MapColumns(AZb[] columns, hXJ<string, qJL> columnMap) {
      foreach(AZb column in columns) {
        string internalName= column.hL("other:internalcolumnname");
        if(!wn.sT(internalName)) {
          internalName=internalName.ToLower().Replace(',', '_').Replace('.', '_');
        }
        string searchColumn= wn.eu(column.hL("other:searchcolumn"), "");
        bool isCustom= wn.ee(column.hL("other:iscustom"), false);
        string fullName= internalName;
        string subField= "";
        if(!wn.sT(internalName) && internalName.IndexOf('_')>0 && internalName.IndexOf('_')<internalName.Length-1) {
          subField=qqw.t(internalName, internalName.IndexOf('_') + 1);
        }
        // A column is mapped under its internal name only when that name differs from the
        // lower-cased column name. Otherwise a non-custom column with a different search column
        // may be mapped under the search-value key.
        if(!wn.sT(internalName)&&!internalName.Equals(column.X().ToLower())) {
          qJL mapped= new qJL();
          mapped.S=column.X();
          mapped.L=wn.eu(column.hL("other:internaltype"), "");
          mapped.f=column.b();
          columnMap.H(internalName, mapped);
        }
        else if(!isCustom&&!wn.sT(searchColumn)&&!qqw.f(fullName, searchColumn)&&(qqw.f(subField, "internalid")||subField.Equals(""))) {
          qJL mapped= new qJL();
          mapped.S=column.X();
          mapped.L=wn.eu(column.hL("other:internaltype"), "");
          mapped.f=column.b();
          // For search column "entity" with sub-field "internalid", the key is
          // "entity_searchvalue_internalid". With no sub-field it is just "entity_searchvalue".
          columnMap.H(searchColumn+"_searchvalue"+(subField.Equals("")?"":"_"+subField), mapped);
        }
      }
    }
    /// <summary>
    /// Collects only non-custom columns of the date type. These are the columns whose values
    /// CopyFields and EmitListRows replace with qqw.W(value, 0, 10).
    /// </summary>
    static AXI<qJL> GetDateColumns(AZb[] columns) {
      AXI<qJL> dates= new AXI<qJL>();
      foreach(AZb column in columns) {
        qJL dateColumn= new qJL();
        bool isCustom= wn.ee(column.hL("other:iscustom"), false);
        int columnType= column.b();
        if(columnType==(int)qOO.a&&!isCustom) {
          dateColumn.S=column.X();
          dateColumn.L=wn.eu(column.hL("other:internaltype"), "");
          dateColumn.f=columnType;
          dates.Add(dateColumn);
        }
      }
      return dates;
    }
    /// <summary>
    /// Joins the internal names of aggregate columns with commas, turning commas inside a name into
    /// '_'. For example, aggregates "itemList" and "addressbookList" give
    /// "itemList,addressbookList".
    /// </summary>
    static string GetListNames(string listField, bool skipChildCustomFields, AZb[] columns) {
      string listNames= "";
      foreach(AZb column in columns) {
        if("aggregate".Equals(column.hL("other:internaltype"))) {
          string internalName= wn.eu(column.hL("other:internalcolumnname"), "");
          if(internalName.Equals("customFieldList")) {
            continue;
          }
          // With skipChildCustomFields set, the child list's own custom field list is left out.
          // This applies to names that start with the list field, end with "customFieldList" and
          // give three parts under wn.ce.
          if(!wn.sT(listField)&&skipChildCustomFields&&(internalName.StartsWith(listField)&&internalName.EndsWith("customFieldList")&&wn.ce(internalName, ',').Length==3)) {
            continue;
          }
          if(listNames.Length>0) {
            listNames=listNames+",";
          }
          listNames = listNames + internalName.Replace(",", "_");
        }
      }
      return listNames;
    }
    /// <summary>
    /// Builds the descriptor used by CopyFields. J is the response key prefix, U the table name
    /// used for map lookups and column prefixes, V the search type compared with
    /// "_type_searchvalue", l the search name, and g the resolved name used as a column prefix.
    /// </summary>
    qJI CreateJoinTable(hKf context, string table, string alias) {
      string resolvedName= base.Y.k().Qc(table).v();
      hem info= yX.s((cq)context.jU("connection"),null, null, resolvedName, true, true);
      qJI join= new qJI();
      join.g=info.u();
      join.K=wn.UU(info.u());
      string key = join.K;
      // A trailing '_' is removed from the wn.UU form of the resolved name.
      if(join.K.LastIndexOf('_')==join.K.Length-1) {
        join.K=qqw.W(key, 0, join.K.Length-1);
      }
      join.J=alias;
      join.l=wn.eu(info.hL("other:searchname"), "");
      join.V=wn.eu(info.hL("other:searchtype"), "");
      join.U=table;
      return join;
    }
    /// <summary>
    /// Takes a row from c.yB() when buffering and from c.yQ() when streaming. rowFields is then set
    /// to the response's field collection, which SetColumnValue checks for field links.
    /// </summary>
    void BeginRow(qeR response) {
      if(bufferMode!=0) {
        currentRow=c.yB();
      }
      else {
        currentRow=c.yQ();
      }
      currentRow.jD(true);
      currentRow.jw(response.yE());
      currentRow.jj(response.yV());
      rowFields=(qqe)response.yE();
    }
    /// <summary>
    /// rowEmitted stays true for the rest of the query and enables the fast path in EmitListRows.
    /// </summary>
    void EndRow() {
      rowEmitted=true;
      if(bufferMode==0) {
        c.yK();
      }
      else {
        bufferedRows.Add(currentRow);
      }
    }
    /// <summary>
    /// Holds rows only when bufferMode is not 0. Queries started through FE use mode 0, so the list
    /// stays empty for them.
    /// </summary>
    public AXI<qeR> W() {
      return bufferedRows;
    }
    /// <summary>
    /// seenFields grows for the whole query. Each key is returned only the first time it appears in
    /// any response, and keys keep their original order.
    /// </summary>
    string[] FilterNewFields(string[] keys) {
      AXI<string> newKeys= new AXI<string>();
      foreach(string key in keys) {
        if(!seenFields.Contains(key)) {
          seenFields.Add(key);
          newKeys.Add(key);
        }
      }
      string[] result= new string[newKeys.hw()];
      for(int index= 0;index<newKeys.hw();index++) {
        result[index]=newKeys.PR(index);
      }
      return result;
    }
    /// <summary>
    /// SavePageState runs before any row is built. firstResponseDone and previousFieldCount are
    /// updated only after the emitter, so each emitter compares against the previous response.
    /// </summary>
    public void GT(qeR response) {
      SavePageState(response);
      lastResponse= response;
      // Only the CountOnly branch uses this row directly. Every other emitter starts its own row
      // with BeginRow.
      BeginRow(response);
      // Dispatch order: CountOnly first, then custom GetList tables, then joins, then plain
      // tables, and child list tables last.
      if(countMode.Equals("CountOnly")) {
        if(!firstResponseDone) {
          yX.u(countColumns, response.jQ("totalrecords"), currentRow);
          EndRow();
        }
      }
      else if(isCustomTable && "GetList".Equals(tableInfo.hL("other:searchname"))) {
        EmitCustomListRow(tableAlias, response);
      }
      else if(joinSpecs.Length>0) {
        EmitJoinedRow(joinTables, tableName, tableAlias, response);
      }
      else if(wn.sT(listName)) {
        EmitSimpleRow(tableName, tableAlias, response);
      }
      else {
        EmitListRows(listName, tableName, tableAlias, response);
      }
      firstResponseDone= true;
      previousFieldCount=response.yE().Count;
    }
    /// <summary>
    /// Loaded from the state store under "selectitem" and shared by every page of the query. It
    /// caches metadata, column arrays, maps and date columns.
    /// </summary>
    qJV selectState=null;
    /// <summary>
    /// Both map sets are keyed by lower-cased alias or join table name, and each inner map is keyed
    /// by lower-cased response key.
    /// </summary>
    hXJ<string, hXJ<string, qJL>> customFieldMaps = new hXJ<string, hXJ<string, qJL>>();
    hXJ<string, hXJ<string, qJL>> columnMaps = new hXJ<string, hXJ<string, qJL>>();
    ARI<AmA> pendingItems = new ARI<AmA>();
    /// <summary>
    /// Keys are "alias.column" with the column lower-cased, and each value lists the output names
    /// the column is written under.
    /// </summary>
    hXJ<string, AXI<string>> selectedColumns = new hXJ<string, AXI<string>>();
    AXI<qJL> dateColumns = new AXI<qJL>();
    AXI<qeR> bufferedRows = new AXI<qeR>();
    AXI<string> countColumns = new AXI<string>();
    AXI<string> seenFields = new AXI<string>();
    AXI<qJI> joinTables=null;
    qeR currentRow=null;
    qeR lastResponse=null;
    hem tableInfo=null;
    string[] joinSpecs=null;
    qqe rowFields=null;
    Aty pageProvider=null;
    qyJ pageState=null;
    string schemaVersion="";
    string countMode="";
    string dateSetting="";
    string tableAlias=null;
    string tableName=null;
    string listName=null;
    /// <summary>
    /// 0 sends each finished row on at once; any other value buffers rows for W().
    /// </summary>
    int bufferMode=0;
    /// <summary>
    /// Replaced in T when the schema version string has at least four characters.
    /// </summary>
    int schemaYear=2013;
    /// <summary>
    /// Holds the previous response's count from yE(). Streaming shortcuts apply only when the
    /// current response's count is no higher.
    /// </summary>
    int previousFieldCount=0;
    int reservedIndex=-1;
    int reservedCount=-1;
    bool selectAll=false;
    bool firstResponseDone=false;
    bool isCustomTable=false;
    bool rowEmitted=false;
    /// <summary>
    /// Together with lastRecordId, numbers the lines of each record in list output, starting at 1.
    /// </summary>
    int listItemIndex=1;
    string lastRecordId="";
  }
}
