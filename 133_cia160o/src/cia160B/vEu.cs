/*
 * Supplies the request base that vEW and vEO build on. G fills the request object bzt from the
 * service, and s wraps a command's function body in an XML envelope with control, authentication
 * and content sections. R runs create, update or delete batches from a temporary table, sends each
 * batch as a BULK request and gathers the response rows into S. V then writes those rows into a
 * LastResultInfo temporary table. t reads a table's column metadata and records its key and
 * delete-key column names, which V uses, so V relies on t having run, as R does for bulk runs.
 * Static helpers map column names, read key flags and search string arrays.
 */
namespace cia160B {
  using System;

  using CoreLib160B;  
  
  internal class vEu {
    /// <summary>
    /// Envelope template: {0} takes the control block, {1} the authentication block and {2} the
    /// content block.
    /// </summary>
    static public string k = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<request>\r\n{0}  <operation>\r\n{1}{2}  </operation>\r\n</request>";
    /// <summary>
    /// {0} is the sender id, {1} the sender password and {2} the control id that s takes from
    /// vBB.l().
    /// </summary>
    static public string C = "  <control>\r\n    <senderid>{0}</senderid>\r\n    <password>{1}</password>\r\n    <controlid>{2}</controlid>\r\n    <uniqueid>false</uniqueid>\r\n    <dtdversion>3.0</dtdversion>\r\n  </control>\r\n";
    /// <summary>
    /// {3} and {4} take the optional client and location lines; s passes empty strings to leave
    /// them out.
    /// </summary>
    static public string bzp = "    <authentication>\r\n      <login>\r\n        <userid>{0}</userid>\r\n        <companyid>{1}</companyid>\r\n        <password>{2}</password>\r\n{3}{4}      </login>\r\n    </authentication>\r\n";
    static public string g = "        <clientid>{0}</clientid>\r\n";
    static public string i = "        <locationid>{0}</locationid>\r\n";
    /// <summary>
    /// Wraps the function body chosen in s.
    /// </summary>
    static public string bzq = "    <content>\r\n      <function controlid=\"cd\">\r\n{0}      </function>\r\n    </content>\r\n";
    static public string T = "        <delete>\r\n          <object>{0}</object>\r\n          <keys>{1}</keys>\r\n        </delete>";
    static public string n = "        <inspect detail=\"1\">\r\n          <object>{0}</object>\r\n        </inspect>\r\n";
    static public string F = "          <pagesize>{0}</pagesize>\r\n";
    /// <summary>
    /// {3} takes the optional pagesize line built from F.
    /// </summary>
    static public string a = "        <readByQuery>\r\n          <object>{0}</object>\r\n          <fields>{1}</fields>\r\n          <query>{2}</query>\r\n{3}          <returnFormat>json</returnFormat>\r\n        </readByQuery>\r\n";
    static public string b = "        <readMore>\r\n          <object>{0}</object>\r\n        </readMore>\r\n";
    /// <summary>
    /// s throws when the query's table equals one of these names, compared through X with exactCase
    /// false.
    /// </summary>
    static public string[] j = {
      "ACCTTITLEBYLOC",
      "APADVANCE",
      "APADVANCEITEM",
      "APDETAIL",
      "APPYMTENTRY",
      "APRECORD",
      "ARADVANCE",
      "ARADVANCEITEM",
      "ARDETAIL",
      "ARINVOICEPAYMENT",
      "ARRECORD",
      "AUDUSERTRAIL",
      "BANKACCOUNT",
      "BILLABLEEXPENSES",
      "BILLINGTEMPLATE",
      "CHECKLAYOUT",
      "CLOSEBOOKS",
      "CMDETAIL",
      "CMRECORD",
      "CNSACCOUNT",
      "CNSPERIOD",
      "COMPANYPREF",
      "CONTRACT",
      "CONTRACTDETAIL",
      "DOCRECALLS",
      "DOCUMENTPARINVGL",
      "DOCUMENTPARPRGL",
      "DOCUMENTPARSUBTOTAL",
      "EEDETAIL",
      "EERECORD",
      "EXPENSESAPPROVAL",
      "FINANCIALACCOUNT",
      "GLDOCDETAIL",
      "GLJOURNAL",
      "IERELATION",
      "INVDOCUMENTPARTOTALS",
      "INVRECURDOCUMENT",
      "ITEMVENDOR",
      "ITEMWAREHOUSEINFO",
      "KITCOSTING",
      "LOCATIONENTITY",
      "OPENBOOKS",
      "PODOCUMENTAPPROVAL",
      "PORECURDOCUMENT",
      "PRENTRY",
      "PROJECTTOTALS",
      "PRTAXENTRY",
      "PSADOCUMENT",
      "REPORTINGAC",
      "REPORTINGACHEADER",
      "SUBSIDIARY",
      "TAXADJJRNL",
      "TIMESHEETAPPROVAL",
      "USERADJBOOK",
      "WFPMBATCH",
      "ALLOCATIONITEMPRICELIST",
      "ALLOCATIONPRICELIST",
      "CONTRACTBILLINGSCHEDULE",
      "CONTRACTBILLINGSCHEDULEENTRY",
      "CONTRACTBILLINGTEMPLATE",
      "CONTRACTBILLINGTEMPLATEENTRY",
      "CONTRACTDETEAILEXPENSEDETAIL",
      "CONTRACTEXPENSE",
      "CONTRACTEXPENSE2SCHUEDLE",
      "CONTRACTEXPENSEDETAIL",
      "CONTRACTEXPENSEGLCONFIG",
      "CONTRACTEXPENSESCHEDULE",
      "CONTRACTEXPENSESCHEDULEENTRY",
      "CONTRACTEXPENSETEMPLATE",
      "CONTRACTITEMPRCLSTENTYTIER",
      "CONTRACTITEMPRICELIST",
      "CONTRACTITEMPRICELISTENTRY",
      "CONTRACTPRICELIST",
      "CONTRACTREVENUE2SCHEDULE",
      "CONTRACTREVENUEGLCONFIG",
      "CONTRACTREVENUESCHEDULE",
      "CONTRACTREVENUESCHEDULEENTRY",
      "CONTRACTREVENUETEMPLATE",
      "CONTRACTUSAGEBILLING"
    };

