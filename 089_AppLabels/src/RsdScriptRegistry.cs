/*
 * Holds named sets of script texts and hands out registries bound to one set. Each set is a table
 * from an upper-cased script file name to that script's XML source. The static constructor builds
 * the sets once, before the class is first used. ForName and ForEvdezaCrm then create a fresh
 * instance and attach the set whose key matches the upper-cased name. GetScript, HasScript and
 * GetAllScripts read only the attached set, so a registry made for an unknown name behaves as
 * empty, and callers must go through the static factories.
 */
using System;

namespace App.Labels {
  class RsdScriptRegistry {
    /// <summary>
    /// Shared by all instances and filled only in the static constructor. Keys are upper-cased set
    /// names, and each value is that set's script table, whose keys are also upper case.
    /// </summary>
    private static LookupTable<String, LookupTable<String, String>> scriptSets;
    /// <summary>
    /// Starts as a new empty table, so a registry whose name matched no set still answers lookups
    /// with null instead of failing on a null field. ForName replaces it only when a set is found.
    /// </summary>
    private LookupTable<String, String> scripts = new LookupTable<String, String>();

    /// <summary>
    /// Private so instances only come from ForName or ForEvdezaCrm.
    /// </summary>
    private RsdScriptRegistry() {
    }

    /// <summary>
    /// Runs once per application domain before the first access to the class, so scriptSets is
    /// populated before ForName can read it. Only one set is registered here.
    /// </summary>
    static RsdScriptRegistry() {
      scriptSets = new LookupTable<String, LookupTable<String, String>>();
      {
        LookupTable<String, String> evdezaScripts = new LookupTable<String, String>();
        // The set key is upper-cased with ToUpper, the same call ForName makes on the requested
        // name. For example, ForName("evdezacrm") and ForName("EvdezaCRM") both look up the same
        // upper-case key.
        scriptSets.X("EvdezaCRM".ToUpper(), evdezaScripts);
        // Script names are stored already upper-cased and with their extension, because GetScript
        // upper-cases the requested name before the lookup; a key containing lower-case letters
        // could never be matched. Each table script lists its columns as attr elements with type,
        // key, required, readonly and desc settings. It also declares a Rows@Next paging input,
        // sets the Table attribute, and binds the GET, POST, MERGE and DELETE methods to select,
        // insert, update and delete operations.
        evdezaScripts.X("CALLS.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2/"">  <rsb:info title=""Calls""    desc=""Create, update, delete, and query Calls data. This table is a subset of the Evdeza CRM Activities Module."">    <!-- Column Definitions -->    <attr name=""ID""                         xs:type=""string""    key=""true""  required=""false""  readonly=""true""   desc=""The Id of the call."" />    <attr name=""Created_By""                 xs:type=""string""                required=""false""  readonly=""false""  desc=""The name of the user who created the call."" />    <attr name=""SMCreatorID""                xs:type=""string""                required=""false""  readonly=""false""  desc=""The Id of the user who created the call."" />    <attr name=""Call_Owner""                 xs:type=""string""                required=""false""  readonly=""false""  desc=""The name of the user to whom the call is assigned."" />    <attr name=""SMOwnerID""                  xs:type=""string""                required=""false""  readonly=""false""  desc=""The Id of the user to whom the call is assigned."" />    <attr name=""Call_Type""                  xs:type=""string""                required=""false""  readonly=""false""  desc=""The type of the call. Valid values are Inbound and Outbound."" />    <attr name=""Call_Purpose""               xs:type=""string""                required=""false""  readonly=""false""  desc=""The purpose of the call."" />    <attr name=""Subject""                    xs:type=""string""                required=""true""   readonly=""false""  desc=""The name of the call."" />    <attr name=""Call_Start_Time""            xs:type=""datetime""              required=""false""  readonly=""false""  desc=""The datetime for the call."" />    <attr name=""Call_Duration""              xs:type=""string""                required=""false""  readonly=""false""  desc=""The duration of the call in the format mm:ss.""/>    <attr name=""RelatedToID""                xs:type=""string""                required=""false""  readonly=""true""   desc=""The Id of the related user."" />    <attr name=""Related_To""                 xs:type=""string""                required=""false""  readonly=""true""   desc=""The name of the related user."" />    <attr name=""ContactID""                  xs:type=""string""                required=""false""  readonly=""true""   desc=""The Id of the related Contact."" />    <attr name=""Contact_Name""               xs:type=""string""                required=""false""  readonly=""true""   desc=""The name of the related Contact."" />    <attr name=""Billable""                   xs:type=""boolean""               required=""false""  readonly=""false""  desc=""Whether or not the call is billable."" />    <attr name=""Call_Result""                xs:type=""string""                required=""false""  readonly=""false""  desc=""The result of the call."" />    <attr name=""Call_Status""                xs:type=""string""                required=""false""  readonly=""false""  desc=""The status of the call. Valid values are Current, Completed, and Scheduled."" />    <attr name=""Description""                xs:type=""string""                required=""false""  readonly=""false""  desc=""The details about the call."" />    <attr name=""Modified_By""                xs:type=""string""                required=""false""  readonly=""false""  desc=""The name of the user who last modified the call."" />    <attr name=""Modified_Time""              xs:type=""datetime""              required=""false""  readonly=""false""  desc=""The last time the call was modified."" />    <attr name=""Created_Time""               xs:type=""datetime""              required=""false""  readonly=""false""  desc=""When the call was created."" />    <!-- Pseudo Column definitions -->    <input name=""Rows@Next"" desc=""Identifier for the next page of results. Do not set this value manually."" />  </rsb:info>  <!-- Important table information -->  <rsb:set attr='Table' value='Calls' />  <rsb:script method=""GET"">    <rsb:push op=""zohocrmadoSelect""/>  </rsb:script>    <rsb:script method=""POST"">    <rsb:push op=""zohocrmadoInsert""/>  </rsb:script>    <rsb:script method=""MERGE"">    <rsb:push op=""zohocrmadoUpdate""/>  </rsb:script>    <rsb:script method=""DELETE"">    <rsb:push op=""zohocrmadoDelete""/>  </rsb:script></rsb:script>");
        // Same layout as the calls script. Here Start_DateTime and End_DateTime are required
        // alongside Subject.
        evdezaScripts.X("EVENTS.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2/"">  <rsb:info title=""Events""    desc=""Create, update, delete, and query Events data. This table is a subset of the Evdeza CRM Activities Module."">    <!-- Column Definitions -->    <attr name=""ID""                         xs:type=""string""    key=""true""  required=""false""  readonly=""true""   desc=""The Id of the event."" />    <attr name=""Created_By""                 xs:type=""string""                required=""false""  readonly=""false""  desc=""The name of the user who created the event."" />    <attr name=""SMCreatorID""                xs:type=""string""                required=""false""  readonly=""false""  desc=""The Id of the user who created the event."" />    <attr name=""Event_Owner""                xs:type=""string""                required=""false""  readonly=""false""  desc=""The name of the user to whom the event is assigned."" />    <attr name=""SMOwnerID""                  xs:type=""string""                required=""false""  readonly=""false""  desc=""The Id of the user to whom the event is assigned."" />    <attr name=""Subject""                    xs:type=""string""                required=""true""   readonly=""false""  desc=""The name of the event."" />    <attr name=""Start_DateTime""             xs:type=""datetime""              required=""true""   readonly=""false""  desc=""The start datetime for the event."" />    <attr name=""End_DateTime""               xs:type=""datetime""              required=""true""   readonly=""false""  desc=""The end datetime for the event."" />    <attr name=""Venue""                      xs:type=""string""                required=""false""  readonly=""false""  desc=""The location of the event."" />    <attr name=""RelatedToID""                xs:type=""string""                required=""false""  readonly=""true""   desc=""The Id of the related user."" />    <attr name=""Related_To""                 xs:type=""string""                required=""false""  readonly=""true""   desc=""The name of the related user."" />    <attr name=""ContactID""                  xs:type=""string""                required=""false""  readonly=""true""   desc=""The Id of the related Contact."" />    <attr name=""Contact_Name""               xs:type=""string""                required=""false""  readonly=""true""   desc=""The name of the related Contact."" />    <attr name=""Modified_By""                xs:type=""string""                required=""false""  readonly=""false""  desc=""The name of the user who last modified the event."" />    <attr name=""Modified_Time""              xs:type=""datetime""              required=""false""  readonly=""false""  desc=""The last time the event modified."" />    <attr name=""Created_Time""               xs:type=""datetime""              required=""false""  readonly=""false""  desc=""When the event was created."" />    <!-- Pseudo Column definitions -->    <input name=""Rows@Next"" desc=""Identifier for the next page of results. Do not set this value manually."" />  </rsb:info>  <!-- Important table information -->  <rsb:set attr='Table' value='Events' />  <rsb:script method=""GET"">    <rsb:push op=""zohocrmadoSelect""/>  </rsb:script>    <rsb:script method=""POST"">    <rsb:push op=""zohocrmadoInsert""/>  </rsb:script>    <rsb:script method=""MERGE"">    <rsb:push op=""zohocrmadoUpdate""/>  </rsb:script>    <rsb:script method=""DELETE"">    <rsb:push op=""zohocrmadoDelete""/>  </rsb:script></rsb:script>");
        // Unlike the table scripts, this one has no per-method blocks. It makes a single
        // test-connection call and pushes its result.
        evdezaScripts.X("SYS_CONNECT.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">  <rsb:info title=""Sys_Connect"" description=""This is a system table that allows you to test a connection."">  </rsb:info>    <rsb:call op=""zohocrmadoTestConnection"">    <rsb:push />  </rsb:call></rsb:script>");
        // Generic data script: it accepts any input plus a required Table name and passes the
        // caller's _input to each operation. The named table scripts instead fix Table with
        // rsb:set.
        evdezaScripts.X("SYS_DATA.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">  <rsb:info title=""Sys_Data"" description=""This is a system table that provides data from Evdeza CRM. Normally you do not use this table directly. It is used when you access data from Evdeza CRM tables."">    <input name=""*"" desc=""Input varies depending on the table."" />    <input name=""Table"" desc=""The name of the table."" required=""true"" />  </rsb:info>    <rsb:script method=""GET"">    <rsb:push op=""zohocrmadoSelect"" input=""_input""/>  </rsb:script>    <rsb:script method=""POST"">    <rsb:push op=""zohocrmadoInsert"" input=""_input""/>  </rsb:script>    <rsb:script method=""MERGE"">    <rsb:push op=""zohocrmadoUpdate"" input=""_input""/>  </rsb:script>    <rsb:script method=""DELETE"">    <rsb:push op=""zohocrmadoDelete"" input=""_input""/>  </rsb:script>  </rsb:script>");
        // Returns column metadata for the table named by the TableName input. The Required
        // attribute defaults to false.
        evdezaScripts.X("SYS_TABLECOLUMNS.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">  <rsb:info title=""Sys_TableColumns"" description=""This is a system table that lists the metadata of the table columns."">    <attr name=""ColumnName"" desc=""The name of the column.""                                                      />    <attr name=""IsKey"" desc=""Whether or not the column is a key."" xs:type=""boolean""                             />    <attr name=""SystemDataType"" desc=""The data type of the column.""                                             />    <attr name=""IsReadOnly"" desc=""Whether or not the column is read-only."" xs:type=""boolean""                    />    <attr name=""IsNullable"" desc=""Whether or not the column is nullable."" xs:type=""boolean""                     />    <attr name=""Description"" desc=""The description of the column.""                                              />    <attr name=""Required"" desc=""If the value is required for inserts or not."" xs:type=""boolean"" default = ""false""/>    <input name=""TableName"" desc=""The name of the table to describe.""                                           />  </rsb:info>    <rsb:call op=""zohocrmadoListColumns"">    <rsb:push/>   </rsb:call></rsb:script>");
        // Lists tables through one call, with id, schema, catalog, type and name attributes.
        evdezaScripts.X("SYS_TABLES.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">  <rsb:info title=""Sys_Tables"" description=""This is a system table that provides a list of tables."">    <attr name=""Id"" desc=""The Id of the table."" />    <attr name=""SchemaName"" desc=""The name of the schema."" />    <attr name=""CatalogName"" desc=""The name of the schema."" />    <attr name=""Type"" desc=""Type of table.""  />      <attr name=""TableName"" desc=""The name of the table."" />  </rsb:info>    <rsb:call op=""zohocrmadoListTables"" >    <rsb:push />  </rsb:call></rsb:script>");
        // Holds only an info block declaring a TableName attribute, with no call or push element.
        evdezaScripts.X("SYS_VIEWS.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">    <rsb:info title=""Sys_Views"" description=""This is a system table that provides a list of views."">    <attr name=""TableName"" desc=""The name of the table to filter."" default="""" />  </rsb:info></rsb:script>");
        // Same layout as the calls script, with Due_Date, Status, Priority and
        // Send_Notification_Email as the task-specific columns.
        evdezaScripts.X("TASKS.RSD", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2/"">  <rsb:info title=""Tasks""    desc=""Create, update, delete, and query Tasks data. This table is a subset of the Evdeza CRM Activities Module."">    <!-- Column Definitions -->    <attr name=""ID""                       xs:type=""string""    key=""true""  required=""false"" readonly=""true""   desc=""The Id of the task."" />    <attr name=""Created_By""               xs:type=""string""                required=""false"" readonly=""false""  desc=""The name of the user who created the task."" />    <attr name=""SMCreatorID""              xs:type=""string""                required=""false"" readonly=""false""  desc=""The Id of the user who created the task."" />    <attr name=""Task_Owner""               xs:type=""string""                required=""false"" readonly=""false""  desc=""The name of the user to whom the task is assigned."" />    <attr name=""SMOwnerID""                xs:type=""string""                required=""false"" readonly=""false""  desc=""The Id of the user to whom the task is assigned."" />    <attr name=""Subject""                  xs:type=""string""                required=""true""  readonly=""false""  desc=""The name of the task."" />    <attr name=""Due_Date""                 xs:type=""datetime""              required=""false"" readonly=""false""  desc=""The due date for the task."" />    <attr name=""RelatedToID""              xs:type=""string""                required=""false"" readonly=""true""   desc=""The Id of the related user."" />    <attr name=""Related_To""               xs:type=""string""                required=""false"" readonly=""true""   desc=""The name of the related user."" />    <attr name=""ContactID""                xs:type=""string""                required=""false"" readonly=""true""   desc=""The Id of the related Contact."" />    <attr name=""Contact_Name""             xs:type=""string""                required=""false"" readonly=""true""   desc=""The name of the related Contact."" />    <attr name=""Status""                   xs:type=""string""                required=""false"" readonly=""false""  desc=""The status of the task. Valid values are Not Started, Deferred, In Progress, Completed, and Waiting on Someone Else."" />    <attr name=""Priority""                 xs:type=""string""                required=""false"" readonly=""false""  desc=""The priority of the task. Valid values are Lowest, Low, Normal, High, and Highest."" />    <attr name=""Send_Notification_Email""  xs:type=""boolean""               required=""false"" readonly=""false""  desc=""Whether or not to send notification emails to the task owner."" />    <attr name=""Description""              xs:type=""string""                required=""false"" readonly=""false""  desc=""The details about the task."" />    <attr name=""Modified_By""              xs:type=""string""                required=""false"" readonly=""false""  desc=""The name of the user who last modified the task."" />    <attr name=""Modified_Time""            xs:type=""datetime""              required=""false"" readonly=""false""  desc=""The last time the task was modified."" />    <attr name=""Created_Time""             xs:type=""datetime""              required=""false"" readonly=""false""  desc=""When the task was created."" />    <!-- Pseudo Column definitions -->    <input name=""Rows@Next"" desc=""Identifier for the next page of results. Do not set this value manually."" />  </rsb:info>  <!-- Important table information -->  <rsb:set attr='Table' value='Tasks' />  <rsb:script method=""GET"">    <rsb:push op=""zohocrmadoSelect""/>  </rsb:script>    <rsb:script method=""POST"">    <rsb:push op=""zohocrmadoInsert""/>  </rsb:script>    <rsb:script method=""MERGE"">    <rsb:push op=""zohocrmadoUpdate""/>  </rsb:script>    <rsb:script method=""DELETE"">    <rsb:push op=""zohocrmadoDelete""/>  </rsb:script></rsb:script>");
        // The only entry with an .RSB extension. It takes User and Password inputs and passes
        // _input to its call. It then maps every field of the call's output item onto a new item
        // and pushes that item, which declares AuthToken and Result outputs.
        evdezaScripts.X("GETAUTHTOKEN.RSB", @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">  <rsb:info title=""GetAuthToken""  description=""Retrieves a user's authentication token."">    <input  name=""User""           description=""Specify your Evdeza CRM Username or Email ID. If this field is left blank, the connection string property of the same name will be used."" />    <input  name=""Password""       description=""Specify your Evdeza CRM Password. If this field is left blank, the connection string property of the same name will be used."" />    <output name=""AuthToken""      description=""The Authentication Token for the account.""/>    <output name=""Result""         description=""Whether the retrieval succeeded or not. This field will contain a failure reason, if reported by Evdeza CRM."" />  </rsb:info>    <!--<rsb:check attr=_input.User>    <rsb:set item=globalin attr=User value=[_input.User]/>  </rsb:check>  <rsb:check attr=_input.Password>    <rsb:set item=globalin attr=Password value=[_input.Password]/>  </rsb:check>-->    <rsb:call op=""zohocrmadoGetAuthToken"" input=_input output=""out"">    <rsb:map from=""out"" to=""toout"" map=""* = *"" />        <rsb:push item=toout />      </rsb:call></rsb:script>");
      }
    }



    /// <summary>
    /// Returns the script text for a name such as "calls.rsd". The name is upper-cased with the
    /// invariant culture to "CALLS.RSD" before the lookup, so case does not matter. The extension
    /// is part of the key, so "calls" alone finds nothing.
    /// </summary>
    public string GetScript(string name) {
      // rtn stays null on every path that does not find a script, including a null or empty name.
      string rtn = null;

      if (string.IsNullOrEmpty(name)) {
        return rtn;
      }
      string ukey = name.ToUpperInvariant();
      // Testing ContainsKey first means w is only called with a key known to be in the attached
      // set; a missing name falls through with rtn still null.
      if (scripts.ContainsKey(ukey)) {
        rtn = scripts.w(ukey);
      }

      return rtn;
    }

    /// <summary>
    /// True exactly when GetScript returns text, so the same rules apply: null or empty names and
    /// names outside the attached set give false. It performs the full lookup, so calling HasScript
    /// and then GetScript searches twice.
    /// </summary>
    public bool HasScript(string name) {
      bool rtn = (GetScript(name) != null);

      return rtn;
    }

    /// <summary>
    /// Copies each item from the KeyEnumerator returned by scripts.r() into a new string array,
    /// casting each one to string. An item that is not a string throws InvalidCastException.
    /// </summary>
    public string[] GetAllScripts() {
      KeyEnumerator l = scripts.r();
      // The array length is fixed from scripts.X() before the loop, which writes one slot per
      // successful oK step. If the enumeration yields more items than that length, the write
      // throws IndexOutOfRangeException; if it yields fewer, trailing slots stay null.
      string[] rtn = new string[scripts.X()];
      int i = 0;
      while (l.oK()) {
        rtn[i++] = (string)l.oU();
      }

      return rtn;
    }

    /// <summary>
    /// Shortcut for the one set registered in the static constructor. The mixed-case name works
    /// because ForName upper-cases it to the stored key.
    /// </summary>
    public static RsdScriptRegistry ForEvdezaCrm() {
      RsdScriptRegistry rtn = ForName("EvdezaCRM");
      return rtn;
    }

    /// <summary>
    /// Returns a new instance even when no set matches; that instance keeps its empty table, so
    /// every lookup misses. ToUpper here uses the current culture, while GetScript upper-cases with
    /// the invariant one.
    /// </summary>
    public static RsdScriptRegistry ForName(string name) {
      // A null name throws NullReferenceException here, before any instance is created.
      string ukey = name.ToUpper();
      RsdScriptRegistry registry = new RsdScriptRegistry();
      if (scriptSets.ContainsKey(ukey)) {
        registry.scripts = scriptSets.w(ukey);
      }

      return registry;
    }
  }
}
