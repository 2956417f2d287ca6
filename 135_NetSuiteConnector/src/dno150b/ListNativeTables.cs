/*
 * Lists native NetSuite record tables and their columns from the loaded schema records, pushing
 * one parameter set per emitted table through m_oParams. processConnectionMethod splits an
 * optional tablename of the form Table_Sublist and loads the schema records through kva. Under a
 * lock on kva.V it sorts the records whose w.c is Record into oOutput and indexes the search and
 * search-row types by c. For each table, and for its list fields when no filter or a sublist was
 * given, it sets table parameters, calls addTableInformation, then calls NQ. addTableInformation
 * picks a search type and either emits column rows through the recursive addFields or, when
 * pushtableonly is set, only the join names. _sSublist carries the sublist part of tablename into
 * addFields.
 */
using System;

namespace dno150b {

/// <summary>
/// The class keeps no state besides m_oParams and _sSublist, and both are set by
/// processConnectionMethod before any helper runs.
/// </summary>
internal class ListNativeTables: kWg, IConnectionMethod {
  public string getSpecification() {
    // Besides the common connection inputs, pushtableonly, tablename, searchname,
    // netsuitemetadatafolder and exceptiononfilewrite are specific to listing. tablename and
    // searchname are read back in processConnectionMethod and addTableInformation, and
    // pushtableonly is read in addTableInformation.
    String sSpec = "<rsb:info desc=\'Describes the native lists in NetSuite. This will only return default table names and columns defined in the xsd schema files.\'>"+
     "<ns prefix=\'netsuite\' name=\'http://www.melmetro.com/ns?NetsuiteOps/v1/\'/>"+
     "<input name=\'webservicesurl\' desc=\'The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com\' />"+
     "<input name=\'resturl\'   desc=\'The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com\' />"+
     "<input name=\'systemurl\' desc=\'The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com\' />"+
     "<input name=\'roleid\'    desc=\'The id of the role for the user.\' />"+
     "<input name=\'accountid\' desc=\'The account associated with the user.\' />"+
     "<input name=\'user\'      desc=\'Your netsuite user name.\' />"+
     "<input name=\'password\'  desc=\'Your netsuite password.\' />"+
     "<input name=\'cookies\'   desc=\'Optional cookies to pass to NetSuite in case a session is already established.\' />"+
     "<input name=\'version\'   desc=\'The version of the NetSuite API in usage.\' default=\'2013_1\' required=\'true\'/>"+
     "<input name=\'usesandbox\'  desc=\'A boolean indicating if you would like to use the sandbox.\' default=\'false\'/>"+
     "<input name=\'warningAsError\'  desc=\'A boolean indicating if warnings should be returned as errors.\' default=\'false\'/>"+
     "<input name=\'disableMandatoryCustomFieldValidation\'  desc=\'A boolean indicating if mandatory custom field validation should be disabled.\' default=\'false\'/>"+
     "<input name=\'ignoreReadOnlyFields\'  desc=\'A boolean indicating if you would like to use the sandbox.\' default=\'true\'/>"+
     "<input name=\'useaggregatepostfix\'  desc=\'A boolean indicating if you would like to append the aggregate postfix to aggregate column names.\' default=\'true\'/>" +
     "<input name=sslcert             desc=\'The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.\' def=\'TRUSTED\'/>"+
     "<input name=showsslstatus       desc=\'Whether to return the list of SSL status messages.\' values=\'FALSE,TRUE\' default=\'FALSE\'/>"+
     "<input name=\'timeout\'           desc=\'Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.\' default=\'60\' />"+
     "<input name=\'proxy_server\'      desc=\'IP Address or host name of the proxy server used for the request.\' source=\'proxy_server\' />"+
     "<input name=\'proxy_auto\'        desc=\'Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.\' source=\'proxy_auto\' value=\'TRUE,FALSE\' default=\'FALSE\' />"+
     "<input name=\'proxy_port\'        desc=\'Port number of the proxy server.\' source=\'proxy_port\' />"+
     "<input name=\'proxy_user\'        desc=\'User ID used to authenticate with the proxy server.\' source=\'proxy_user\' />"+
     "<input name=\'proxy_password\'    desc=\'Password used to authenticate with the proxy server.\' source=\'proxy_password\' />"+
     "<input name=\'proxy_authscheme\'  desc=\'The proxy server&apos;s authentication scheme.\'  values=\'BASIC, DIGEST, PROPRIETARY, NONE, NTLM\' def=\'BASIC\' />"+
     "<input name=\'proxy_authtoken\'   desc=\'The proxy authentication token.\' />"+
     "<input name=\'proxy_ssltype\'     desc=\'The proxy server&apos;s SSL type.\'  values=\'AUTO, ALWAYS, NEVER, TUNNEL\' def=\'AUTO\'/>"+
     "<input name=\'firewall_server\'   desc=\'IP Address or host name of the firewall.\' source=\'firewall_host\' />"+
     "<input name=\'firewall_port\'     desc=\'Port number of the firewall.\' source=\'firewall_port\' />"+
     "<input name=\'firewall_user\'     desc=\'User ID used to authenticate with the firewall.\' source=\'firewall_user\' />"+
     "<input name=\'firewall_password\' desc=\'Password used to authenticate with the firewall.\' source=\'firewall_password\' />"+
     "<input name=\'firewall_type\'     desc=\'The type of the firewall.\' values=\'NONE,TUNNEL,SOCKS4,SOCKS5\' source=\'firewall_type\' default=\'NONE\'/>"+

    //Logging
     "<input name=sslcert             desc=\'The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.\' def=\'TRUSTED\'/>" +
     "<input name=\'logfile\'           desc=\'The connector will log the exchange/transferred data to this file.\'/>"+
     "<input name=internalconfig#     desc=\'Sets a configuration setting on component.\'/>"+
    "<input name=\'pushtableonly\'    desc=\'A boolean determining if only the table information should be pushed. Column information will not be included if this is true.\' default=\'false\' />" +

    //Table Filtering
     "<input name=\'tablename\'        desc=\'Specifies the table to return results for.\' />"+
     "<input name=\'searchname\'       desc=\'The name of the search to use instead of the name of the entity. Only specify if you are specifying the tablename. For instance, Transaction could be specified to match on TransactionBasicSearch instead of say InvoiceBasicSearch.\' />"+
     "<input name=\'netsuitemetadatafolder\'    desc=\'A directory where the schema files (xsd) files are located. If no files are found in the directory, they will be downloaded and saved here.\' />" +
     "<input name=\'exceptiononfilewrite\'  desc=\'A boolean indicating if exceptions when trying to write the files should be thrown.\' default=\'true\' />" +

    //SSL Settings
     "<input name=sslcert             desc=\'The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.\' def=\'TRUSTED\'/>" +
     "<input name=showsslstatus       desc=\'Whether to return the list of SSL status messages.\' values=\'FALSE,TRUE\' default=\'FALSE\'/>" +

    //Response
      "<output name=\'*\' desc=\'Outputs may vary depending on the returned entity.\' />"+
      kWg.COMMON_SPECIFICATION +
      "</rsb:info>";

    return sSpec;
  }