    static public string r = "";
    static public string H = "";
    static public string l = "ReadByQuery";
    static public string y = "ReadMore";
    /// <summary>
    /// Rows per batch in R; when a batch reaches this count, it is closed and a new one begins.
    /// </summary>
    static int BatchLimit = 100;

    /// <summary>
    /// Service set by the subclasses' nv; s, R, V and t all read it.
    /// </summary>
    protected internal vuQ bzs = null;

    /// <summary>
    /// Request object created by G; its attributes supply credentials to s, and its "data"
    /// attribute carries each request sent.
    /// </summary>
    protected internal vWK bzt = null;

    /// <summary>
    /// Rows returned by bulk requests; R clears it before sending, and the subclasses pass it to V.
    /// </summary>
    protected internal vAK<vWK> S = new vAK<vWK>();

    /// <summary>
    /// Created in R for a bulk run, or in V if still null.
    /// </summary>
    private nr tempTables = null;

    /// <summary>
    /// Maps each result column name to its position in the LastResultInfo column array built in V.
    /// </summary>
    private vAg<string, int> resultColumns = null;
    /// <summary>
    /// keyColumn and deleteKeyColumn are set by t from the isKey and other:isDeleteKey flags and
    /// read by V.
    /// </summary>
    private string keyColumn = "";
    private string deleteKeyColumn = "";

    /// <summary>
    /// Builds bzt from the service and sets POST and the request content type. RowScanDepth is
    /// rewritten only when out of range, being clamped to 1 to 1000: 5000 is stored as "1000" and 0
    /// as "1".
    /// </summary>
    public void G(vuQ service) {
      bzt = service.gS();

      bzt.SetAttr("method","POST");

      vBf.l(service.EZ(), bzt, false);

      vEl.w(service, bzt);

      bzt.SetAttr("contenttype","x-intacct-xml-request");

      int RowScanDepth = vBf.P(bzt.GetAttr("RowScanDepth"), 100);
      if (RowScanDepth > 1000) { bzt.SetAttr("RowScanDepth", ""+1000); }
      if (RowScanDepth < 1) { bzt.SetAttr("RowScanDepth", ""+1); }            
    }

