/*
 * Implements NetSuite operations on the kHY base: building an .rsd schema file from sampled
 * saved-search rows, deleting selected records, listing enumeration values of a native table,
 * forwarding a request, and running a named operation. Each operation starts in eC with the klN it
 * is handed, puts request attributes on bzx or on a request koe, clears bzw, runs a table lookup
 * or search through fK or T with this as the receiver, and then, in most cases, reads bzw. Every
 * class with the qH interface has an eZ that appends what it receives to bzw, so each step clears
 * bzw right before a call whose results it reads. QC returns each operation's input and output
 * description.
 */
using System;
using System.Text;

namespace dno150b {
  /// <summary>
  /// A tree node: every string field starts as an empty string and Children starts as its own kBe,
  /// so a new node has no null members.
  /// </summary>
  sealed class SearchNode {
    public string Name = "";
    public string Label = "";
    public string Type = "";
    public string Value = "";
    public string Path = "";
    public string Namespace = "";
    public string Description = "";
    public kBe<SearchNode> Children = new kBe<SearchNode>();
  }

  /// <summary>
  /// Samples the rows of a saved search and writes an .rsd schema whose column types come from the
  /// values seen. Regular columns collect in the dict field and custom fields in a local
  /// dictionary, and each group is sorted by name before it is written.
  /// </summary>
  class CreateSavedSearchSchemaOperation : kHY, mk, qH {
    #region capabilities request
    /// <summary>
    /// SavedSearch, SavedSearchId and SearchType are marked required, ResultsToSample defaults to
    /// 50, and Result, SchemaFile and Columns name the outputs that eC sets at its end.
    /// </summary>
    public string QC() {
      StringBuilder sb = new StringBuilder();
      sb.Append("<rsb:info                     \tdesc='Creates the schema for the tables specified at location.'>");
      sb.Append("<input name='SavedSearch'      desc='The name of the saved search. This will be the name of the resulting table.'  required='true'/>");
      sb.Append("<input name='SavedSearchId'    desc='The internalid of the saved search.' required='true'/>");
      sb.Append("<input name='SearchType'       desc='The type of search being used.' required='true' values='Account,AccountingPeriod,AppDefinition,AppPackage,AssemblyItem,Bin,Budget,CalendarEvent,Campaign,Classification,Contact,Customer,CustomerMessage,CustomRecord,Department,Employee,EntityGroup,File,Folder,GiftCertificate,GroupMember,InventoryNumber,Item,Issue,Job,Location,LotNumberedAssemblyItem,ManufacturingCostTemplate,ManufacturingOperationTask,ManufacturingRouting,Message,Nexus,Note,Opportunity,OtherNameCategory,Partner,PhoneCall,PriceLevel,PricingGroup,ProjectTask,PromotionCode,RevRecSchedule,RevRecTemplate,SalesRole,SerializedAssemblyItem,Solution,SiteCategory,Subsidiary,SupportCase,Task,TimeBill,Topic,Transaction,Vendor'/>");
      sb.Append("<input name='SavedSearchDescription' desc='An optional description of the saved search.'/>");
      sb.Append("<input name='ResultsToSample'  desc='An integer designating the number of results to sample.' default='50'/>");
      sb.Append("<output name='Result' \t\t\t    desc='Returns Success or Failure.'/>");
      sb.Append("<output name='SchemaFile' \t\t  desc='The generated schema file.'/>");
      sb.Append("<output name='Columns' \t\t    desc='The number of columns found.'/>");
      sb.Append("</rsb:info>");
      string s = sb.ToString();
      return s;
    }
    #endregion

    #region operation set up and initialization
    /// <summary>
    /// Kept so the end of eC writes the result, schema path and column count to the same item eC
    /// was handed.
    /// </summary>
    klN input = null;

