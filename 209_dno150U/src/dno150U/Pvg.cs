/*
 * Produces table descriptions for NetSuite record types and their repeated fields from the schema
 * type set that PrX's X returns. ps sorts Record-based complex types by lower-cased name and files
 * SearchRecord and SearchRowBasic types into two name-keyed lookups. It then passes keyed values
 * such as tablename and namespaceuri to its PnY for each record or list field. PushTable picks a
 * record's search type and either writes join summaries or calls PushColumns, which recurses
 * through attributes, elements and base types, matching fields to search criteria and columns.
 */
using dno150U;
using dno535S;
using dno536Q;
using dno536R;
using dno697h;
using dno933f;
using dno930j;
using dno820c;
using dno185L;
using System;
using System.Threading;
using System.Web;

namespace dno150U {
  internal class Pvg : PvF, Um {

    /// <summary>
    /// Returns a fixed info document naming the accepted inputs, with PvF.cae placed just before
    /// the closing rsb:info tag.
    /// </summary>
    public string @is() {
      string info = "<rsb:info desc='Describes the native lists in NetSuite. This will only return default table names and columns defined in the xsd schema files.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='pushtableonly'    desc='A boolean determining if only the table information should be pushed. Column information will not be included if this is true.' default='false' /><input name='tablename'        desc='Specifies the table to return results for.' /><input name='searchname'       desc='The name of the search to use instead of the name of the entity. Only specify if you are specifying the tablename. For instance, Transaction could be specified to match on TransactionBasicSearch instead of say InvoiceBasicSearch.' /><input name='netsuitemetadatafolder'    desc='A directory where the schema files (xsd) files are located. If no files are found in the directory, they will be downloaded and saved here.' /><input name='exceptiononfilewrite'  desc='A boolean indicating if exceptions when trying to write the files should be thrown.' default='true' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name='*' desc='Outputs may vary depending on the returned entity.' />" + PvF.cae + "</rsb:info>";
      return info;
    }

    /// <summary>
    /// Set by ps from a tablename of the form record_list. While Pcg.IY holds for it, ps handles
    /// whole records; once it is set, it limits ps to matching list fields and shapes the onlist
    /// flag in PushColumns.
    /// </summary>
    private string listName="";
    