  public void processConnectionMethod(klN oParams) {
    this.m_oParams = oParams;
    init(oParams);

    // An empty tablename means every table and every list field is emitted.
    string sTableName = oParams.NA("tablename");

    // The split uses the first underscore, while the trailing check uses the last one. For
    // SalesOrder_itemList the first '_' is at index 10, so kTu.S gets 11 and 19 for the sublist
    // and 0 and 10 for the table name. A leading underscore at index 0 prevents any split. A
    // trailing underscore leaves _sSublist unchanged but still cuts the table name.
    if(!kJe.kx(sTableName) && sTableName.IndexOf('_') > 0) {
      if(sTableName.LastIndexOf('_') < sTableName.Length - 1)
        this._sSublist = kTu.S(sTableName, sTableName.IndexOf('_') + 1, sTableName.Length);
      sTableName = kTu.S(sTableName, 0, sTableName.IndexOf('_'));
    }

    kBd oOutput = new kBd();

    // kva is given the parameters, version and usesandbox passed through kJe.b with false. Its X()
    // result is the keyed record collection walked below and passed on to addTableInformation.
    kBc oSchemaFileRecords = new kva(oParams, oParams.NA("version"), kJe.b(oParams.NA("usesandbox"), false)).X();


    // These two maps are keyed by c, so addTableInformation can look them up by a search name plus
    // a suffix such as SearchBasic, SearchAdvanced or SearchRowBasic.
    kBc oBasicSearchFieldTypes = new kBc();
    kBc oSearchRowBasicFieldTypes = new kBc();

    kBH iter;
    // The iterator is taken and walked under the lock shared with the schema loader, so the key
    // set is not read while another thread is filling the cache.
    lock(kva.V) {
      iter = oSchemaFileRecords.i();

    while(iter.NP()) {
      string sKey = (string)iter.Nr();
      kWJ oField = (kWJ)oSchemaFileRecords.M(sKey);

      // The branches are exclusive, so a record whose w.c is Record is never indexed as a search
      // type. It becomes a table only if it is a kWN and, with a table filter, kTu.y(sTableName,
      // oField.c) holds.
      if(oField.w != null && oField.w.c.Equals("Record")) {
        if(oField is kWN && (kJe.kx(sTableName) || kTu.y(sTableName, oField.c)))
          addSorted(oOutput, oField);
      }

      else if(oField.w != null && oField.w.c.StartsWith("SearchRecord")) {
        oBasicSearchFieldTypes.p(oField.c, oField);
      }
      else if((oField.w != null && oField.w.c.StartsWith("SearchRowBasic")) || oField.c.EndsWith("SearchRowBasic")) {
        // A type qualifies either through its w.c prefix or by its own c ending in SearchRowBasic,
        // so a row type whose w is null is still indexed.
        oSearchRowBasicFieldTypes.p(oField.c, oField);
      }
    }
    }

    for(int i = 0; i < oOutput.T(); i++) {
      kWN oTable = (kWN)oOutput.W(i);

      // With a sublist requested, the parent table itself is not emitted, only the matching list
      // table. The four table parameters are set before addTableInformation reads tablename, and
      // NQ follows each emitted table.
      if(kJe.kx(this._sSublist)) {
        this.m_oParams.QQ("tablename", oTable.c);
        this.m_oParams.QQ("namespaceuri", oTable.s);
        this.m_oParams.QQ("schemafile", oTable.y);
        this.m_oParams.QQ("namespaceprefix", oTable.r);

        addTableInformation(oTable, oBasicSearchFieldTypes, oSearchRowBasicFieldTypes, oSchemaFileRecords);
        this.m_oParams.NQ();
      }

      // Per table, three cases follow. No tablename emits every list field as its own table. A
      // sublist emits only fields matching it through kTu.y. A tablename without a sublist skips
      // this loop entirely.
      if(kJe.kx(sTableName) || !kJe.kx(this._sSublist)) {
        for (int j = 0; j < oTable.o.T(); j++) {
          kWJ oBasicField = (kWJ)oTable.o.W(j);

          bool bIsList = this.IsList(oBasicField);

          if (bIsList && (kTu.y(this._sSublist, oBasicField.c) || kJe.kx(sTableName))) {
            // List tables are named parent c plus underscore plus field c, the same form the split
            // at the top accepts back as input.
            this.m_oParams.QQ("tablename", oTable.c + "_" + oBasicField.c);
            this.m_oParams.QQ("namespaceuri", oTable.s);
            this.m_oParams.QQ("schemafile", oTable.y);
            this.m_oParams.QQ("namespaceprefix", oTable.r);
            // listname is only set for list tables, never for the base table emitted above.
            this.m_oParams.QQ("listname", oBasicField.c);

            addTableInformation(oTable, oBasicSearchFieldTypes, oSearchRowBasicFieldTypes, oSchemaFileRecords);
            this.m_oParams.NQ();
          }
        }
      }
    }


  }