    /// <summary>
    /// Passes -1 as page size, so a SELECT built here never gets a pagesize line.
    /// </summary>
    public string N(string command) {
      string s_return = this.s(command, "","",-1);
      return s_return;
    }

    public string N(string command, string data) {
      string s_return = this.s(command, data,"",-1);
      return s_return;
    }

    /// <summary>
    /// Builds the full request text. It fails with vuK for tables in j, then builds the control and
    /// authentication blocks from bzt attributes, each escaped. It picks the function body by
    /// command and places it in the content block. An unrecognised command leaves the function body
    /// empty but still returns a whole envelope.
    /// </summary>
    public string s(string command, string data, string resultId, int pageSize) {
      string s_return = "";

      vlu vlu_lang = (vlu)bzs.gW("language.service");
      vWK vWK_Connection = vlu_lang.gM("_connection");
      vWK vWK_Query = vlu_lang.gM("_query");

      // The check runs only when a _query object exists.
      if ((vWK_Query != null) && (X(j, vWK_Query.GetAttr("table"), false) > -1)) { throw new vuK("IntacctException", "Table: "+vWK_Query.GetAttr("table")+" is not supported in the Intacct API."); }

      string uniqueid = bzt.GetAttr("clientid");
      string locationid = bzt.GetAttr("locationid");

      // The client and location lines are added only when vBf.uH does not hold for their
      // attributes.
      string str_client = (vBf.uH(uniqueid) ? "" : vBf.vh(g, System.Security.SecurityElement.Escape(uniqueid)));

      string str_location = (vBf.uH(locationid) ? "" : vBf.vh(i, System.Security.SecurityElement.Escape(locationid)));

      string str_ctl = vBf.vh(C, new string[] { System.Security.SecurityElement.Escape(this.bzt.GetAttr("senderid")),
                              System.Security.SecurityElement.Escape(this.bzt.GetAttr("senderpassword")),
                              vBB.l().ToString()});

      string str_auth = vBf.vh(bzp,
                                new string[] { System.Security.SecurityElement.Escape(bzt.GetAttr("userid")),
                                               System.Security.SecurityElement.Escape(bzt.GetAttr("companyid")),
                                               System.Security.SecurityElement.Escape(bzt.GetAttr("password")),
                                               str_client,
                                               str_location });

      string str_function = "";

      if (vDK.y(command, "LIST_TABLES"))
      {
        str_function = vBf.vh(vEu.n, "*");
      }
      else if (vDK.y(command, "LIST_COLUMNS"))
      {
        str_function = vBf.vh(vEu.n, System.Security.SecurityElement.Escape(data));
      }
      else if (vDK.y(command, "SELECT"))
      {
        // With a result id, readMore is sent for the object in data instead of a new readByQuery.
        if (vBf.uH(resultId))
        {
          // The Query attribute is inserted as it stands, while the field list and object name are
          // escaped here.
          string str_countPage = vWK_Query.GetAttr("Query");
          string str_selFields = System.Security.SecurityElement.Escape(vWK_Query.GetAttr("IntacctColumns"));
          // A pagesize line is added only for sizes 1 to 99; -1 and anything 100 or above leave it
          // out.
          string str_pageSize = (pageSize > 0 && pageSize < 100  ? vBf.vh(vEu.F, "" + pageSize) : "");
          str_function = vBf.vh(vEu.a, new string[] { System.Security.SecurityElement.Escape(data), str_selFields, str_countPage, str_pageSize });
        }
        else
        {
          str_function = vBf.vh(vEu.b, System.Security.SecurityElement.Escape(data));
        }
      }
      else if (vDK.y(command, "INSERT") || vDK.y(command, "UPDATE"))
      {
        // For INSERT and UPDATE, the RequestXML attribute is used verbatim as the function body.
        str_function = vWK_Query.GetAttr("RequestXML");
      }
      else if (vDK.y(command, "DELETE"))
      {
        // The object comes from bzt's table attribute (escaped), and the keys from the query's
        // DeleteKeys attribute as given.
        str_function = vBf.vh(vEu.T, new string[] { System.Security.SecurityElement.Escape(bzt.GetAttr("table")), vWK_Query.GetAttr("DeleteKeys") } );
      }
      else if (vDK.y(command, "BULK"))
      {
        str_function = data;
      }

      string str_content = vBf.vh(vEu.bzq, str_function);

      s_return = vBf.vh(vEu.k, new string[] { str_ctl, str_auth, str_content  });

      return s_return;
    }