    public void ps(PnY a) {
      // caa is set first because PushTable and PushColumns read inputs and write values through
      // it.
      this.caa=a;
      this.M(a);
      string tableName=a.GE("tablename");
      // A tablename with an underscore after its first character is split at the first underscore.
      // Example: Customer_addressbookList has its first underscore at index 8 and length 24, so
      // PHX.e gets (9, 24) for listName and (0, 8) for tableName. If the last underscore is the
      // final character, listName is not set but tableName is still cut.
      if (!Pcg.IY(tableName) && (tableName.IndexOf('_') > 0)) {
        if (tableName.LastIndexOf('_') < (tableName.Length - 1)) {
          this.listName=PHX.e(tableName, (tableName.IndexOf('_') + 1), tableName.Length);
        }
        tableName=PHX.e(tableName, 0, tableName.IndexOf('_'));
      }
      Pes tables=new Pes();
      // The version input and usesandbox, read by Pcg.L with false as fallback, go to PrX. The Pej
      // from its X is the shared set walked below and later searched by "prefix:type".
      Pej schemas=(new PrX(a, a.GE("version"), Pcg.L(a.GE("usesandbox"), false)).X());
      Pej searchRecords=new Pej();
      Pej searchRows=new Pej();
      // The type enumerator is taken and walked under the shared lock held by PrX, so the shared
      // schema set is not read while another caller is changing it.
      string lockObject=PrX.cbe;
      // lockTaken lets the finally block release the monitor only when Monitor.Enter actually
      // acquired it, even if Enter throws.
      bool lockTaken=false;
      Per types;
      try {
        Monitor.Enter(lockObject, ref lockTaken);
        types=schemas.e();

      while (types.Gl()) {
        string typeName=((string)types.GF());
        PvY type=((PvY)schemas.H(typeName));
        // Types are classed by their J. A J named exactly Record marks a table candidate, which is
        // kept when it is a PvK and either no tablename was given (per Pcg.IY) or PHX.d accepts
        // the type's name. A Record-based type that is not a PvK goes nowhere. A type with no J
        // can reach searchRows only through a name ending in SearchRowBasic.
        if ((type.J != null) && type.J.B.Equals("Record")) {
          if ((type is PvK) && (Pcg.IY(tableName) || PHX.d(tableName, type.B))) {
            this.InsertSorted(tables, type);
          }
        }
        else if ((type.J != null) && type.J.B.StartsWith("SearchRecord")) {
          searchRecords.v(type.B, type);
        }
        else if (((type.J != null) && type.J.B.StartsWith("SearchRowBasic")) || type.B.EndsWith("SearchRowBasic")) {
          searchRows.v(type.B, type);
        }
      }
      }
      finally {
        if (lockTaken) {
          Monitor.Exit(lockObject);
        }
      }

      // InsertSorted left tables in lower-cased name order, and a record's list rows follow its
      // own row in the same pass.
      for (int i=0; (i < tables.e()); i++) {
        PvK table=((PvK)tables.W(i));
        if (Pcg.IY(this.listName)) {
          a.ii("tablename", table.B);
          a.ii("namespaceuri", table.n);
          a.ii("schemafile", table.D);
          a.ii("namespaceprefix", table.V);
          this.PushTable(table, searchRecords, searchRows, schemas);
          a.Gi();
        }
        // List rows are made for every list field of every record when no tablename was given.
        // When a list was requested, they are made only for fields PHX.d accepts against listName.
        // A tablename without a list part yields record rows alone.
        if (Pcg.IY(tableName) || !Pcg.IY(this.listName)) {
          for (int j=0; (j < table.F.e()); j++) {
            PvY field=((PvY)table.F.W(j));
            if (this.IsList(field)) {
              if (PHX.d(this.listName, field.B) || Pcg.IY(tableName)) {
                // A list row is named record_field with listname set, yet PushTable still gets the
                // whole record, so its columns are the record's.
                a.ii("tablename", (table.B + ("_" + field.B)));
                a.ii("namespaceuri", table.n);
                a.ii("schemafile", table.D);
                a.ii("namespaceprefix", table.V);
                a.ii("listname", field.B);
                this.PushTable(table, searchRecords, searchRows, schemas);
                a.Gi();
              }
            }
          }
        }
      }

    }

    private bool IsList(PvY field) {
      bool found=false;
      PvY current=field;
      while (!found) {
        if (!(Pcg.IY(current.I) || current.I.Equals("1"))) {
          found=true;
        }
        else if (current.J != null) {
          current=current.J;
        }
        else if (current is PvK) {
          PvK complexType=((PvK)current);
          if ((complexType.F.e() == 1) && !Pcg.IY(((PvY)complexType.F.W(0)).I)) {
            current=((PvY)complexType.F.W(0));
          }
          else {
            break;
          }
        }
        else {
          break;
        }
      }
      return found;
    }

    private bool ContainsList(PvY field) {
      bool found=false;
      PvY current=field;
      int depth=0;
      while (!found) {
        if ((depth > 0) && !Pcg.IY(current.I) && !current.I.Equals("1")) {
          found=true;
          break;
        }
        if ((depth > 0) && current.I.Equals("1")) {
          found=false;
          break;
        }
        if (current.J != null) {
          current=current.J;
          depth++;
        }
        else if (current is PvK) {
          PvK complexType=((PvK)current);
          if ((complexType.F.e() == 1) && !Pcg.IY(((PvY)complexType.F.W(0)).I)) {
            current=((PvY)complexType.F.W(0));
            depth++;
          }
          else {
            break;
          }
        }
        else {
          break;
        }
      }
      return found;
    }