    //This gets set to whatever is the entry of the map.
    public void eC(klN pn) {
      input = pn;
      koe request = pn.Nx();
      kJe.RN(pn.gZ(), request, false);
      kHk.U(pn, request);

      kYg lx = (kYg)pn.NI("language.service");
      this.P = lx.Nf("_connection");

      // The connection's location attribute is the folder for the schema file; the check below
      // throws with the "must be set" message before any request is sent.
      string sf = this.P.GetAttr("location");
      if (kJe.kx(sf))
      {
        throw kvB.q("CreateSavedSearchSchema", 
          "The Location connection string property must be set. The Location is the folder where schema files are created and it must be specified to define new schemas.",
          new object[0]);
      }
      // Defaults to 2013_1 when the connection gives no version, and is spliced into every
      // namespace URI below, as in urn:messages_2013_1.platform.webservices.netsuite.com.
      string sVersion = "2013_1";
      if (!kJe.kx(this.P.GetAttr("version")))
      {
        sVersion = this.P.GetAttr("version");
      }

      // Only used to choose the custom field key later: a value above 2013 selects scriptid, and
      // anything else, including the 2013 kept for a version shorter than four characters, selects
      // internalid.
      int iVersion = 2013;
      if (sVersion.Length >= 4)
      {
        iVersion = kJe.kf(kTu.S(sVersion, 0, 4));
      }

      // The pagestosample input, when given, is passed on as the request's pagesize.
      if (!kJe.kx(pn.NA("pagestosample")))
      {
        request.SetAttr("pagesize", pn.NA("pagestosample"));
      }

      //determine the search to use based upon the type
      string sNamespaceURI = "";
      string sTableName = pn.NA("SearchType");
      string sPlatformNS = "";
      string sSearchName = "";
      // GroupMember, Item and Transaction get fixed namespaces and search names; every other type
      // is resolved through the table lookup in the else branch.
      if (sTableName.Equals("GroupMember")) {
        sNamespaceURI = "urn:common_" + sVersion + ".platform.webservices.netsuite.com";
        sSearchName = "GroupMemberSearchBasic";
      } else if (sTableName.Equals("Item")) {
        sNamespaceURI = "urn:accounting_" + sVersion + ".lists.webservices.netsuite.com";
        sSearchName = "ItemSearchAdvanced";
      } else if (sTableName.Equals("Transaction")) {
        sNamespaceURI = "urn:sales_" + sVersion + ".transactions.webservices.netsuite.com";
        sSearchName = "TransactionSearchAdvanced";
      } else {
        //look up the search type to get its namespace and search name
        request.SetAttr("tablename", sTableName);
        request.SetAttr("connectionobject", kHk.E(pn));
        // Emptied so that item 0, read after fK, is this table's lookup result and not a leftover
        // from earlier.
        bzw.Clear();
        ((kli)(object)pn).fK(new mo(), request, this);

        koe zx = (koe)bzw.W(0);
        sNamespaceURI = zx.GetAttr("namespaceuri");
        sSearchName = zx.GetAttr("searchname");
      }

      //get the interal id of the search to run from input
      request.SetAttr("searchid", pn.NA("SavedSearchId"));
      request.SetAttr("pageindex", "0");

      //build the constraints query for getSearchRows
      bzw.Clear();
      // The savedSearchId attribute is added to searchRecord only when an id was given, and the id
      // passes through kJe.kZ first.
      if (!kJe.kx(pn.NA("savedsearchid")))
      {
        sPlatformNS = " platformSearch:savedSearchId=\"" +
          kJe.kZ(pn.NA("savedsearchid")) + "\"";
      }
      // For version 2013_1, SearchType Item and an id, this yields a search element in
      // urn:messages_2013_1.platform.webservices.netsuite.com holding a searchRecord with
      // xmlns:platformSearch set to urn:accounting_2013_1.lists.webservices.netsuite.com, xsi:type
      // platformSearch:ItemSearchAdvanced and platformSearch:savedSearchId; {3} brings its own
      // leading space.
      string sQuery = string.Format("<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">" +
      "\r\n" +
      "  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n" +
      "  </searchRecord>\r\n</search>", sVersion, 
      sNamespaceURI, sSearchName, sPlatformNS);

      request.SetAttr("query", sQuery);
      // The loop below reads the rows left in bzw after this call, which is why bzw was cleared
      // just before building the query.
      T(new kvu(), pn, request, this);

      // seenNames is shared by regular and custom columns and tells a first sighting, which
      // creates a column, from a repeat, which reuses the stored one; hashddata gathers every
      // custom field key seen in any row so far.
      kBd seenNames = new kBd();
      kBd hashddata = new kBd();
      kBx<string, ColumnInfo> customdict = new kBx<string, ColumnInfo>();

      //iterate over this data to determine new column information
      for (int i = 0; i < bzw.T(); i++)
      {
        // Built per row so a name listed twice in one row is typed once for that row;
        // customfieldlist attributes are left to the custom field pass.
        kBd rowColumns = new kBd();

        koe var = (koe)bzw.W(i);

        // Get all the attribute names defined in the incoming data
        string[] names = var.ListAttrs("netsuite:*");
        for (int j = 0; j < names.Length; j++)
        {
          if (!names[j].StartsWith("netsuite:customfieldlist") && 
            !rowColumns.Contains(names[j]))
          {
            rowColumns.Add(names[j]);
          }
        }

        string sCustomField = "netsuite:customfieldlist_customfield_internalid";
        if (iVersion > 2013)
        {
          sCustomField = "netsuite:customfieldlist_customfield_scriptid";
        }
        for (int j = 0; j < var.GetAttrCount(sCustomField); j++)
        {
          if (!hashddata.Contains(var.GetAttr(sCustomField, j)))
          {
            hashddata.Add(var.GetAttr(sCustomField, j));
          }
        }

        for (int j = 0; j < rowColumns.T(); j++)
        {
          ColumnInfo column = new ColumnInfo();
          // Substring(9) drops the nine-character netsuite: prefix, and the value is read with the
          // prefix restored before _searchvalue is removed, so the lookup uses the attribute's
          // real name.
          column.Name = ((string)rowColumns.W(j)).Substring(9);
          string snlValue = var.GetAttr("netsuite:" + column.Name);

          // Removing _searchvalue folds netsuite:x and netsuite:x_searchvalue, for example, into
          // one column named x.
          column.Name = column.Name.Replace("_searchvalue", "");

          if (!seenNames.Contains(column.Name))
          {
            seenNames.Add(column.Name);
            column.Description = "The SavedSearch column " + column.Name + ".";
            column.DataType = "unknown";
          } else {
            // A repeated name continues from the column held in dict, so its type is refined with
            // this row's value instead of restarting from unknown.
            column = dict.a(column.Name);
          }

          //look at the data to determine the type
          column.DataType = DetectType(column, snlValue);

          //put the item back and replace what was in there
          dict.V(column.Name, column);
        }

        // hashddata holds keys from all rows so far, while j also indexes this row's searchvalue
        // lists, so each key is paired with the value at the same position in the current row.
        for (int j = 0; j < hashddata.T(); j++)
        {
          ColumnInfo column = new ColumnInfo();
          column.Name = (string)hashddata.W(j);

          if (!seenNames.Contains(column.Name)) {
            seenNames.Add(column.Name);
            column.IsCustom = true;
            column.DataType = "unknown";
          } else {
            column = customdict.a(column.Name);
          }

          string sValue = "";
          // An internalid value comes first: the column gets an _internalId suffix and no type
          // detection, so a new one stays unknown and is written as string; otherwise a plain
          // searchvalue at the same position drives DetectType.
          if (var.GetAttrCount("netsuite:customfieldlist_customfield_searchvalue_internalid") > j &&
            !kJe.kx(var.GetAttr("netsuite:customfieldlist_customfield_searchvalue_internalid", j)))
          {
            column.Name = column.Name + "_internalId";
            sValue = var.GetAttr("netsuite:customfieldlist_customfield_searchvalue_internalid",
              j);
          } else if (var.GetAttrCount("netsuite:customfieldlist_customfield_searchvalue") > j &&
            !kJe.kx(var.GetAttr("netsuite:customfieldlist_customfield_searchvalue", j)))
          {
            sValue = var.GetAttr("netsuite:customfieldlist_customfield_searchvalue", j);
            column.DataType = DetectType(column, sValue);
          }

          //put the item back and replace what was in there now that 
          //there is a type associated with it
          column.Description = "The CustomField column " + column.Name + ".";
          // Stored under the possibly suffixed name, so an id-valued field is kept as
          // name_internalId.
          customdict.V(column.Name, column);
        }
      }

      //order the dictionaries so that they are consistent
      kBe<ColumnInfo> sorteddict = SortColumns(dict);
      kBe<ColumnInfo> sorteddictcustom = SortColumns(customdict);

      //create the output to the file system
      string yname = input.NA("SavedSearch");
      string sDescription = input.NA("SavedSearchDescription");
      if (sDescription == null || sDescription.Equals("")) {
        sDescription = "The SavedSearch " + yname + ".";
      }
      // The location gets kBf.ND() appended unless it already ends with it, and the file name is
      // then appended directly.
      if (!sf.EndsWith(kBf.ND())) {
        sf += kBf.ND();
      }
      //change the name portion
      string usefilename = kJe.kP(yname);
      if (usefilename.IndexOf('_') == 0)
      {
        usefilename = kTu.a(usefilename, 1);
      }

      string sFilename = usefilename + ".rsd";
      sf += sFilename;

      // Write into the write stream
      StringBuilder sb = new StringBuilder();
      sb.Append("");
      sb.Append("  <rsb:info title=\"" + usefilename + 
        "\" description=\"" + kJe.kZ(sDescription) + "\">" + "\r\n\r\n");

      //output the columns
      for (int i = 0; i < sorteddict.H(); i++)
      {
        ColumnInfo pzx = sorteddict.S(i);
        // Columns still unknown after sampling are written as string; IsCustom is concatenated as
        // a bool, giving True or False in the output.
        if (pzx.DataType.Equals("unknown"))
        {
          pzx.DataType = "string";
        }
        sb.Append("    <attr name='" + pzx.Name + "' xs:type='" + pzx.DataType +
          "' description='" + pzx.Description + "'" +
          " other:iscustom='" + pzx.IsCustom + "' " +
          " readonly='true'/>\r\n");
      }
      // Custom columns follow all regular ones, each group in its own name order, so sorting never
      // mixes the two groups.
      for (int i = 0; i < sorteddictcustom.H(); i++)
      {
        ColumnInfo pzx = sorteddictcustom.S(i);
        if (pzx.DataType.Equals("unknown"))
        {
          pzx.DataType = "string";
        }
        sb.Append("    <attr name='" + pzx.Name + "' xs:type='" + pzx.DataType +
          "' description='" + pzx.Description + "'" +
          " other:iscustom='" + pzx.IsCustom + "' " +
          " readonly='true'/>\r\n");
      }
      
      // rows@next is declared as an input, per its description for paging through NetSuite
      // results, and is not counted as a column.
      sb.Append("    <input name='rows@next' xs:type='string' " + 
        "description='This is a system column used to page through the results in NetSuite.'/>\r\n");
      sb.Append("  </rsb:info>" + "\r\n\r\n\r\n\r\n");

      // The GET script fixes savedsearchid and searchtype to this run's values and calls
      // netsuiteadoExecuteSavedSearch, pushing its results.
      sb.Append("<rsb:script method='GET'>" + "\r\n");
      sb.Append("  <rsb:set attr='savedsearchid' value='" + pn.NA("SavedSearchId") + "'/>\r\n");
      sb.Append("  <rsb:set attr='searchtype' value='" + sTableName + "'/>\r\n");
      sb.Append("  <rsb:call op='netsuiteadoExecuteSavedSearch'>\r\n");
      sb.Append("    <rsb:push/>\r\n");
      sb.Append("  </rsb:call>\r\n");
      sb.Append("\r\n" + "</rsb:script>" + "\r\n\r\n\r\n");
      sb.Append("</rsb:script>");
      kJe.H(
        input,
        sb.ToString(),
        sf,
        false);

      // columns reports the count of dict, the regular columns only; custom columns are written to
      // the file but not counted.
      input.QQ("result", "success");
      input.QQ("schemafile", sf);
      input.QQ("columns", "" + dict.T());

      input.Qe("Schema: " + yname + ".rsd",
        "The schema " + sf + " was created.");
    }

