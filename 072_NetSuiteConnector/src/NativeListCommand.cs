/*
 * Lists table and column metadata taken from the schema type definitions, not from a live query.
 * Execute loads the metadata, splits an optional "Table_List" name, and scans the shared
 * definitions under a lock, sorting record types into a table list and collecting search record
 * and search row types by name. Each selected table, and each of its repeating list fields,
 * becomes one output row built by PushTable. PushTable chooses the table's search type and then
 * either emits join names or calls PushColumns. PushColumns recurses through child nodes, emitting
 * indexed column outputs and matching each column through FindSearchField. Execute sets listName,
 * which PushColumns later reads.
 */
using System;
using System.Threading;

namespace NetSuiteConnector {
    internal class NativeListCommand : NetSuiteConnectorBase, IConnectorCommand {
        /// <summary>
        /// Text after the first underscore of the tablename input. When empty, no list table was
        /// requested. PushColumns uses it to decide each column's onlist output.
        /// </summary>
        string listName = "";

      /// <summary>
      /// Returns a fixed description: the shared connection inputs, the table-selection and
      /// schema-folder inputs, and a wildcard output, followed by the base OutputSpec.
      /// </summary>
      public string DescribeNativeLists() {
        string result = "<rsb:info desc='Describes the native lists in NetSuite. This will only return default table names and columns defined in the xsd schema files.'><ns prefix='netsuite' name='http://www.vendor.example/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='pushtableonly'    desc='A boolean determining if only the table information should be pushed. Column information will not be included if this is true.' default='false' /><input name='tablename'        desc='Specifies the table to return results for.' /><input name='searchname'       desc='The name of the search to use instead of the name of the entity. Only specify if you are specifying the tablename. For instance, Transaction could be specified to match on TransactionBasicSearch instead of say InvoiceBasicSearch.' /><input name='netsuitemetadatafolder'    desc='A directory where the schema files (xsd) files are located. If no files are found in the directory, they will be downloaded and saved here.' /><input name='exceptiononfilewrite'  desc='A boolean indicating if exceptions when trying to write the files should be thrown.' default='true' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name='*' desc='Outputs may vary depending on the returned entity.' />" + NetSuiteConnectorBase.OutputSpec + "</rsb:info>";
        return result;
      }
      public void Execute(RequestContext context) {
        this.context = context;
        // Runs before the type definitions are read below.
        InitializeMetadata(context);
        var tableName = context.GetInput("tablename");
        // Only an underscore after the first character splits the name. "Customer_addressbookList"
        // gives tableName "Customer" and listName "addressbookList", and "A_b_c" gives "A" and
        // "b_c". "Customer_" sets only tableName, because its last underscore is the final
        // character. "_x" is kept whole because its underscore sits at index 0.
        if(!ValueHelper.IsNullOrEmpty(tableName) && tableName.IndexOf('_') > 0) {
            if(tableName.LastIndexOf('_') < tableName.Length - 1) {
                this.listName = StringHelper.Substring(tableName, tableName.IndexOf('_') + 1, tableName.Length);
            }
            tableName = tableName.Substring(0, tableName.IndexOf('_'));
        }
        
        // Filled through InsertSorted, so tables come out in case-insensitive name order.
        var tables = new ColumnList();
        
        // The result is used as the map of type definitions keyed by name. The same map goes to
        // PushTable, which resolves search fields by "prefix:key".
        var types = new SchemaImporter(context, context.GetInput("version"),ValueHelper.ToBoolean(context.GetInput("usesandbox"), false)).GetPortUrl();
        
        var searchRecords = new ColumnMap();
        var searchRows = new ColumnMap();
        
        IEnumerator2 keys;
        // The lock covers getting the key enumerator and the loop over the keys, so the shared
        // definitions are not read while another caller is changing them.
        Monitor.Enter(SchemaImporter.TypeDefinitionLock);
        try {
          keys = types.Keys();
        while(keys.HasNext()) {
          String key = (String)keys.Next();
          ConfigNode node = ((ConfigNode)types.Get(key));
          
          // The checks are else-if, so a node recognised as a record is never also filed as a
          // search record or search row. Record nodes become tables only when they are
          // ListConfigNodes and either no table filter was given or the name matches it
          // case-insensitively.
          if (node.Child != null && node.Child.Qualifier.Equals("Record")) {
            if(node is ListConfigNode) {
              if(ValueHelper.IsNullOrEmpty(tableName) || StringHelper.EqualsIgnoreCase(tableName, node.Qualifier)) {
                InsertSorted(tables, node);
              }
            }
          } else if (node.Child != null && node.Child.Qualifier.StartsWith("SearchRecord")) { 
            // Keyed by the node's own name so PushTable can look up Name+"SearchAdvanced",
            // Name+"Search" or Name+"SearchBasic". A repeated name keeps the last node seen.
            searchRecords.Put(node.Qualifier, node);
          } else if ((node.Child != null && node.Child.Qualifier.StartsWith("SearchRowBasic")) || node.Qualifier.EndsWith("SearchRowBasic")) { 
            searchRows.Put(node.Qualifier, node);
          }
        }
        }
        finally {
          Monitor.Exit(SchemaImporter.TypeDefinitionLock);
        }
        
        for(var n = 0; n < tables.Count(); n++){
          var table = ((ListConfigNode)tables.Get(n));
          // When a list name was requested, the plain table row is skipped and only the matching
          // list row is produced.
          if(ValueHelper.IsNullOrEmpty(listName)) {
            context.SetOutput("tablename", table.Qualifier);
            // Header is emitted as the namespace URI, Footer as the schema file and Width as the
            // namespace prefix.
            context.SetOutput("namespaceuri", ((ConfigNode)table).Header);
            context.SetOutput("schemafile", table.Footer);
            context.SetOutput("namespaceprefix", table.Width);
          
            PushTable(table,searchRecords,searchRows,types);
            context.PushOutput();
          }
          
          // List rows are produced for every table when no filter was given, or when a list was
          // named. A filter naming a table without a list yields only that table's row.
          if(ValueHelper.IsNullOrEmpty(tableName) || !ValueHelper.IsNullOrEmpty(listName)) {
            for(var m = 0; m < table.QueryMap.Count(); m++) {
              var field = (ConfigNode)table.QueryMap.Get(m);
              var isList = IsListField(field);
              
              // With tablename "Customer_addressbookList", only the field "addressbookList"
              // matches, giving a row named "Customer_addressbookList". With no tablename, every
              // repeating field of every table yields a "Table_Field" row.
              if(isList && ( StringHelper.EqualsIgnoreCase(listName, field.Qualifier) || ValueHelper.IsNullOrEmpty(tableName))) { 
                context.SetOutput("tablename", table.Qualifier + "_" + field.Qualifier);
                context.SetOutput("namespaceuri", ((ConfigNode)table).Header);
                context.SetOutput("schemafile", table.Footer);
                context.SetOutput("namespaceprefix", table.Width);
                context.SetOutput("listname", field.Qualifier);
                PushTable(table, searchRecords, searchRows ,types);
                context.PushOutput();
              }
            }
          } 
        }
      }
      /// <summary>
      /// Follows the child chain until it finds a node whose maxoccurs (CustomFieldName) is neither
      /// empty nor "1", for example "unbounded". The field itself counts. At a ListConfigNode that
      /// has no child, the walk descends only when the node holds exactly one entry and that entry
      /// has a maxoccurs. Any other dead end returns false.
      /// </summary>
      private bool IsListField(ConfigNode field) {
        bool found = false;
        var current = field;
        while(!found) {
          if(!ValueHelper.IsNullOrEmpty(current.CustomFieldName) && !current.CustomFieldName.Equals("1")) {found = true; break;}
          if(current.Child != null) current = current.Child;
          else if(current is ListConfigNode) {
            var list = (ListConfigNode)current;
            if(list.QueryMap.Count() == 1 && !ValueHelper.IsNullOrEmpty(((ConfigNode)list.QueryMap.Get(0)).CustomFieldName)) current = (ConfigNode)list.QueryMap.Get(0);
            else break;
          }
          else break;
        }
        return found;
      }
      /// <summary>
      /// The same walk as IsListField, except that the column itself (depth 0) is not tested, and
      /// the first descendant with maxoccurs "1" stops the walk with false. So
      /// column→child(unbounded) returns true, while column→child(1)→grandchild(unbounded) returns
      /// false.
      /// </summary>
      private bool ContainsList(ConfigNode field) {
        var found = false;
        var current = field;
        var depth = 0;
        while(!found) {
          if(depth > 0 && !ValueHelper.IsNullOrEmpty(current.CustomFieldName) && !current.CustomFieldName.Equals("1")) {found = true; break;}
          if(depth > 0 && current.CustomFieldName.Equals("1")) {found = false; break;}
          if(current.Child != null) {
            current = current.Child;
            ++depth;
          }
          else if(current is ListConfigNode) {
            var list = (ListConfigNode)current;
            if(list.QueryMap.Count() == 1 && !ValueHelper.IsNullOrEmpty(((ConfigNode)list.QueryMap.Get(0)).CustomFieldName)) {current = (ConfigNode)list.QueryMap.Get(0); ++depth;}
            else break;
          }
          else break;
        }
        return found;
      }
      
      
      private void PushTable(ListConfigNode table, ColumnMap searchRecords, ColumnMap searchRows, ColumnMap types) {
        var criteriaFields = new ColumnMap();
        var searchColumns = new ColumnMap();
        var searchName = "";
        var searchSuffix = "";
        
        // The searchname input is honoured only when a tablename was also given; otherwise the
        // table's own name is used.
        if(!ValueHelper.IsNullOrEmpty(base.context.GetInput("tablename")) && !ValueHelper.IsNullOrEmpty(base.context.GetInput("searchname"))) {
            searchName = base.context.GetInput("searchname");
        }
        if(searchName.Equals("")) searchName = table.Qualifier;
        
        var hasBasicSearch = searchRecords.ContainsKey(searchName + "SearchBasic");
        ListConfigNode joinColumns = null;
        ListConfigNode joinCriteria = null;
        // Preference order is SearchAdvanced, then Search, then SearchBasic. Basic criteria are
        // still read later whenever a SearchBasic type exists, whichever suffix wins.
        if(searchRecords.ContainsKey(searchName + "SearchAdvanced")) searchSuffix = "SearchAdvanced";
        else if(searchRecords.ContainsKey(searchName + "Search")) searchSuffix = "Search";
        else if(hasBasicSearch) searchSuffix = "SearchBasic";
        
        var advancedSearch = "";
        // With no search type of its own, a table listed among the predefined transaction or item
        // tables borrows the Transaction or Item advanced search. searchSuffix stays empty, so no
        // searchname output is set for it.
        if(ValueHelper.IsNullOrEmpty(searchSuffix)) {
          foreach(String name in PredefinedSearchTables.TransactionTables) {
            if(name.Equals(table.Qualifier)) {advancedSearch = "TransactionSearchAdvanced"; break;}
          }
          if(advancedSearch.Equals("")) {
            foreach(String name in PredefinedSearchTables.ItemTables) {
              if(name.Equals(table.Qualifier)) {advancedSearch = "ItemSearchAdvanced"; break;}
            }
          }
        }
        // Join definitions come from the advanced search's "columns" and "criteria" fields. Each
        // uses the field's inline child when present; otherwise it is looked up in the type map as
        // "prefix:key".
        if(!ValueHelper.IsNullOrEmpty(advancedSearch) || "SearchAdvanced".Equals(searchSuffix)) {
          var searchType = advancedSearch;
          if(ValueHelper.IsNullOrEmpty(searchType)) searchType = searchName + searchSuffix;
          var search = (ListConfigNode)searchRecords.Get(searchType);
          for(var n = 0; n < search.QueryMap.Count(); n++) {
            var field = ((ConfigNode)search.QueryMap.Get(n));
            if(field.Qualifier.Equals("columns")) {
              if(field.Child != null) joinColumns = (ListConfigNode)field.Child;
              else joinColumns = (ListConfigNode)types.Get(field.Prefix + ":" + field.Key);
            } else if(field.Qualifier.Equals("criteria")) {
              if(field.Child != null) joinCriteria = (ListConfigNode)field.Child;
              else joinCriteria = (ListConfigNode)types.Get(field.Prefix + ":" + field.Key);
            }
          }
        }
        // Builds parallel comma-separated name and type strings, skipping "basic". Join fields
        // basic, a (type X) and b (type Y) give names "a,b" and types "X,Y".
        var joinColumnNames = "";
        var joinColumnTypes = "";
        var joinCriteriaNames = "";
        var joinCriteriaTypes = "";
        if(joinColumns != null) {
          for(var n = 0; n < joinColumns.QueryMap.Count(); n++) {
            var field = ((ConfigNode)joinColumns.QueryMap.Get(n));
            if(!field.Qualifier.Equals("basic")) {
              if(!ValueHelper.IsNullOrEmpty(joinColumnNames)) {joinColumnNames += ","; joinColumnTypes += ",";}
              joinColumnNames += field.Qualifier; joinColumnTypes += field.Key;
            }
          }
        }
        if(joinCriteria != null) {
          for(var n = 0; n < joinCriteria.QueryMap.Count(); n++) {
            var field = ((ConfigNode)joinCriteria.QueryMap.Get(n));
            if(!field.Qualifier.Equals("basic")) {
              if(!ValueHelper.IsNullOrEmpty(joinCriteriaNames)) {joinCriteriaNames += ","; joinCriteriaTypes += ",";}
              joinCriteriaNames += field.Qualifier; joinCriteriaTypes += field.Key;
            }
          }
        }
        if(!ValueHelper.IsNullOrEmpty(searchName) && !ValueHelper.IsNullOrEmpty(searchSuffix)) base.context.SetOutput("searchname", searchName + searchSuffix);
        // With pushtableonly true, only the join strings are output. Otherwise only columns are
        // output, and the join strings built above are not written.
        var pushTableOnly = ValueHelper.ToBoolean(base.context.GetInput("pushtableonly"), false);
        if(!pushTableOnly) {
          // Criteria fields and search row columns are keyed by lowercased name to match the
          // lowercased keys that FindSearchField builds. When no SearchBasic type exists, both
          // maps stay empty.
          if(hasBasicSearch) {
            var basicSearch = (ListConfigNode)searchRecords.Get(searchName +"SearchBasic");
            for(var n =0; n < basicSearch.QueryMap.Count(); n++) {
              var field = ((ConfigNode)basicSearch.QueryMap.Get(n));
              criteriaFields.Put(field.Qualifier.ToLower(), field);
            }
            
            if(searchRows.ContainsKey(searchName + "SearchRowBasic")) {
                var searchRow = (ListConfigNode)searchRows.Get(searchName + "SearchRowBasic");
                 for(var n = 0; n < searchRow.QueryMap.Count(); n++) {
                    var field = ((ConfigNode)searchRow.QueryMap.Get(n));
                    searchColumns.Put(field.Qualifier.ToLower(), field);
                 }
            }
          }
          // Attributes (HeaderMap) are pushed before elements (QueryMap), both from the root with
          // an empty path, onList false and no inherited defaults.
          this.PushColumns(table.HeaderMap, "attribute", "", false, criteriaFields, searchColumns, "", "", "");
          this.PushColumns(table.QueryMap, "element", "", false, criteriaFields, searchColumns, "", "", "");
        } else {
            base.context.SetOutput("joinColumnNames",joinColumnNames);
            base.context.SetOutput("joinColumnTypes",joinColumnTypes);
            base.context.SetOutput("joinCriteriaNames",joinCriteriaNames);
            base.context.SetOutput("joinCriteriaTypes",joinCriteriaTypes);
        }
      }
      