    private void PushTable(PvK table, Pej searchRecords, Pej searchRows, Pej schemas) {
      Pej criteriaFields=new Pej();
      Pej searchColumns=new Pej();
      string searchName="";
      string searchSuffix="";
      // The searchname input is used only when tablename is also given (per Pcg.IY); otherwise the
      // stem is the record's own name.
      if (!(Pcg.IY(this.caa.GE("tablename")) || Pcg.IY(this.caa.GE("searchname")))) {
        searchName=this.caa.GE("searchname");
      }
      if (searchName.Equals("")) {
        searchName=table.B;
      }
      // hasBasicSearch is kept apart from the suffix choice because criteria and search columns
      // come from the stem's SearchBasic and SearchRowBasic types, whichever suffix wins.
      bool hasBasicSearch=searchRecords.ContainsKey(searchName + "SearchBasic");
      PvK columnsType=null;
      PvK criteriaType=null;
      // Suffixes are tried as SearchAdvanced, then Search, then SearchBasic. Example: with
      // CustomerSearch and CustomerSearchBasic present, searchSuffix is Search and hasBasicSearch
      // is true.
      if (searchRecords.ContainsKey(searchName + "SearchAdvanced")) {
        searchSuffix="SearchAdvanced";
      }
      else if (searchRecords.ContainsKey(searchName + "Search")) {
        searchSuffix="Search";
      }
      else if (hasBasicSearch) {
        searchSuffix="SearchBasic";
      }

      string advancedSearch="";
      // With no search record of its own, a transaction or item type falls back to
      // TransactionSearchAdvanced or ItemSearchAdvanced, picked by name from the lists in RecordTypeTables.
      if (Pcg.IY(searchSuffix)) {
        string[] names=RecordTypeTables.w;
        for (int i=0; (i < names.Length); i++) {
          if (names[i].Equals(table.B)) {
            advancedSearch="TransactionSearchAdvanced";
            break;
          }
        }

        if (advancedSearch.Equals("")) {
          names=RecordTypeTables.c;
          for (int i=0; (i < names.Length); i++) {
            if (names[i].Equals(table.B)) {
              advancedSearch="ItemSearchAdvanced";
              break;
            }
          }
        }
      }

      // Joins are read only from an advanced search, either the fallback or stem + SearchAdvanced.
      // A Search or SearchBasic suffix leaves both types null and the join strings empty.
      if (!Pcg.IY(advancedSearch) || "SearchAdvanced".Equals(searchSuffix)) {
        string searchType=advancedSearch;
        if (Pcg.IY(searchType)) {
          searchType=(searchName + searchSuffix);
        }
        // The columns and criteria types of the advanced search list its joins; a field
        // without a resolved base is looked up in the schemas by "prefix:type".
        PvK search=((PvK)searchRecords.H(searchType));
        for (int i=0; (i < search.F.e()); i++) {
          PvY field=((PvY)search.F.W(i));
          if (field.B.Equals("columns")) {
            if (field.J != null) {
              columnsType=((PvK)field.J);
            }
            else {
              columnsType=((PvK)schemas.H(field.u + (":" + field.A)));
            }
          }
          else if (field.B.Equals("criteria")) {
            if (field.J != null) {
              criteriaType=((PvK)field.J);
            }
            else {
              criteriaType=((PvK)schemas.H(field.u + (":" + field.A)));
            }
          }
        }

      }

      string joinColumnNames="";
      string joinColumnTypes="";
      string joinCriteriaNames="";
      string joinCriteriaTypes="";
      // Each field of the columns type except basic adds its B and its A to two comma-separated
      // strings in the same order. Example: fields basic, customerJoin and itemJoin with A values
      // X and Y give customerJoin,itemJoin and X,Y. Criteria joins are built the same way.
      if (columnsType != null) {
        for (int i=0; (i < columnsType.F.e()); i++) {
          PvY field=((PvY)columnsType.F.W(i));
          if (!field.B.Equals("basic")) {
            if (!Pcg.IY(joinColumnNames)) {
              joinColumnNames+=",";
              joinColumnTypes+=",";
            }
            joinColumnNames+=field.B;
            joinColumnTypes+=field.A;
          }
        }
      }

      if (criteriaType != null) {
        for (int i=0; (i < criteriaType.F.e()); i++) {
          PvY field=((PvY)criteriaType.F.W(i));
          if (!field.B.Equals("basic")) {
            if (!Pcg.IY(joinCriteriaNames)) {
              joinCriteriaNames+=",";
              joinCriteriaTypes+=",";
            }
            joinCriteriaNames+=field.B;
            joinCriteriaTypes+=field.A;
          }
        }
      }

      // With the Transaction or Item fallback, searchSuffix is still empty, so this method sets no
      // searchname.
      if (!(Pcg.IY(searchName) || Pcg.IY(searchSuffix))) {
        this.caa.ii("searchname", (searchName + searchSuffix));
      }
      // The join strings are passed on only when pushtableonly holds; otherwise column detail is
      // written instead.
      bool pushTableOnly=Pcg.L(this.caa.GE("pushtableonly"), false);
      if (!pushTableOnly) {
        // Both lookups are keyed by lower-cased name, the form FindSearchField builds. Without a
        // stem + SearchBasic type they stay empty, and fields get only empty parent values.
        if (hasBasicSearch) {
          PvK basicSearch=((PvK)searchRecords.H(searchName + "SearchBasic"));
          for (int i=0; (i < basicSearch.F.e()); i++) {
            PvY field=((PvY)basicSearch.F.W(i));
            criteriaFields.v(field.B.ToLower(), field);
          }

          if (searchRows.ContainsKey(searchName + "SearchRowBasic")) {
            PvK basicRow=((PvK)searchRows.H(searchName + "SearchRowBasic"));
            for (int i=0; (i < basicRow.F.e()); i++) {
              PvY field=((PvY)basicRow.F.W(i));
              searchColumns.v(field.B.ToLower(), field);
            }
          }
        }

        this.PushColumns(table.r, "attribute", "", false, criteriaFields, searchColumns, "", "", "");
        this.PushColumns(table.F, "element", "", false, criteriaFields, searchColumns, "", "", "");
      }
      else {
        this.caa.ii("joinColumnNames", joinColumnNames);
        this.caa.ii("joinColumnTypes", joinColumnTypes);
        this.caa.ii("joinCriteriaNames", joinCriteriaNames);
        this.caa.ii("joinCriteriaTypes", joinCriteriaTypes);
      }

    }