    /// <summary>
    /// Without column metadata, underscores become dots and the name is lowercased, so "Order_Line"
    /// gives "order.line". With metadata, only names containing an underscore are looked up: the
    /// first column with a matching ColumnName gives its other:internalName. Otherwise the name is
    /// returned unchanged.
    /// </summary>
    public static string D(vAm<vWK> columns, string name) {
      if (columns == null) {
        return(name.Replace("_", ".").ToLower());
      }
      if (name.IndexOf("_") > -1) {
        vDr<vWK> vWK_Enum = columns.R();
        while (vWK_Enum.MoveNext()) {
          vWK vWK_fld = vWK_Enum.get_Current();
          if (vDK.y(name, vWK_fld.GetAttr("ColumnName"))) { return(vWK_fld.GetAttr("other:internalName")); }
        }
      }
      return(name);
    }

    /// <summary>
    /// Returns the isKey flag, or other:isDeleteKey when deleteKey is true, of the first column
    /// whose ColumnName matches. It returns false when columns is null or nothing matches.
    /// </summary>
    public static bool P(vAm<vWK> columns, string name, bool deleteKey) {
      if (columns == null) return false;
      vDr<vWK> vWK_Enum = columns.R();
      while (vWK_Enum.MoveNext()) {
        vWK vWK_fld = vWK_Enum.get_Current();
        if (!deleteKey) {
          if (vDK.y(name, vWK_fld.GetAttr("ColumnName"))) { return(vBf.m(vWK_fld.GetAttr("isKey"), false)); }
        }
        else {
          if (vDK.y(name, vWK_fld.GetAttr("ColumnName"))) { return(vBf.m(vWK_fld.GetAttr("other:isDeleteKey"), false)); }
        }
      }
      return(false);
    }

    public static bool V(vAm<vWK> columns, string name) {
      return(vEu.P(columns, name, false));
    }