  /// <summary>
  /// Walks from the field through its w chain, and through single-child kWN wrappers whose child's
  /// k passes !kJe.kx. It returns true at the first node whose k passes !kJe.kx and differs from
  /// "1". A node with k "1", no w and no such wrapper ends the walk with false.
  /// </summary>
  private bool IsList(kWJ oBasicField) {
    // Look for a unqualified list
    bool bIsList = false;
    kWJ oCurfield = oBasicField;

    while (!bIsList) {
      if (!kJe.kx(oCurfield.k) && !oCurfield.k.Equals("1")) {
        bIsList = true;
      }
      else if (oCurfield.w != null) {
        // Recurse to base class
        oCurfield = oCurfield.w;
      }
      else if (oCurfield is kWN && ((kWN)oCurfield).o.T() == 1 && !kJe.kx(((kWJ)((kWN)oCurfield).o.W(0)).k)) {
        // Check for RecordList Type
        oCurfield = (kWJ)((kWN)oCurfield).o.W(0);
      }
      else {
        break;
      }
    }

    return bIsList;
  }

  /// <summary>
  /// Uses the same walk as IsList but counts steps in listCnt. Called with 0 from addFields, the
  /// starting node is never judged itself. The result is true when a node reached through w or a
  /// wrapper has a k other than "1" that passes !kJe.kx, and false as soon as a reached node has k
  /// "1".
  /// </summary>
  private bool ExceedsMaxListDepth(kWJ oBasicField, int listCnt) {
    // Look for a unqualified list
    bool bIsList = false;
    kWJ oCurfield = oBasicField;

    while (!bIsList) {
      if (listCnt > 0 && !kJe.kx(oCurfield.k) && !oCurfield.k.Equals("1")) {
        bIsList = true;
        break;
      }
      else if (listCnt > 0 && oCurfield.k.Equals("1")) {
        bIsList = false;
        break;
      }
      else if (oCurfield.w != null) {
        // Recurse to base class
        oCurfield = oCurfield.w;
        listCnt++;
      }
      else if (oCurfield is kWN && ((kWN)oCurfield).o.T() == 1 && !kJe.kx(((kWJ)((kWN)oCurfield).o.W(0)).k)) {
        // Check for RecordList Type
        oCurfield = (kWJ)((kWN)oCurfield).o.W(0);
        listCnt++;
      }
      else {
        break;
      }
    }
    return bIsList;
  }