    /// <summary>
    /// Writes values for each field under keys built from kind and ending in #, then recurses into
    /// base types and the field's own content. prefix builds the path from the top-level field,
    /// with "." before attribute names and "," before element names. So an element addr1 under
    /// addressbook becomes addressbook,addr1, and an attribute internalId there becomes
    /// addressbook.internalId. The parent arguments carry the enclosing field's search column and
    /// criteria.
    /// </summary>
    private void PushColumns(Pes fields, string kind, string prefix, bool onList, Pej criteriaFields, Pej searchColumns, string parentSearchColumn, string parentCriteriaType, string parentCriteriaColumn) {
      bool parentOnList=onList;
      for (int i=0; (i < fields.e()); i++) {
        onList=parentOnList;
        string criteriaType="";
        string criteriaColumn="";
        string searchColumn="";
        PvY field=((PvY)fields.W(i));
        this.caa.ii((kind + "#"), (prefix + field.B));
        this.caa.ii((kind + "type#"), ((field.cag.Equals("") ? "" : (field.cag + ":")) + field.R));
        this.caa.ii((kind + "minoccurs#"), field.P);
        this.caa.ii((kind + "maxoccurs#"), field.I);
        // A field without a match writes the enclosing field's criteria, but its own criteriaType
        // and criteriaColumn stay empty. Its children therefore get empty parent values, so the
        // fallback reaches only one level down. The search column below follows the same rule.
        PvY criteria=this.FindSearchField(prefix, field, criteriaFields);
        if (criteria != null) {
          criteriaType=criteria.R;
          criteriaColumn=criteria.B;
          this.caa.ii((kind + "criteriatype#"), criteriaType);
          this.caa.ii((kind + "criteriacolumnname#"), criteriaColumn);
        }
        else {
          this.caa.ii((kind + "criteriatype#"), parentCriteriaType);
          this.caa.ii((kind + "criteriacolumnname#"), parentCriteriaColumn);
        }

        PvY column=this.FindSearchField(prefix, field, searchColumns);
        if (column != null) {
          searchColumn=column.B;
          this.caa.ii((kind + "searchcolumn#"), searchColumn);
        }
        else {
          this.caa.ii((kind + "searchcolumn#"), parentSearchColumn);
        }

        // A field is marked as on a list when its maxOccurs is set and not "1", unless it is the
        // requested list or sits under it; once set, the flag passes to every nested field but not
        // to the field's later siblings.
        if (!(Pcg.IY(field.I) || field.I.Equals("1") || (!Pcg.IY(this.listName) && (PHX.d(this.listName, field.B) || prefix.EndsWith(this.listName + ","))))) {
          onList=true;
        }
        this.caa.ii((kind + "onlist#"), string.Concat(onList));
        // values gathers the entries in f of the field and then of its J, wherever each is a PrK.
        // Every entry added while values.g() is not 0 gets ", " before it.
        PHU values=new PHU();
        if ((object)field is PrK) {
          PrK simpleType=((PrK)(object)field);
          for (int j=0; (j < simpleType.f.e()); j++) {
            if (values.g() == 0) {
              values.ac((string)simpleType.f.W(j));
            }
            else {
              values.ac(", " + ((string)simpleType.f.W(j)));
            }
          }
        }

        if ((field.J != null) && ((object)field.J is PrK)) {
          PrK baseSimpleType=((PrK)(object)field.J);
          for (int j=0; (j < baseSimpleType.f.e()); j++) {
            if (values.g() == 0) {
              values.ac((string)baseSimpleType.f.W(j));
            }
            else {
              values.ac(", " + ((string)baseSimpleType.f.W(j)));
            }
          }
        }

        this.caa.ii((kind + "values#"), values.ToString());
        bool containsList=this.ContainsList(field);
        this.caa.ii((kind + "containslist#"), string.Concat(containsList));
        bool walking=true;
        PvY current=field;
        bool baseOnList=onList;
        while (walking) {
          if ((current.J != null) && (current.J is PvK)) {
            PvK baseType=((PvK)current.J);
            if (!(Pcg.IY(baseType.I) || baseType.I.Equals("1"))) {
              baseOnList=true;
            }
            this.PushColumns(baseType.r, kind, (prefix + (field.B + ".")), baseOnList, criteriaFields, searchColumns, searchColumn, criteriaType, criteriaColumn);
            this.PushColumns(baseType.F, kind, (prefix + (field.B + ",")), baseOnList, criteriaFields, searchColumns, searchColumn, criteriaType, criteriaColumn);
            current=baseType;
          }
          else {
            walking=false;
          }
        }

        // The field's own content gets onList rather than baseOnList, so a repeat seen only on a
        // base type does not mark it. complexType is the field itself, so the prefix matches the
        // base walk.
        if (field is PvK) {
          PvK complexType=((PvK)field);
          this.PushColumns(complexType.r, kind, (prefix + (complexType.B + ".")), onList, criteriaFields, searchColumns, searchColumn, criteriaType, criteriaColumn);
          this.PushColumns(complexType.F, kind, (prefix + (complexType.B + ",")), onList, criteriaFields, searchColumns, searchColumn, criteriaType, criteriaColumn);
        }
      }

    }