    #region private methods
    kBx<string, ColumnInfo> dict = new kBx<string, ColumnInfo>();

    /// <summary>
    /// Refines p.DataType from one sample value and returns it; string is final and returns at
    /// once. Example for an unknown column: "12" becomes integer when kJe.kc accepts it and kJe.kf
    /// does not throw, and a later "abc" fails kJe.kc and turns integer into string.
    /// </summary>
    string DetectType(ColumnInfo p, string s) {
      if (kJe.kx(s) || p.DataType.Equals("string"))
      {
        return p.DataType;
      }

      //internal ids are kept as strings
      if (p.Name.IndexOf("internalid") != -1)
      {
        p.DataType = "string";
      }

      // A column already typed integer or double is rechecked with each value: a value passing
      // kJe.kc sets integer or double again, so a double column can return to integer, and any
      // other value drops it to string.
      if (p.DataType.Equals("unknown") ||
        p.DataType.Equals("integer") ||
        p.DataType.Equals("double"))
      {
        //determine if it is a numeric value
        if (kJe.kc(s))
        {
          //check to see if it will cast to an int.
          try
          {
            kJe.kf(s);
            p.DataType = "integer";
          } catch (Exception) {
            //determine if it is a decimal type
            p.DataType = "double";
          }
        } else if (p.DataType.Equals("integer") ||
          p.DataType.Equals("double"))
        {
          p.DataType = "string";
        }
      }

      // Reached as unknown only when the value failed kJe.kc; true or false in any letter case
      // gives boolean, and any other value in a boolean column gives string.
      if (p.DataType.Equals("unknown") ||
        p.DataType.Equals("boolean"))
      {
        if (s.ToLower().Equals("false") ||
          s.ToLower().Equals("true"))
        {
          p.DataType = "boolean";
        } else if (p.DataType.Equals("boolean"))
        {
          p.DataType = "string";
        }
      }

      //determine if it is a datetime
      if (p.DataType.Equals("unknown") ||
        p.DataType.Equals("datetime"))
      {
        // A column still unknown, or already datetime, is datetime only while kJu.d does not
        // throw; any exception makes it string, so a datetime column cannot come back once one
        // value fails.
        try {
          kJu.d(s, "");
          p.DataType = "datetime";
        } catch (Exception) {
          p.DataType = "string";
        }
      }
      if (p.DataType.Equals("unknown"))
      {
        //set the value to be a default string
        p.DataType = "string";
      }

      return p.DataType;
    }