  private void addTableInformation(kWN oTableField, kBc oBasicSearchFieldTypes, kBc oSearchRowBasicFieldTypes, kBc oSchemaFileRecords) {

    kBc htSearchAdvancedMap = new kBc();
    kBc htSearchMap = new kBc();
    string sSearchName = "";
    string sPostFix = "";

    kWN oSearchFields = null;
    kWN oCriteriaFields = null;

    // searchname replaces the table's own c only when both tablename and searchname pass !kJe.kx.
    // processConnectionMethod always sets tablename before calling, so an explicit searchname
    // applies to every emitted table.
    if (!kJe.kx(this.m_oParams.NA("tablename")) && !kJe.kx(this.m_oParams.NA("searchname"))) {
      sSearchName = this.m_oParams.NA("searchname");
    }

    if (sSearchName.Equals("")) {
      sSearchName = oTableField.c;
    }

    bool bHasBasicSearch = oBasicSearchFieldTypes.ContainsKey(sSearchName + "SearchBasic");


    // Preference order is SearchAdvanced, then Search, then SearchBasic. If both XSearchAdvanced
    // and XSearchBasic exist, sPostFix becomes SearchAdvanced while bHasBasicSearch stays true, so
    // the basic field maps below are still built.
    if (oBasicSearchFieldTypes.ContainsKey(sSearchName + "SearchAdvanced")) {
      sPostFix = "SearchAdvanced";
    }
    else if (oBasicSearchFieldTypes.ContainsKey(sSearchName + "Search")) {
      sPostFix = "Search";
    }
    else if (bHasBasicSearch) {
      sPostFix = "SearchBasic";
    }

    string sAdvancedName = "";
    if (!kJe.kx(sPostFix)) {
      // This override runs only when some search type was found. A match in kvg.d forces
      // TransactionSearchAdvanced, and kvg.n is consulted only when kvg.d had no match.
      foreach (string str in kvg.d) {
        if (str.Equals(oTableField.c)) {
          sAdvancedName = "TransactionSearchAdvanced";
          break;
        }
      }
      if (sAdvancedName.Equals("")) {
        foreach (string str in kvg.n) {
          if (str.Equals(oTableField.c)) {
            sAdvancedName = "ItemSearchAdvanced";
            break;
          }
        }
      }
    }
    // The columns and criteria sub-types are taken from the child's w when present, otherwise
    // looked up in the schema records under b, a colon and A.
    if (!kJe.kx(sAdvancedName) || "SearchAdvanced".Equals(sPostFix)) {

      string str;
      if(!kJe.kx(sAdvancedName))
        str = sAdvancedName;
      else
        str = sSearchName + sPostFix;

      kWN oField = (kWN)oBasicSearchFieldTypes.M(str);

      for (int i = 0; i < oField.o.T(); i++) {
        kWJ oBasicField = (kWJ)oField.o.W(i);

        if (oBasicField.c.Equals("columns")) {
          if(oBasicField.w != null)
            oSearchFields = (kWN)oBasicField.w;
          else {
            oSearchFields = (kWN)oSchemaFileRecords.M(oBasicField.b + ":" + oBasicField.A);
          }
        }
        else if (oBasicField.c.Equals("criteria")) {
          if (oBasicField.w != null) {
            oCriteriaFields = (kWN)oBasicField.w;
          }
          else {
            oCriteriaFields = (kWN)oSchemaFileRecords.M(oBasicField.b + ":" + oBasicField.A);
          }
        }
      }
    }

    // handle joined criteria and columns

    string sJoinColumnNames = "";
    string sJoinColumnTypes = "";

    string sJoinCriteriaNamess = "";
    string sJoinCriteriaTypess = "";

    // Every child except basic is appended with a comma in between, names and A values kept in
    // parallel. For example, children basic, customerJoin and itemJoin give customerJoin,itemJoin.
    if(oSearchFields != null) {
      for (int i = 0; i < oSearchFields.o.T(); i++) {
        kWJ oBasicField = (kWJ)oSearchFields.o.W(i);
        if (!oBasicField.c.Equals("basic")) {
          if(!kJe.kx(sJoinColumnNames)) {
            sJoinColumnNames += ",";
            sJoinColumnTypes += ",";
          }
          sJoinColumnNames += oBasicField.c;
          sJoinColumnTypes += oBasicField.A;
        }
      }
    }

    if(oCriteriaFields != null) {
      for (int i = 0; i < oCriteriaFields.o.T(); i++) {
        kWJ oBasicField = (kWJ)oCriteriaFields.o.W(i);
        if (!oBasicField.c.Equals("basic")) {
          if(!kJe.kx(sJoinCriteriaNamess)) {
            sJoinCriteriaNamess += ",";
            sJoinCriteriaTypess += ",";
          }
          sJoinCriteriaNamess += oBasicField.c;
          sJoinCriteriaTypess += oBasicField.A;
        }
      }
    }

    // searchname is overwritten with the full type name, e.g. SalesOrder with SearchAdvanced,
    // before addFields runs and before NQ in the caller.
    if(!kJe.kx(sSearchName) && !kJe.kx(sPostFix)) {
      this.m_oParams.QQ("searchname", sSearchName+sPostFix);
    }


    //If pushtableonly is true skip table definition
    bool bPushTableOnly = kJe.b(this.m_oParams.NA("pushtableonly"), false);
    // With pushtableonly false, column rows are emitted but the join parameters are never set.
    // With it true, only the join parameters are set.
    if (!bPushTableOnly) {
      if (bHasBasicSearch) {
        kWN oBasicSearchType = (kWN)oBasicSearchFieldTypes.M(sSearchName + "SearchBasic");
        for (int i = 0; i < oBasicSearchType.o.T(); i++) {
          kWJ oBasicSearchField = (kWJ)oBasicSearchType.o.W(i);
          // Keys are lower-cased here because getFieldType lower-cases the path it looks up.
          htSearchMap.p(oBasicSearchField.c.ToLower(), oBasicSearchField);
        }

        if (oSearchRowBasicFieldTypes.ContainsKey(sSearchName + "SearchRowBasic")) {
          kWN oSearchRowBasicType = (kWN)oSearchRowBasicFieldTypes.M(sSearchName + "SearchRowBasic");

          for (int i = 0; i < oSearchRowBasicType.o.T(); i++) {
            kWJ oBasicSearchRowField = (kWJ)oSearchRowBasicType.o.W(i);
            htSearchAdvancedMap.p(oBasicSearchRowField.c.ToLower(), oBasicSearchRowField);
          }
        }
      }

      //handle simple attributes
      addFields(oTableField.t, "attribute", "", false, htSearchMap, htSearchAdvancedMap, "", "", "");

      //handle simple elements
      addFields(oTableField.o, "element", "", false, htSearchMap, htSearchAdvancedMap, "", "", "");
    }
    else { //we need the column names for create table doc do Set the search columns.

      this.m_oParams.QQ("joinColumnNames", sJoinColumnNames);
      this.m_oParams.QQ("joinColumnTypes", sJoinColumnTypes);

      this.m_oParams.QQ("joinCriteriaNames", sJoinCriteriaNamess);
      this.m_oParams.QQ("joinCriteriaTypes", sJoinCriteriaTypess);

    }
  }

