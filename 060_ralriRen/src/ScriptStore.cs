/*
 * Holds named script texts for each data provider and hands them out by name. A static constructor
 * fills an outer BEf, keyed by upper-cased provider name, with a fixed set of XML scripts under
 * the "DynamicsCRM" key. ForProvider then builds a store whose scripts field is the one registered
 * for that provider, or stays empty when none is registered. GetScript, HasScript and
 * GetScriptNames only read that field. Because the constructor is private, ForProvider and
 * GetDefault are the only ways to obtain an instance.
 */
using System;

namespace ralriRen {
   internal class ScriptStore {
      /// <summary>
      /// Shared by every instance. It is filled in the static constructor and only read elsewhere
      /// in this class.
      /// </summary>
      private static BEf<string, BEf<string, string>> providerScripts;
      /// <summary>
      /// Starts as a fresh, empty BEf, so a store for an unknown provider answers every lookup with
      /// null.
      /// </summary>
      private BEf<string, string> scripts = new BEf<string, string>();

      /// <summary>
      /// Private, so stores come only from ForProvider or GetDefault.
      /// </summary>
      private ScriptStore() {
      }

      /// <summary>
      /// Runs once, before the first static member access or instance creation, so providerScripts
      /// is filled before ForProvider reads it.
      /// </summary>
      static ScriptStore() {
         providerScripts = new BEf<string, BEf<string, string>>();
         BEf<string, string> crmScripts = new BEf<string, string>();
         // The provider key goes through ToUpper, matching the upper-casing ForProvider applies to
         // its argument, so provider lookups ignore letter case.
         providerScripts.c("DynamicsCRM".ToUpper(), crmScripts);
         // Script names are written in upper case because GetScript upper-cases the requested name
         // before ContainsKey, so "OptionSetInfo.rsd" finds this entry. This script refuses to run
         // without a TableName input, throwing code 500. Otherwise it copies TableName into
         // _input.Table and pushes each result of the picklist-mapping operation.
         crmScripts.c("OPTIONSETINFO.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t  <rsb:info title=\"OptionSetInfo\" description=\"Gets basic information about the OptionSet values available for a given table and displays the mapping of OptionSet string values to OptionSet int values.\">\t    <attr name=\"TableName\"                xs:type=\"string\"       readonly=\"true\"      key=\"true\"                description=\"The table to retrieve information about. This must be specified as an input.\"/>    <attr name=\"ColumnName\"               xs:type=\"string\"       readonly=\"true\"      key=\"true\"                description=\"The column name.\"/>    <attr name=\"OptionSetString\"          xs:type=\"string\"       readonly=\"true\"      key=\"true\"                description=\"A string value for the OptionSet column.\"/>    <attr name=\"OptionSetInt\"             xs:type=\"integer\"      readonly=\"true\"      key=\"true\"                description=\"A int value for the OptionSet column.\"/>    <attr name=\"APIColumnName\"            xs:type=\"string\"       readonly=\"true\"      required=\"false\"          description=\"The internal name of the column.\"/>    <attr name=\"DataType\"                 xs:type=\"string\"       readonly=\"true\"      required=\"false\"          description=\"The system data type for the column.\"/>    <attr name=\"DataSourceDataType\"       xs:type=\"string\"       readonly=\"true\"      required=\"false\"          description=\"The Dynamics CRM data type for the column before conversion to the system data type.\"/>    <attr name=\"Description\"              xs:type=\"string\"       readonly=\"true\"      required=\"false\"          description=\"A description for the column if available.\"/>    <attr name=\"IsReadOnly\"               xs:type=\"boolean\"      readonly=\"true\"      required=\"false\"          description=\"Boolean determining if the column is read-only or not.\"/>        <output name=\"*\" desc=\"\"/>   </rsb:info>    <rsb:check attr=\"_input.TableName\">    <rsb:set attr=\"_input.Table\" value=\"[_input.TableName]\"/>    <rsb:else>      <rsb:throw code=\"500\" desc=\"OptionSetInfo is a special view. The TableName column must be specified in order to retrieve data from OptionSetInfo.\"/>    </rsb:else>  </rsb:check>      <rsb:call op=\"dynamicscrmadoGetPicklistMapping\" in=\"_input\">    <rsb:push />  </rsb:call>  </rsb:script>");
            // Sets a fixed prefix and the CRM2011 version value, then calls the table-listing
            // operation, so testing a connection amounts to listing tables.
            crmScripts.c("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\">  </rsb:info>    <rsb:set attr=\"_input.prefix\" value=\"crm\"/>  <rsb:set attr=\"global.crmversion\" value=\"CRM2011\"/>  <rsb:call op=\"dynamicscrmadoListTables\" in=\"global, _input\"/>   </rsb:script>");
            // Stores the requested table in global.table, then picks the operation by request
            // method: GET selects, MERGE merges, POST posts and DELETE deletes. Each branch pushes
            // what its operation returns.
            crmScripts.c("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified MSCRM. Normally you do not use this table directly. It is used when you access data from custom lists.\">    <attr name=\"Id\" desc=\"Name of the item being passed in.\" key=\"true\" />    <input name=\"*\" desc=\"Input varies depending on the table.\" />    <input name=\"Table\" desc=\"The name of the table.\" required=\"true\" />     <input name=\"query\" desc=\"The SQL query.\" />     <input name=\"FetchXML\" desc=\"The full value for the fetch XML. If this is specified in a SELECT query, the remainder of the WHERE clause will be ignored.\" />    <input name=\"CallerId\" desc=\"Set this field to impersonate another user when making calls to Dynamics CRM. The specified user must have sufficient security privileges to make the request.\" />  </rsb:info>  <rsb:set attr=\"global.table\" value=\"[_input.Table]\"/>    <rsb:script method=\"GET\">     <rsb:call op=\"dynamicscrmadoExecuteSelect\" in=\"global,_input\">      <rsb:push />    </rsb:call>  </rsb:script>  <rsb:script method=\"MERGE\">    <rsb:call op=\"dynamicscrmadoExecuteMerge\" in=\"global,_input\">      <rsb:push />    </rsb:call>  </rsb:script>  <rsb:script method=\"POST\">    <rsb:call op=\"dynamicscrmadoExecutePost\" in=\"global,_input\">      <rsb:push />    </rsb:call>  </rsb:script>  <rsb:script method=\"DELETE\">    <rsb:call op=\"dynamicscrmadoExecuteDelete\" in=\"global,_input\">      <rsb:push />    </rsb:call>  </rsb:script></rsb:script>");
         // Copies TableName into global.table, sets the CRM2011 version value and pushes one item
         // for each column the column-listing operation returns.
         crmScripts.c("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t  <rsb:info title=\"sys_tablecolumns\" description=\"This scripts lists the table columns.\">\t    <attr name=\"ColumnName\" desc=\"The name of the column.\" />    <attr name=\"ColumnSize\" desc=\"The size of the column.\" />    <attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" />    <attr name=\"SystemDataType\" desc=\"The data type of the column.\"/>    <attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" />    <attr name=\"IsOwnedByDB\" desc=\"Whether or not the column is marked as primary for Entity Framework.\" xs:type=\"boolean\" />    <attr name=\"IsDbGenerated\" desc=\"Whether or not the column is marked as a database generated field for Entity Framework.\" xs:type=\"boolean\" />    <attr name=\"Description\" desc=\"The description of the column.\" />        <input name=\"TableName\" desc=\"The name of the table to describe.\" />  </rsb:info>  <rsb:set attr=\"global.table\" value=\"[_input.TableName]\"/>  <rsb:set attr=\"global.crmversion\" value=\"CRM2011\"/>    <rsb:call op=\"dynamicscrmadoListColumns\" in=\"global\" out=column >    <rsb:push item=column />  </rsb:call>  </rsb:script>");
            // Pushes each table item from the same table-listing operation that SYS_CONNECT.RSD
            // calls, passing both _input and global.
            crmScripts.c("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_tables\" description=\"Lists the available tables.\">  <attr name=\"Id\" />  <attr name=\"SchemaName\" />  <attr name=\"CatalogName\" />  <attr name=\"Type\" />  <attr name=\"TableName\" desc=\"The name of the table.\" />  </rsb:info>  <rsb:set attr=\"global.crmversion\" value=\"CRM2011\"/>        <rsb:call op=\"dynamicscrmadoListTables\"  in=\"_input,global\" output=\"table\">    <rsb:push item=\"table\" />  </rsb:call></rsb:script>");
            // Only declares a TableName attribute and calls no operation, so it yields no rows of
            // its own.
            crmScripts.c("SYS_VIEWS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    <rsb:info title=\"sys_views\" description=\"Lists the available views (called TableName).\">      <attr name=\"TableName\" desc=\"The name of the table.\" />  </rsb:info></rsb:script>");
            // Copies the four required inputs into global attributes. When the connection has a
            // crmversion, it also copies a lower-cased version into global, and then it pushes the
            // result of the assign operation.
            crmScripts.c("ASSIGN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t  <rsb:info title=\"Assign\" description=\"Assigns an item to the specified user.\">\t    <input name=\"Table\" description=\"The table that has the item being assigned.\" required='true'/>    <input name=\"Id\" description=\"The GUID of the item that is being assigned.\" required='true'/>    <input name=\"AssigneeType\" description=\"The type of the assignee.  Accepted types are User or Team.\"  values='User, Team' required='true'/>    <input name=\"AssigneeID\" description=\"The GUID of the assignee.\" required='true'/>        <output name=\"Success\" desc=\"This field is true if the object was assigned to the new assignee, false otherwise.\"/>   </rsb:info>  <rsb:set attr=\"global.table\" value=\"[_input.Table]\"/>  <rsb:set attr=\"global.id\" value=\"[_input.Id]\"/>  <rsb:set attr=\"global.assigneetype\" value=\"[_input.AssigneeType]\"/>  <rsb:set attr=\"global.assigneeid\" value=\"[_input.AssigneeID]\"/>  <rsb:check attr=\"_connection.crmversion\">    <rsb:set attr=\"global.crmversion\" value=\"[_connection.crmversion | tolower()]\"/>  </rsb:check>  <rsb:push op=\"dynamicscrmadoAssign\" in=\"global\"/></rsb:script>");
            // Passes _input unchanged to the associate operation and sets nothing in global.
            crmScripts.c("ASSOCIATEREQUEST.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    <rsb:info title=\"AssociateRequest\" description=\"Executes an associate request.\">    <input name=\"RelationshipName\"              desc=\"Name of the relationship to be used for the association.\"   required=\"true\" />    <input name=\"TargetId\"                      desc=\"Id of the target to add associations to.\"                   required=\"true\"/>    <input name=\"TargetLogicalName\"             desc=\"The logical name of the target to add associations to.\"     required=\"true\" />    <input name=\"RelatedEntityId#\"              desc=\"Id of an entity to relate to the target.\"                   required=\"true\" />    <input name=\"RelatedEntityLogicalName#\"     desc=\"Logical name of the entity to relate to the target.\"        required=\"true\" />      </rsb:info>    <rsb:push op=\"dynamicscrmadoAssociateRequest\" in=\"_input\"/></rsb:script>");
            // Mirrors ASSOCIATEREQUEST.RSB, passing _input unchanged to the disassociate
            // operation.
            crmScripts.c("DISASSOCIATEREQUEST.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    <rsb:info title=\"DisassociateRequest\" description=\"Executes a disassociate request.\">    <input name=\"RelationshipName\"              desc=\"Name of the relationship to be used for the disassociation.\"   required=\"true\" />    <input name=\"TargetId\"                      desc=\"Id of the target to remove associations from.\"                 required=\"true\"/>    <input name=\"TargetLogicalName\"             desc=\"The logical name of the target to remove associations from.\"   required=\"true\" />    <input name=\"RelatedEntityId#\"              desc=\"Id of an entity to disassociate from the target.\"              required=\"true\" />    <input name=\"RelatedEntityLogicalName#\"     desc=\"Logical name of the entity to disassociate from the target.\"   required=\"true\" />      </rsb:info>  <rsb:push op=\"dynamicscrmadoDisassociateRequest\" in=\"_input\" output=\"outquery\"/></rsb:script>");
            // Forwards all inputs to the stored-procedure operation. The numbered inputs and the
            // allowed ParamType values are only declared in the script text; this class does not
            // check them.
            crmScripts.c("EXECUTEREQUEST.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    <rsb:info title=\"ExecuteRequest\" description=\"Executes a custom SOAP request based on user inputs.\">    <input name=\"CrmSdk\"              desc=\"The Dynamics CRM version.\" default=\"CRM 4.0\" values=\"CRM 4.0, CRM 2011\" required=\"true\"/>    <input name=\"SoapBody\"            desc=\"The body of the SOAP request. Do not include the soap:body tags.\" required=\"true\"/>    <input name=\"RequestName\"         desc=\"The name of the request. For instance, AssociateRequest. Required if SoapBody is not specified.\" required=\"true\" />     <input name=\"EntityPath\"          desc=\"A path to individual entities in the response. For example, using the CanManyToManyRequest in CRM 2011 API, the xpath would be: /Envelope/Body/ExecuteResponse/ExecuteResult/Results/KeyValuePairOfstringanyType.\" required=\"true\"/>    <input name=\"ParamName#\"          desc=\"The name of the specified input parameter.\" required=\"true\"/>     <input name=\"ParamType#\"          desc=\"A type of the specified input parameter.\"   values=\"BigInt,Boolean,CalendarRules,DateTime,Decimal,Double,EntityName,Integer,Lookup,Owner,Customer,ManagedProperty,Memo,Money,PartyList,Picklist,State,Status,String,Uniqueidentifier,Virtual,Rawxml,Relationship\" required=\"true\"/>     <input name=\"ParamValue#\"         desc=\"The value of the parameter.\" required=\"true\"/>     <input name=\"ParamLogicalName#\"   desc=\"The logical name for the entity. This is required for entity reference types such as Lookup. For instance, Account, Contact, and Lead.\" required=\"true\"/>       </rsb:info>  <rsb:push op=\"dynamicscrmadoExecuteStoredProcedure\" in=\"_input\"/></rsb:script>");
            // Calls its operation without naming any input set.
            crmScripts.c("GENERATEDEVICECREDENTIAL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t  <rsb:info title=\"GenerateDeviceCredential\" description=\"Generates the device name and password, which are used for Dynamics CRM Online authentication.\">    <input name='DeviceCredentialLocation'       desc='The file path to store the device name and device password. This attribute is used in only Windows Live Id authentication in Dynamic CRM Online.' required=\"true\"/>    <input name='DeviceCredentialPassword'       desc='The password to encrypt the device password. If the password is empty, the device password will not be encrypted. This attribute is used in only Windows Live Id authentication in Dynamic CRM Online.' required=\"true\"/>        <output name=\"DeviceName\"      desc=\"The user-defined Windows Live Services device Id. \"/>    <output name=\"DevicePassword\"  desc=\"The user-defined Windows Live Services device password.\"/>    <output name=\"Success\"         desc=\"Indicates whether the stored procedure was successful.\"/>   </rsb:info>    <rsb:push op=\"dynamicscrmadoGenerateDeviceCredential\"/></rsb:script>");
            // Copies only the stsurl value of the operation's output into a new item and pushes
            // that item, so callers receive that single field.
            crmScripts.c("GETSTSURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t  <rsb:info title=\"GetSTSUrl\" description=\"Gets the address for the security token service.\">\t    <output name=\"STSUrl\" desc=\"The address for the security token service.\"/>   </rsb:info>  <rsb:check attr=\"_connection.crmversion\">    <rsb:set attr=\"global.crmversion\" value=\"[_connection.crmversion | tolower()]\"/>  </rsb:check>  <rsb:call op=\"dynamicscrmadoGetSTSUrl\" in=\"_connection\" output=\"outquery\">    <rsb:set attr='toout.stsurl' value='[outquery.stsurl]' />    <rsb:push item=toout />  </rsb:call>  </rsb:script>");
            // Like ASSIGN.RSB, it lower-cases the connection's crmversion into global when
            // present, then passes both global and _input to the set-state operation.
            crmScripts.c("SETSTATE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t  <rsb:info title=\"SetState\" description=\"Sets the state and the status of the specified item.\">\t    <input name=\"Table\"         desc=\"The name of the table.\" required=\"true\" />     <input name=\"Id\"            desc=\"The Id of the item to change the state for.\" required=\"true\" />    <input name=\"StateCode\"     desc=\"The new state code for the item. Value must be a valid state code for the object in Dynamics CRM.\" required=\"true\"/>    <input name=\"StatusCode\"    desc=\"The new status code for the item. Value must be a valid status code for the object in Dynamics CRM.\" required=\"true\"/>        <output name=\"Success\" desc=\"This field is true if the object's state code and status code were updated, false otherwise.\"/>  </rsb:info>  <rsb:check attr=\"_connection.crmversion\">    <rsb:set attr=\"global.crmversion\" value=\"[_connection.crmversion | tolower()]\"/>  </rsb:check>  <rsb:push op=\"dynamicscrmadoSetState\" in=\"global,_input\"/></rsb:script>");
      }
      /// <summary>
      /// Returns null for a null, empty or unregistered name. Otherwise it upper-cases the name
      /// invariantly, so "sys_tables.rsd" and "SYS_TABLES.RSD" resolve to the same entry, and
      /// returns what scripts.c gives for that key.
      /// </summary>
      public string GetScript(string name) {
         string script = null;
         string key, result;
         bool flag = !string.IsNullOrEmpty(name);
         if (!flag) {
            result = script;
         } else {
            key = name.ToUpperInvariant();
            flag = !scripts.ContainsKey((object)key);
            if (!flag) {
               script = scripts.c(key);
            }
            result = script;
         }
         return result;

      }