    /// <summary>
    /// Builds the list by insertion: each key from columns.X() is placed before the first entry
    /// whose Name compares greater with string.CompareTo, or appended if none does, so equal names
    /// keep arrival order. Keys b, a, c give a, b, c: a lands at index 0 and c is appended. Keys
    /// match Name because both dictionaries store under column.Name. Cost grows with the square of
    /// the column count.
    /// </summary>
    kBe<ColumnInfo> SortColumns(kBx<string, ColumnInfo> columns) {
      kBe<ColumnInfo> l = new kBe<ColumnInfo>();
      kBH ide = columns.X();
      while (ide.NP())
      {
        string skey = (string)ide.Nr();
        bool useit = false;
        for (int i = 0; i < l.H(); i++)
        {
          string kt = l.S(i).Name;

          if (skey.CompareTo(kt) < 0)
          {
            l.G(columns.a(skey), i);
            useit = true;
            break;
          }
        }
        if (!useit)
        {
          l.Add(columns.a(skey));
        }
      }
      return l;
    }

    /// <summary>
    /// Appends each item it receives to bzw; eC clears bzw before every call whose results it
    /// reads.
    /// </summary>
    public void eZ(koe pn) {
      bzw.Add(pn);
    }
    #endregion
    #endregion

    /// <summary>
    /// Name, DataType and Description start null and are set in eC; DataType starts at unknown and
    /// is refined by DetectType, and IsCustom marks entries from custom field lists.
    /// </summary>
    internal sealed class ColumnInfo {
      public string Name;
      public string DataType;
      public string Description;
      public bool IsHidden = false;
      public bool IsCustom = false;
    }
  }