      /// <summary>
      /// Emits one indexed output set per column, with names prefixed by kind, such as "attribute#"
      /// or "elementtype#". It then recurses into nested nodes. Child attributes extend the path
      /// with ".", and child elements extend it with ",". A nested column with no match of its own
      /// inherits the parent's search column and criteria values as defaults.
      /// </summary>
      private void PushColumns(ColumnList columns, string kind, string path, bool onList, ColumnMap criteriaFields, ColumnMap searchColumns, 
                    string defaultSearchColumn, string defaultCriteriaType, string defaultCriteriaColumnName) {
        var parentOnList = onList;
        for(var n = 0; n < columns.Count(); n++) {
          // Reset each iteration because a repeating column sets onList for itself and its
          // descendants only, not for its siblings.
          onList = parentOnList;
          var criteriaType = "";
          var criteriaColumnName = "";
          var searchColumnName = "";
          var column = ((ConfigNode)columns.Get(n));
          
          base.context.SetOutput(kind + "#", path + column.Qualifier);
          // RawText "xsd" with Unit "string" gives "xsd:string"; an empty RawText gives just
          // "string".
          base.context.SetOutput(kind +"type#", (column.RawText.Equals("") ? "" : column.RawText + ":") + column.Unit);
          base.context.SetOutput(kind +"minoccurs#", column.Suffix);
          base.context.SetOutput(kind +"maxoccurs#", column.CustomFieldName);
          
          // Matches on the full path. Path "addressbookList," with column "city" looks up
          // "addressbooklist,city".
          var criteriaField = FindSearchField(path, column, criteriaFields);
          if(criteriaField != null) {
            criteriaType = criteriaField.Unit;
            criteriaColumnName = criteriaField.Qualifier;
            base.context.SetOutput(kind +"criteriatype#", criteriaType);
            base.context.SetOutput(kind +"criteriacolumnname#", criteriaColumnName);
          } else {
            base.context.SetOutput(kind +"criteriatype#", defaultCriteriaType);
            base.context.SetOutput(kind +"criteriacolumnname#", defaultCriteriaColumnName);
          }
          var searchField = FindSearchField(path, column, searchColumns);
          if(searchField != null) {
            searchColumnName = searchField.Qualifier;
            base.context.SetOutput(kind + "searchcolumn#", searchColumnName);
          } else {
            base.context.SetOutput(kind + "searchcolumn#", defaultSearchColumn);
          }
          
          // A repeating column marks itself and its descendants as on a list. The exception is the
          // requested list itself, or a column directly inside it (path ending in listName + ","):
          // in a list table those items are the rows.
          if(!ValueHelper.IsNullOrEmpty(column.CustomFieldName) && !column.CustomFieldName.Equals("1") && 
            !(!ValueHelper.IsNullOrEmpty(this.listName) && (StringHelper.EqualsIgnoreCase(this.listName, column.Qualifier) || path.EndsWith(this.listName + ",")))) {
                onList = true;
          }      
          
          base.context.SetOutput(kind + "onlist#", onList +"");
          // Enumeration items from the column and from its PayloadHolder child are joined with ",
          // ", so items "A" and "B" give "A, B".
          var values = new XmlStringBuilder();
          if(column is PayloadHolder) {
            var holder = (PayloadHolder)column;
            for(var m = 0; m < holder.Items.Count(); m++) {
              if(values.Length() == 0) values.Append((string)holder.Items.Get(m));
              else values.Append(", " + (string)holder.Items.Get(m));
            }
          }
          if(column.Child != null && column.Child is PayloadHolder) {
            var holder = (PayloadHolder)column.Child;
            for(var m = 0; m < holder.Items.Count(); m++) {
              if(values.Length() == 0) values.Append((string)holder.Items.Get(m));
              else values.Append(", " + (string)holder.Items.Get(m));
            }
          }
          base.context.SetOutput(kind + "values#", values.ToString());
          var containslist = ContainsList(column);
          base.context.SetOutput(kind + "containslist#", containslist + "");
          
          // Descends through a chain of child ListConfigNodes and pushes each level's attributes
          // and elements. Every level's path is based on the top column's name. Once a level
          // repeats, childOnList stays true for the deeper levels.
          var more = true;
           
          var current = column;
          var childOnList = onList;
          while(more) {
              if(current.Child != null && current.Child is ListConfigNode) {
                var childList = (ListConfigNode)current.Child;
                if(!ValueHelper.IsNullOrEmpty(childList.CustomFieldName) && !childList.CustomFieldName.Equals("1")) {
                  childOnList = true;
                }
                this.PushColumns(childList.HeaderMap, kind, path + column.Qualifier + ".", childOnList, criteriaFields, searchColumns, searchColumnName, criteriaType, criteriaColumnName);
                this.PushColumns(childList.QueryMap, kind, path + column.Qualifier + ",", childOnList, criteriaFields, searchColumns, searchColumnName, criteriaType, criteriaColumnName);
                current = childList;
              }
              else {more = false; break;}
          }
          // A column that is itself a list node also pushes its own attributes and elements, using
          // the column's onList value.
          if(column is ListConfigNode) {
            var list = (ListConfigNode)column;
            this.PushColumns(list.HeaderMap, kind, path + list.Qualifier + ".", onList, criteriaFields, searchColumns, searchColumnName, criteriaType, criteriaColumnName);
            this.PushColumns(list.QueryMap, kind, path + list.Qualifier + ",", onList, criteriaFields, searchColumns, searchColumnName, criteriaType, criteriaColumnName);
          }
        }
      }
      /// <summary>
      /// Tries the lowercased path + name first. For a boolean named "isX", it then tries the name
      /// without "is". Prefix "" with boolean "isInactive" tries "isinactive" and then "inactive".
      /// Returns null when neither key exists.
      /// </summary>
      private ConfigNode FindSearchField(string prefix, ConfigNode field, ColumnMap fields) {
        ConfigNode match = null;
        var key = (prefix + field.Qualifier).ToLower();
        if(fields.ContainsKey(key)) {
          match = (ConfigNode)fields.Get(key);  
        } else if(field.Unit.Equals("boolean") && field.Qualifier.StartsWith("is")) {
          var name = field.Qualifier;
          key = (prefix + name.Substring(2)).ToLower();
          
          if(fields.ContainsKey(key)) {
            match = (ConfigNode)fields.Get(key);  
          }
        }
        return match;
      }
      /// <summary>
      /// Inserts before the first entry whose name compares greater, ignoring case. Entries with an
      /// equal name keep their arrival order. Inserting "Contact" into ["account", "customer"]
      /// passes "account" (positive comparison) and stops at "customer" (negative comparison),
      /// giving index 1. A name greater than all entries is appended.
      /// </summary>
      private void InsertSorted(ColumnList tables, ConfigNode table) {
        var inserted = false; 
        for(var n = 0; n < tables.Count(); n++) {
          var current = ((ConfigNode)tables.Get(n));
          if(table.Qualifier.ToLower().CompareTo(current.Qualifier.ToLower()) <= -1) {
            tables.Insert(table, n);
            inserted = true;
            break;
          }
        }
        if(!inserted) tables.Add(table);
      }
    }
}