      public bool HasScript(string name) {
         // True exactly when GetScript returns non-null, so a null or empty name is always false.
         bool exists = !(GetScript(name) == null);
         return exists;
      }

      /// <summary>
      /// Sizes the result from scripts.q() and fills it in the order keys.tN() yields values while
      /// keys.tQ() is true. Each value is cast to string, so the names come back in the stored
      /// upper-case form.
      /// </summary>
      public string[] GetScriptNames() {
         BVn keys = scripts.g();
         string[] names = new string[scripts.q()];
         int index = 0;
         while (keys.tQ()) {
            names[index++] = (string)keys.tN();
         }
         return names;

      }

      /// <summary>
      /// Same as ForProvider("DynamicsCRM"), the only provider the static constructor registers.
      /// </summary>
      public static ScriptStore GetDefault() {
         ScriptStore store = ForProvider("DynamicsCRM");
         return store;

      }

      public static ScriptStore ForProvider(string provider) {
         // A null provider throws NullReferenceException here. Case is folded with ToUpper, so
         // "dynamicscrm" matches the registered key.
         string key = provider.ToUpper();
         ScriptStore store = new ScriptStore();
         ScriptStore result;
         // When the provider is missing, the new store keeps its own empty scripts field instead
         // of failing, so callers get null from GetScript rather than an error.
         bool flag = !providerScripts.ContainsKey((object)key);
         if (!flag) {
            // Replaces the empty default with the BEf registered for this provider.
            store.scripts = providerScripts.c(key);
         }
         result = store;
         return result;


      }

   }

}