  /// <summary>
  /// Deletes the selected rows of one table: ordinary record tables get one RecordRef or
  /// CustomRecordRef per row, while list-backed tables get a record built by a from the table's
  /// current rows after ClearListEntries nulls the selected entries.
  /// </summary>
  class DeleteOperation : kHY, mk, qH {
    #region capabilities request
    /// <summary>
    /// Returns an empty string rather than a description.
    /// </summary>
    public string QC()
    {
      string sx = "";
      return sx;
    }
    #endregion

    #region operation set up and initialization
    klN input = null;

    //This gets set to whatever is the entry of the map.
    public void eC(klN pn) {
      input = pn;
      T(pn);

      mk ox = new kWf();
      kYg language = (kYg)pn.NI("language.service");
      koe xp = language.Nf("_query");

      // The lookup must yield exactly one table; zero or several matches throw before anything is
      // changed.
      string sTableName = pn.NA("table");
      bzx.SetAttr("tablename", sTableName);
      bzx.SetAttr("connectionobject", kHk.E(pn));

      bzw.Clear();
      ((kli)(object)pn).fK(new mo(), bzx, this);

      //Check that the table was found
      if (bzw.T() == 0)
      {
        throw kvB.q("Delete", "A table could not be " + 
          "found that matches {0}.", 
          new object[] { pn.NA("tablename") });
      }
      else if (bzw.T() > 1)
      {
        throw kvB.q("Delete", 
          "Only one table was requested, yet information for multiple tables was " +
          "returned when searching for {0}", 
          new object[] { pn.NA("tablename") });
      }
      koe zpn = (koe)bzw.W(0);
      // The name returned by the lookup replaces the raw input from here on.
      sTableName = zpn.GetAttr("tablename");

      if (kJe.b(zpn.GetAttr("ishidden"), true))
      {
        throw kvB.q("Delete", "The table {0} is currently "+ 
          "marked as hidden. To display child tables, set the " + 
          "IncludeChildTables connection property to True.",
          new object[] { sTableName });
      }
      bool isCustomTable = kJe.b(zpn.GetAttr("iscustomtable"), false);
      string customType = "";
      if (isCustomTable)
      {
        // For custom tables the lookup's internalid becomes the typeId of every CustomRecordRef
        // built below.
        customType = ((koe)bzw.W(0)).GetAttr("internalid");
      }

      bzx.SetAttr("query:table", sTableName);

      // Remove previous list of columns
      bzw.Clear();

      // Select mode None uses the one koe built from X; any other mode takes the rows o returns
      // for TempSelectTable.
      vs.fT selectMode = vs.X(xp);

      //setup the select query
      koe[] vars = new koe[1];
      koe x = X.Nx();
      kJe.RN(X.gZ(), x, false);
      if (selectMode == vs.fT.None)
      {
        vars[0] = x;
      }
      else
      {
        vars = this.o(xp.GetAttr("TempSelectTable"));
      }

      bzx.SetAttr("limit", xp.GetAttr("limit"));

      string yNS = zpn.GetAttr("namespaceuri");
      // A listname on the table, or a custom table whose searchname is GetList (then with list
      // name customValueList), switches ox from kWf to kvf, which selects the list branch below.
      string sListName = "";
      //if this is a custom list, then operate differently
      if (!kJe.kx(zpn.GetAttr("listname")))
      {
        sListName = zpn.GetAttr("listname");
        ox = new kvf();
      } else if (isCustomTable &&
        zpn.GetAttr("searchname").Equals("GetList"))
      {
        sListName = "customValueList";
        ox = new kvf();
      }

      kBd record = new kBd();
      if (ox is kWf)
      {
        if (!isCustomTable)
        {
          //then build the record
          sTableName = zpn.GetAttr("tablename");
          sTableName = kTu.S(sTableName, 0, 1).ToLower() + 
            kTu.a(sTableName, 1);

          // One baseRef per selected row, each carrying that row's internalid; with select mode
          // None only the first is sent.
          for (int i = 0; i < vars.Length; i++)
          {
            string bId = vars[i].GetAttr("internalid");
            record.Add("    <platformMsgs:baseRef internalId=\"" + bId + 
              "\" type=\"" + sTableName + 
              "\" xsi:type=\"platformCore:RecordRef\"/>");
          }
        }
        else
        {
          //build the custom type items
          for (int i = 0; i < vars.Length; i++)
          {
            string bId = vars[i].GetAttr("internalid");
            record.Add("    <platformMsgs:baseRef internalId=\"" + bId +
              "\" typeId=\"" + customType + 
              "\" xsi:type=\"platformCore:CustomRecordRef\"/>");
          }
        }
      } else if (ox is kvf)
      {
        //build the query object to return the matching results
        bzx.SetAttr("query:table", sTableName);
        // Cleared before the ml search, and its rows are copied into alldata because bzw is
        // emptied again before the write call.
        bzw.Clear();

        //search by table
        ((kli)(object)pn).fK(new ml(), bzx, this);

        //This contains the collection of all the rows returned by the
        //query
        kBd alldata = new kBd();
        for (int i = 0; i < bzw.T(); i++)
        {
          alldata.Add(bzw.W(i));
        }

        string sTable = sTableName;
        if (!kJe.kx(sListName))
        {
          bzx.SetAttr("listnames", sListName);

          //try to get the underlying table name since the table name is a piece 
          //of the response
          if (sTableName.IndexOf('_') > -1)
          {
            sTable = kTu.S(sTableName, 0, sTableName.IndexOf('_'));
          }
        }

        kWJ slookup = null;
        if (isCustomTable) {
          slookup = M("customList");
        } else {
          slookup = M(sTable);
        }

        kBd records = new kBd();
        kBd columns = new kBd();
        kBd internalids = new kBd();
        kBc indexlistvals = new kBc();
        // Custom tables collect every valueid in one list under customList; other tables keep one
        // listid list per internalid, and internalids holds each internalid only the first time
        // ContainsKey is false for it. Rows (7,1), (7,3), (9,2) as internalid and listid give
        // lists [1,3] and [2] and internalids [7,9].
        for (int i = 0; i < vars.Length; i++)
        {
          if (isCustomTable) {
            kBd list = null;
            if (i == 0) {
              list = new kBd();
              indexlistvals.p("customList", list);
            } else {
              list = (kBd)indexlistvals.M("customList");
            }
            list.Add(vars[i].GetAttr("valueid"));

          } else {
            if (!indexlistvals.ContainsKey(vars[i].GetAttr("internalid")))
            {
              internalids.Add(vars[i].GetAttr("internalid"));

              kBd list = new kBd();
              list.Add(vars[i].GetAttr("listid"));

              indexlistvals.p(vars[i].GetAttr("internalid"), list);
            }
            else
            {
              kBd list = (kBd)indexlistvals.M(
                vars[i].GetAttr("internalid"));
              list.Add(vars[i].GetAttr("listid"));
            }
          }
        }

        //get all the list of records
        kBc dict = d(alldata, slookup,
          zpn.GetAttr("tablename"), internalids, columns, this,
          sListName, isCustomTable);

        // Runs before the records are taken from dict, so those passed to a already have the
        // selected entries nulled.
        ClearListEntries(dict, indexlistvals, columns, isCustomTable);

        kBH it = dict.i();
        while (it.NP())
        {
          string s = (string)it.Nr();
          records.Add(dict.M(s));
        }

        // Custom tables pass the lookup's internalid; other tables pass an empty string.
        record = a(alldata, slookup, records, yNS,
          isCustomTable ? zpn.GetAttr("internalid") : "");
      }

      // useasyncservices is read only when the kJe.kx check fails on it; otherwise writes stay
      // synchronous.
      bool useAsync = false;
      if (!kJe.kx(this.P.GetAttr("useasyncservices")))
      {
        useAsync = kJe.b(this.P.GetAttr("useasyncservices"), false);
      }

      //update each result
      if (selectMode == vs.fT.None)
      {
        //based upon the record type, determine the batch write operation that will occur
        if (useAsync) {
          // Async mode swaps kWf for kWd and kvf for kvd, keeping the branch choice made above.
          if (ox is kWf) {
            ox = new kWd();
          } else if (ox is kvf) {
            ox = new kvd();
          }
        }

        // Select mode None sends only the first built record, as record#; every other mode hands
        // the whole record list to S with ox.
        bzx.SetAttr("record#", (string)record.W(0));
        bzw.Clear();
        T(ox, pn, bzx, this);

        // After an async call n handles the outcome; otherwise WriteBackResults reports every item
        // in bzw.
        if (useAsync)
        {
          n(sTableName, true);
        }
        else
        {
          WriteBackResults();
        }
      }
      else
      {
        S(sTableName, ox, record, this, true);
      }
    }