    /// <summary>
    /// First tries the lower-cased prefix plus name, so companyName at top level gives companyname.
    /// A field whose R is "boolean" and whose name starts with "is" gets a second try with
    /// PHX.W(field.B, 2) after the prefix. Returns null when neither key exists. Because lookup
    /// keys are plain names, a nested field matches only a key containing its prefix text.
    /// </summary>
    private PvY FindSearchField(string prefix, PvY field, Pej lookup) {
      PvY result=null;
      string key=((prefix + field.B).ToLower());
      if (lookup.ContainsKey(key)) {
        result=((PvY)lookup.H(key));
      }
      else if (field.R.Equals("boolean") && field.B.StartsWith("is")) {
        key=(prefix + PHX.W(field.B, 2)).ToLower();
        if (lookup.ContainsKey(key)) {
          result=((PvY)lookup.H(key));
        }
      }
      return result;
    }

    /// <summary>
    /// entry goes to list.H at the index of the first item whose lower-cased B it sorts before,
    /// using culture-sensitive string.CompareTo, or to Add when there is none. An equal name
    /// compares 0, so a later duplicate lands after the earlier one. Example: with account and item
    /// listed, Customer sorts between them and i is 1.
    /// </summary>
    private void InsertSorted(Pes list, PvY entry) {
      bool inserted=false;
      for (int i=0; (i < list.e()); i++) {
        PvY item=((PvY)list.W(i));
        if (entry.B.ToLower().CompareTo(item.B.ToLower()) < 0) {
          list.H(entry, i);
          inserted=true;
          break;
        }
      }

      if (!inserted) {
        list.Add(entry);
      }

    }

  }

}