  /// <summary>
  /// Recursive emitter. For each field it sets prefixed, #-indexed parameters: path, type,
  /// occurrences, search info, onlist, values and containslist. Paths join levels with a dot before
  /// attribute children and a comma before element children, so field a gives a.b for attribute
  /// child b and a,b for element child b.
  /// </summary>
  private void addFields(kBd oParentTable, string sParamPrefix, string sParentPath, bool bOnList, kBc htSearchMap, kBc htSearchAdvancedMap,
    string sSearchColumn, string sCriteriaType, string sCriteriaColumnName) {
    bool bParentOnList = bOnList;

    for (int j = 0; j < oParentTable.T(); j++) {
      string sSearchType = "";
      string sSearchColumnName = "";
      string sSearchfield = "";

      kWJ oCurField = (kWJ)oParentTable.W(j);
      this.m_oParams.QQ(sParamPrefix + "#", sParentPath + oCurField.c);
      this.m_oParams.QQ(sParamPrefix + "type#", ((oCurField.i.Equals("") ? "" : oCurField.i + ":") + oCurField.f));
      this.m_oParams.QQ(sParamPrefix + "minoccurs#", oCurField.t);
      this.m_oParams.QQ(sParamPrefix + "maxoccurs#", oCurField.k);

      // When no search-basic entry matches, the criteria type and column name passed in by the
      // parent are written instead.
      kWJ oSearchField = getFieldType(sParentPath, oCurField, htSearchMap);
      if (oSearchField != null) {
        sSearchType = oSearchField.f;
        sSearchColumnName = oSearchField.c;
        this.m_oParams.QQ(sParamPrefix + "criteriatype#", sSearchType);
        this.m_oParams.QQ(sParamPrefix + "criteriacolumnname#", sSearchColumnName);
      }
      else {
        this.m_oParams.QQ(sParamPrefix + "criteriatype#", sCriteriaType);
        this.m_oParams.QQ(sParamPrefix + "criteriacolumnname#", sCriteriaColumnName);
      }

      kWJ oSearchAdvancedField = getFieldType(sParentPath, oCurField, htSearchAdvancedMap);

      if (oSearchAdvancedField != null) {
        sSearchfield = oSearchAdvancedField.c;
        this.m_oParams.QQ(sParamPrefix + "searchcolumn#", sSearchfield);
      }
      else {
        this.m_oParams.QQ(sParamPrefix + "searchcolumn#", sSearchColumn);
      }


      // bOnList starts from the parent's value for each sibling, so only a repeating field and
      // its descendants are marked as on a list.
      bOnList = bParentOnList;
      // A field is on a list when its k passes !kJe.kx and is not "1", unless a sublist is set and
      // either the field matches it through kTu.y or its parent path ends with the sublist
      // followed by a comma.
      if (!(kJe.kx(oCurField.k) || oCurField.k.Equals("1") || !kJe.kx(this._sSublist) && (kTu.y(this._sSublist, oCurField.c) || sParentPath.EndsWith(_sSublist + ",")))) {
        bOnList = true;
      }

      this.m_oParams.QQ(sParamPrefix + "onlist#", bOnList.ToString());

      // The D entries of the field, then those of its w, go through Kl, with a comma and space
      // prefixed whenever values.G() is non-zero.
      kTf values = new kTf();
      if(oCurField is kvN) {
        for(int index = 0; index < ((kvN)oCurField).D.T(); index++) {
          if(values.G() == 0)
            values.Kl((string)((kvN)oCurField).D.W(index));
          else
            values.Kl(", " + (string)((kvN)oCurField).D.W(index));
        }
      }
      if(oCurField.w != null && oCurField.w is kvN) {
        for(int index = 0; index < ((kvN)oCurField.w).D.T(); index++) {
          if(values.G() == 0)
            values.Kl((string)((kvN)oCurField.w).D.W(index));
          else
            values.Kl(", " + (string)((kvN)oCurField.w).D.W(index));
        }
      }
      this.m_oParams.QQ(sParamPrefix + "values#", values.ToString());

      bool containsList = this.ExceedsMaxListDepth(oCurField, 0);
      this.m_oParams.QQ(sParamPrefix + "containslist#", containsList.ToString());

      // Handle Complex Types
      bool exceeeds = true;
      kWJ oCurField2 = oCurField;
      bool bBaseOnList = bOnList;

      while(exceeeds) {
        // Recurse to base class
        if (oCurField2.w != null && oCurField2.w is kWN) {
          kWN oBaseType = (kWN)oCurField2.w;

          if (!kJe.kx(oBaseType.k) && !oBaseType.k.Equals("1")) {
            bBaseOnList = true;
          }


          this.addFields(oBaseType.t, sParamPrefix, sParentPath + oCurField.c + ".", bBaseOnList, htSearchMap, htSearchAdvancedMap, sSearchfield, sSearchType, sSearchColumnName);
          this.addFields(oBaseType.o, sParamPrefix, sParentPath + oCurField.c + ",", bBaseOnList, htSearchMap, htSearchAdvancedMap, sSearchfield, sSearchType, sSearchColumnName);

          oCurField2 = oBaseType;
        }
        else {
          exceeeds = false;
        }
      }

      // The field's own t and o are expanded after its bases, using bOnList rather than
      // bBaseOnList.
      if(oCurField is kWN) {
        kWN oCurField3 = (kWN)oCurField;
        this.addFields(oCurField3.t, sParamPrefix, sParentPath + oCurField3.c + ".", bOnList, htSearchMap, htSearchAdvancedMap, sSearchfield, sSearchType, sSearchColumnName);
        this.addFields(oCurField3.o, sParamPrefix, sParentPath + oCurField3.c + ",", bOnList, htSearchMap, htSearchAdvancedMap, sSearchfield, sSearchType, sSearchColumnName);
      }
    }
  }