    /// <summary>
    /// For every key in indexlist, clears entries of the matching dict item that the selected rows
    /// name; custom lists clear the first equal valueid plus, where present at that index, value,
    /// isInactive and abbreviation, and other lists null every attribute whose lowercase name is in
    /// record, the columns list from eC.
    /// </summary>
    private void ClearListEntries(kBc dict, 
      kBc indexlist, kBd record, bool isCustomList)
    {
      kBH iset = indexlist.i();
      while (iset.NP())
      {
        string internalid = (string)iset.Nr();
        kBd list = (kBd)indexlist.M(internalid);

        koe zi = (koe)dict.M(internalid);

        //for each entry in list, remove all the entries from zi
        for (int j = 0; j < list.T(); j++)
        {
          string slist = (string)list.W(j);

          if (isCustomList)
          {
            //the entry is for the valueid
            for (int i = 0; i < zi.GetAttrCount("valueid");
                i++)
            {
              if (slist.Equals(zi.GetAttr("valueid", i)))
              {
                zi.SetAttr("valueid", null, i);
                if (zi.GetAttrCount("value") > i)
                {
                  zi.SetAttr("value", null, i);
                }
                if (zi.GetAttrCount("isInactive") > i)
                {
                  zi.SetAttr("isInactive", null, i);
                }
                if (zi.GetAttrCount("abbreviation") > i)
                {
                  zi.SetAttr("abbreviation", null, i);
                }
                // Only the first matching valueid is cleared for each selected value.
                break;
              }
            }
          } else
          {
            //the entry is for a listid
            string[] alist = zi.ListAttrs();
            int ivalue = kJe.kf(slist);
            for (int i = 0; i < alist.Length; i++)
            {
              if (record.Contains(alist[i].ToLower()))
              {
                // The index shrinks by j for each earlier entry in the same list: if kJe.kf gives
                // 3 and then 5 for one internalid, indexes 2 and then 3 are nulled.
                zi.SetAttr(alist[i], null, ivalue - j - 1);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// For each result in bzw, calls S on the d item of X.NO() with the result's d item, adds
    /// baseref_internalid as netsuite:internalid unless kJe.kx holds for it, then calls input.NQ
    /// once per result.
    /// </summary>
    private void WriteBackResults()
    {
      //write back all the actual updates that have occurred
      for (int i = 0; i < this.bzw.T(); i++)
      {
        koe zi = (koe)bzw.W(i);

        klx zv = ((kom)(object)zi).d();
        klx vs = ((kom)(object)X.NO()).d();
        vs.S(zv.d());

        //write-back information about the internal id if it exists
        if (!kJe.kx(zi.GetAttr("baseref_internalid")))
        {
          input.QQ("netsuite:internalid", zi.GetAttr("baseref_internalid"));
        }
        input.NQ();
      }
    }

    /// <summary>
    /// Appends each item received to bzw, which WriteBackResults and the lookups in eC read.
    /// </summary>
    public void eZ(koe pn) {
      bzw.Add(pn);
    }
    #endregion
  }

  /// <summary>
  /// Outputs one item per column of a native table that has values, with values, tablename and
  /// columnname; the whole body runs only when kJe.kx is false for the tablename input.
  /// </summary>
  class EnumerationValuesOperation : kHY, mk, qH {
    #region capabilities request
    public void eC(klN pn) {
      T(pn);

      string sTableName = pn.NA("tablename");
      if (!kJe.kx(sTableName))
      {
        bzx.SetAttr("tablename", sTableName);
        bzx.SetAttr("connectionobject", kHk.E(pn));
        bzw.Clear();
        ((kli)(object)pn).fK(new mo(), bzx, this);

        //Check that the table was found
        if (bzw.T() == 0)
        {
          throw kvB.q("EnumerationValues", "A table could not be " + 
            "found that matches {0}.", 
            new object[] { pn.NA("tablename") });
        }
        else if (bzw.T() > 1)
        {
          throw kvB.q("EnumerationValues", 
            "Only one table was requested, yet information for multiple tables was " +
            "returned when searching for {0}", 
            new object[] { pn.NA("tablename") });
        }
        koe zpn = (koe)bzw.W(0);

        // Custom tables are rejected before the column search runs.
        if (kJe.b(zpn.GetAttr("iscustomtable"), false))
        {
          throw kvB.q("EnumerationValues", 
            "Enumeration values can only be retrieved from native tables in NetSuite. "+ 
            "Enumeration information is not available for custom tables.",
            new object[0]);
        }

        //search for all the enumerated values that exist in this table
        bzx.SetAttr("query:table", sTableName);
        bzw.Clear();
        ((kli)(object)pn).fK(new ml(), bzx, this);

        //pass back the list of enums that were matched
        for (int i = 0; i < bzw.T(); i++)
        {
          koe var = (koe)bzw.W(i);
          if (!kJe.kx(var.GetAttr("values")))
          {
            // tablename is written from the lookup result, not the raw input; rows for which
            // kJe.kx holds on values are skipped.
            X.QQ("values", var.GetAttr("values"));
            X.QQ("tablename", zpn.GetAttr("tablename"));
            X.QQ("columnname", var.GetAttr("columnname"));
            X.NQ();
          }
        }
      }
    }

    public string QC()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("<rsb:info                     desc='Retrieves enumeration values from a given table.'>");
      sb.Append("<input name='tablename'       desc='The name of the table to retrieve enumeration value information from.' />");
      sb.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
      sb.Append("<output name='*'              desc='Outputs may be returned with many values.' />");
      sb.Append("</rsb:info>");
      return sb.ToString();
    }
    #endregion

    #region private methods
    public void eZ(koe pn)
    {
      bzw.Add(pn);
    }
    #endregion
  }

  /// <summary>
  /// Forwards the request: after T(pn) the klN and bzx go to kHY.bzv.W, nothing is added to bzw,
  /// and QC returns null rather than markup.
  /// </summary>
  class PassThroughOperation : kHY, mk {
    #region capabilities request
    public PassThroughOperation() {}

    // This gets set to whatever is the entry of the map.
    public void eC(klN pn) {
      T(pn);

      kHY.bzv.W(pn, bzx);
    }

    public string QC() {
      return null;
    }
    #endregion
  }

  /// <summary>
  /// Runs the operation that i returns for the operationname input and writes every netsuite:*
  /// value of each result as a numbered output.
  /// </summary>
  class ExecuteStoredProcedureOperation : kHY, mk, qH {
    #region capabilities request
    // This gets set to whatever is the entry of the map.
    public void eC(klN pn) {
      T(pn);

      //get the name of the operation from the set
      mk ox = i(pn.NA("operationname"));

      //perform the operation
      bzw.Clear();
      // bzw was cleared just before, so WriteResults sees only this call's results.
      T(ox, pn, bzx, this);
      WriteResults();
    }

    /// <summary>
    /// Each bzw entry is a klx, as eZ stores it; Substring(9) drops the netsuite: prefix and k+1
    /// gives a 1-based index in both the output name and the read. If zi.b gives 2 for
    /// netsuite:phone, the outputs are phone#1 and phone#2, and X.NQ then closes one item per
    /// result.
    /// </summary>
    public void WriteResults() {
      //write back all the actual operations that have occurred
      for (int i = 0; i < this.bzw.T(); i++)
      {
        klx zi = (klx)bzw.S(i);

        kBd names = zi.d("netsuite:*");
        for (int j = 0; j < names.T(); j++)
        {
          string snValue = ((string)names.W(j)).Substring(9);
          string snOriginal = (string)names.W(j);
          for (int k = 0; k < zi.b(snOriginal); k++)
          {
            X.QQ(snValue + "#" + (k+1), zi.R(snOriginal, k+1));
          }
        }

        X.NQ();
      }
    }

    public string QC()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("<rsb:info                     desc='Executes a stored procedure.'>");
      sb.Append("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
      sb.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
      sb.Append("<output name='*'              desc='Outputs may be returned with many values.' />");
      sb.Append("</rsb:info>");
      string s = sb.ToString();
      return s;
    }
    #endregion

    #region private methods
    /// <summary>
    /// Stores the klx from kom.d rather than the koe itself, which WriteResults depends on when it
    /// casts bzw entries to klx.
    /// </summary>
    public void eZ(koe pn) {
      klx item = ((kom)(object)pn).d();
      bzw.Add(item);
    }
    #endregion
  }
}