    /// <summary>
    /// Returns false and sends nothing unless nr.l reports a type other than dbNormal for the query
    /// and TempSelectTable names a table. Otherwise it maps the type to create, update or delete
    /// and reads the schema through t and the rows through tempTables.j. It builds batches of up to
    /// BatchLimit rows, sends each as a BULK request and returns true even when no rows were sent.
    /// </summary>
    protected internal bool R() {

      bool isBulk = false;
      vlu vlu_lang = (vlu)bzs.gW("language.service");
      vWK vWK_Query = vlu_lang.gM("_query");
      string strCRUD = "";

      // Get YY_DATATABLE type
      nr.bu dbtab = nr.l(vWK_Query);
      // Get YY_DtTable Name
      string dtname = vWK_Query.GetAttr("TempSelectTable");

      if ((! (dbtab == nr.bu.dbNormal)) && (! vBf.uH(dtname))) {

        // Any exception from this call is ignored.
        try {
          tempTables.D(dtname);
        }
        catch (Exception ex) {}

        if (dbtab == nr.bu.dbInsert) { strCRUD = "create"; }
        else if (dbtab == nr.bu.dbUpdate) { strCRUD = "update"; }
        else if (dbtab == nr.bu.dbDelete) { strCRUD = "delete"; }

        vWK vWK_Connection = vlu_lang.gM("_connection");
          
        tempTables = new nr(bzs);

        int limitCRUD = vEu.BatchLimit;
        isBulk = true;

        string tabname = vWK_Query.GetAttr("table");

        // Builder for the delete statement of the current batch
        vDI vDI_Output = new vDI();
        // Collection to hold all CRUD statements
        vAs vAS_crud = new vAs();
        vAE vAE_crtSchema = t(tabname);

        vAs vAS_batchKeyNames = new vAs();
        vAs vAS_BatchKeyValues = new vAs();

        vWK[] vWK_BatchRows = tempTables.j(dtname);

        // Split out the comma's separated column selected in queried with quick demlimitd back
        string[] strColSelected = vBf.vZ(vWK_Query.GetAttr("TempTableColumns"));
        string[] strBulkCol = vBf.vZ(vWK_Query.GetAttr("BulkOperationColumns"));

        // Columns read from the temporary table pair by position with bulk columns, so the two
        // lists must have the same length.
        if (! (strColSelected.Length == strBulkCol.Length)) { throw new vuK("SalesforceException", "The number of columns used for the batch query does not match the number of columns requested from the temporary table. Please check the batch query."); }

        if (vWK_BatchRows.Length > 0) {
          int intCnt = 0;
          vAS_batchKeyNames.Add(strCRUD);
          vAS_BatchKeyValues.Add("");

          for (int y = 0; y < vWK_BatchRows.Length; y++) {
            if (! strCRUD.Equals("delete")) {

              for (int z = 0; z < strColSelected.Length; z++) {

                String colName = strColSelected[z];
                String colBulkName = strBulkCol[z];

                String colValue = vWK_BatchRows[y].GetAttr(colName);
                // t stores each vEc under its lowercased column name, so the bulk name is
                // lowercased for this lookup.
                vEc vAlias_var = (vEc)(vAE_crtSchema.h(colBulkName.ToLower()));

                if (! vBf.uH(colValue)) {

                  // Values are converted by the schema data type in l. A double is parsed under
                  // the service's culture setting, or the current culture, and written
                  // invariantly, so "1,5" under de-DE becomes "1.5".
                  if (vAlias_var.l.Equals("datetime")) {
                    colValue = vBB.R(colValue, false, true).N("");
                  }
                  else if (vAlias_var.l.Equals("date")) {
                    colValue = vBB.R(colValue, false, true).N("yyyy-MM-dd");
                  }
                  else if (vAlias_var.l.Equals("double")) {
                    string strCulture = bzs.go("culture");
                    if (! vBf.uH(strCulture)) {
                      double dblCol = Double.Parse(colValue, System.Globalization.CultureInfo.GetCultureInfo(strCulture));
                      colValue = dblCol.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    } else {
                      double dblCol = Double.Parse(colValue, System.Globalization.CultureInfo.CurrentCulture);
                      colValue = dblCol.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                  }

                }

                // Create the Optimized XML
                vAS_batchKeyNames.Add(strCRUD + "/" + tabname + "[" + intCnt + "]/" + vAlias_var.A.Replace(".","/"));
                // The path added just above uses the row's index within the current batch, e.g.
                // the third row of ORDER with internal name ship.city gives
                // create/ORDER[2]/ship/city.
                vAS_BatchKeyValues.Add(colValue);
              } // End of looping column

            } else { // is delete

              // The first row of a delete batch opens the delete, object and keys elements; later
              // rows add only a comma, giving keys such as 999,111,11111.
              if (intCnt == 0) { // One Delete

                // Open Batch and Keys per CRUD Batch (<delete><object>ORDER</object><keys>999</keys></delete>)
                vDI_Output.Bu("<" + strCRUD + ">");
                vDI_Output.Bu("<object>" + System.Security.SecurityElement.Escape(tabname) + "</object>");
                vDI_Output.Bu("<keys>");

              }
              else {
                // Use demlimiters inside keys
                // <delete><object>ORDER</object><keys>999,111,11111</keys></delete>
                vDI_Output.Bu(",");
              }

              for (int z = 0; z < strColSelected.Length; z++) {

                String colName = strColSelected[z];
                String colBulkName = strBulkCol[z];
                String colValue = vWK_BatchRows[y].GetAttr(colName);
                vEc vAlias_var = (vEc)(vAE_crtSchema.h(colBulkName.ToLower()));

                // Only the first selected column flagged as delete key supplies the row's key.
                if (vAlias_var.bzv == true) {
                  vDI_Output.Bu(System.Security.SecurityElement.Escape(colValue));
                  break;
                }

              } // column

            }

            // For CRUD we open and close a tag, Intacct limits batches to 100 {Not greater than 100}
            intCnt++;
            // At BatchLimit rows, a delete batch is closed and a fresh builder started; a create
            // or update batch is turned into XML through vgu and its lists are cleared.
            if (intCnt == limitCRUD) {
              if (strCRUD.Equals("delete"))
              {
                // Close Keys and CRUD
                vDI_Output.Bu("</keys>");
                vDI_Output.Bu("</" + strCRUD + ">");
                vAS_crud.Add(vDI_Output.ToString());
                vDI_Output = new vDI();
              }
              else
              {
                // CLOSE
                vgu vgu_xmlData = new vgu(vAS_batchKeyNames, vAS_BatchKeyValues);
                vgu_xmlData.y(false);
                vAS_crud.Add(vgu_xmlData.ToString());
                vAS_batchKeyNames.Clear();
                vAS_BatchKeyValues.Clear();
              }
              intCnt = 0;
            }
          } // row

          // Get any left over
          if ((strCRUD.Equals("delete")) && (! vDI_Output.ToString().Equals(""))) {
            // CLOSE KEYS
            vDI_Output.Bu("</keys>");
            // Closes the last partial delete batch; for example, 250 rows give batches of 100, 100
            // and 50.
            vDI_Output.Bu("</" + strCRUD + ">");
            vAS_crud.Add(vDI_Output.ToString());
          }
          else if (vAS_batchKeyNames.q() > 1) { // We have some left over
            // The last partial create or update batch is turned into XML the same way as a full
            // one.
            vgu vgu_xmlData = new vgu(vAS_batchKeyNames, vAS_BatchKeyValues);
            vgu_xmlData.y(false);
            vAS_crud.Add(vgu_xmlData.ToString());
          }

        }

        if (vAS_crud.q() > 0) {

          // Clear local vector from last pass
          S.Clear();

          // Each batch goes out as its own BULK envelope, overwriting the "data" attribute each
          // time, and the returned rows of every batch are appended to S.
          for (int i = 0; i < vAS_crud.q(); i++) {

            // Construct the request
            string requestString = this.N("BULK", vAS_crud.t(i).ToString());

            // Pass the message back and get the response
            bzt.SetAttr("data",requestString);
            vWK[] vWK_results = ((vuj)bzs).Ag(new vEf(), bzt);

            // Collect each returned row
            foreach (vWK vWK_row in vWK_results) { 
              S.Add(vWK_row);
            }

          }

        }

        tempTables.D(dtname);

      }

      return(isBulk);
    }

    /// <summary>
    /// Writes one LastResultInfo row per response row. The key column, plus the delete-key column
    /// when it differs, is declared as VARCHAR 255 and passed to tempTables.c. The Success,
    /// ErrorStatusCode, ErrorMessage and ErrorDescription positions, and the key columns, are then
    /// found by name in the array it returns.
    /// </summary>
    protected internal void V(vAK<vWK> rows) {
      if (tempTables == null) { tempTables = new nr(bzs); }

      int intCols = 1;
      if (!keyColumn.Equals(deleteKeyColumn)) { intCols++; }

      Eu[] eany = new Eu[intCols];
      eany[0] = new Eu(keyColumn, "VARCHAR", 255);
      if (intCols == 2) {
        eany[1] = new Eu(deleteKeyColumn, "VARCHAR", 255);
      }

      try {
        tempTables.D("LastResultInfo");
      }
      catch (Exception ex) {}
      Eu[] LastResultsInformation = tempTables.c(eany);

      resultColumns = new vAg<string, int>();
      int r_status = -1;
      int r_message = -1;
      int r_details = -1;
      int r_actionToResolve = -1;

      int c_firstFld = -1;
      int c_secondFld = -1;

      // Set the location of each row
      for (int i=0;i<LastResultsInformation.Length;i++) {
        if (LastResultsInformation[i].l().Equals("Success")) { r_status = i; }
        else if (LastResultsInformation[i].l().Equals("ErrorStatusCode")) { r_message = i; }
        else if (LastResultsInformation[i].l().Equals("ErrorMessage")) { r_details = i; }
        else if (LastResultsInformation[i].l().Equals("ErrorDescription")) { r_actionToResolve = i; }
        else if (LastResultsInformation[i].l().Equals(keyColumn)) {
          c_firstFld = i;
        } else if ((LastResultsInformation[i].l().Equals(deleteKeyColumn)) && (! keyColumn.Equals(deleteKeyColumn)) ) { c_secondFld = i; }
      }

      resultColumns.e("Success", r_status);
      resultColumns.e("ErrorStatusCode", r_message);
      resultColumns.e("ErrorMessage", r_details);
      resultColumns.e("ErrorDescription", r_actionToResolve);
      if (c_firstFld != -1) { resultColumns.e(keyColumn, c_firstFld); }
      if (c_secondFld != -1) { resultColumns.e(deleteKeyColumn, c_secondFld); }

      // Loop over all Rows
      foreach (vWK vWK_row in rows) {

        // Get Outcome of Insert
        String retStatus = vWK_row.GetAttr("status");
        // Six values when a separate delete-key column exists, otherwise five.
        string[] strInsertRow = new string[c_secondFld != -1 ? 6 : 5];

        //Success
        strInsertRow[resultColumns.c("Success")] = retStatus.Equals("success")+"";

        //StatusCode
        strInsertRow[resultColumns.c("ErrorStatusCode")] = (vBf.uH(vWK_row.GetAttr("errorstatuscode"))) ? "0" : vWK_row.GetAttr("errorstatuscode");

        //Message
        strInsertRow[resultColumns.c("ErrorMessage")] = (vBf.uH(vWK_row.GetAttr("errormessage"))) ? "" : vWK_row.GetAttr("errormessage");

        //ActionToResolve
        strInsertRow[resultColumns.c("ErrorDescription")] = "";

        if (c_firstFld != -1) {
          strInsertRow[resultColumns.c(keyColumn)] = vWK_row.GetAttr(keyColumn);
        }

        if (c_secondFld != -1) {
          strInsertRow[resultColumns.c(deleteKeyColumn)] = vWK_row.GetAttr(deleteKeyColumn);
        }

        tempTables.K("LastResultInfo", LastResultsInformation, strInsertRow);

      }

    }

    /// <summary>
    /// Returns the index of the first element that matches, or -1. With exactCase false, vDK.y is
    /// tried before plain Equals.
    /// </summary>
    public static int X(string[] values,string value, bool exactCase){
      for (int i = 0; i < values.Length; i++) {
        if (!exactCase && vDK.y(value, values[i])) { return(i); }
        if (value.Equals(values[i])) { return(i); }
      }
      return(-1);
    }

    /// <summary>
    /// Fetches the table's column metadata through an Iy request with query:table and sysresults
    /// set. It returns a vEc per field, keyed by lowercased column name. When several columns are
    /// flagged as key or delete key, the last one read sets keyColumn or deleteKeyColumn.
    /// </summary>
    protected internal vAE t(string table) {
      vAE vlookup = new vAE();
      vlu vlu_lang = (vlu)bzs.gW("language.service");
      vWK vWK_Connection = vlu_lang.gM("_connection");
      vWK vWK_Execute = bzs.gS();
      vWK_Execute.SetAttr("query:table", table);
      vWK_Execute.SetAttr("sysresults","TRUE");
      vWK_Execute.SetAttr("connectionobject", vWK_Connection.GetAttr("connectionobject"));
      vWK[] vWK_fields = ((vuj)bzs).Ag(new Iy(), vWK_Execute);

      for (int y = 0; y < vWK_fields.Length; y++) {
        vWK vWK_fld = vWK_fields[y];
        vEc vAlias_var = new vEc();
        vAlias_var.v = vWK_fld.GetAttr("columnname");
        vAlias_var.l = vWK_fld.GetAttr("systemdatatype");
        vAlias_var.A = vWK_fld.GetAttr("other:internalName");
        vAlias_var.Q = vBf.m(vWK_fld.GetAttr("iskey"), false);
        vAlias_var.bzv = vBf.m(vWK_fld.GetAttr("other:isDeleteKey"), false);
        vAlias_var.S = vBf.m(vWK_fld.GetAttr("isreadonly"), false);
        vlookup.b(vAlias_var.v.ToLower(), vAlias_var);

        if (vAlias_var.Q) {
          keyColumn = vAlias_var.v;
        }
        if (vAlias_var.bzv) {
          deleteKeyColumn = vAlias_var.v;
        }

      }
      return(vlookup);
    }

  }

}