  /// <summary>
  /// The lookup key is the lower-cased path plus c. A boolean field whose c starts with is gets a
  /// second try with kTu.a(c, 2) in place of c. The result is null when neither key exists.
  /// </summary>
  private kWJ getFieldType(string sParentPath, kWJ oCurField, kBc htSearchTypes) {
    kWJ oSearchField = null;

    string sKey = (sParentPath + oCurField.c).ToLower();
    if (htSearchTypes.ContainsKey(sKey))
      oSearchField = (kWJ)htSearchTypes.M(sKey);
    else if (oCurField.f.Equals("boolean") && oCurField.c.StartsWith("is")) {
      string sTmpField = oCurField.c;
      sKey = (sParentPath + kTu.a(sTmpField, 2)).ToLower();
      if (htSearchTypes.ContainsKey(sKey))
        oSearchField = (kWJ)htSearchTypes.M(sKey);
    }

    return oSearchField;
  }

  /// <summary>
  /// Inserts oField through htOutput.k at the index of the first entry whose lower-cased c sorts
  /// after it, otherwise appends it. Because the comparison is strict, equal names keep their
  /// arrival order.
  /// </summary>
  private void addSorted(kBd htOutput, kWJ oField) {
    bool bAlreadyDefined = false;

    for(int i = 0; i < htOutput.T(); i++) {
      kWJ oOtherField = (kWJ)htOutput.W(i);
      if(oField.c.ToLower().CompareTo(oOtherField.c.ToLower()) < 0) {
        htOutput.k(oField, i);
        bAlreadyDefined = true;
        break;
      }
    }
    if(!bAlreadyDefined) {
      htOutput.Add(oField);
    }
  }

  /// <summary>
  /// Starts empty and is only set when tablename has text after its last underscore. addFields'
  /// onlist rule reads it, and processConnectionMethod uses it to choose between table and list
  /// output.
  /// </summary>
  private string _sSublist = "";
}
}
