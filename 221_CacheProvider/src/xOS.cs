/*
 * Keeps RSD script texts for each connection type and hands out registries limited to one type.
 * The static constructor builds one set for OracleSalesCloud, passed with the upper-cased type
 * name. It holds four scripts: SYS_CONNECT.RSD, SYS_DATA.RSD, SYS_TABLECOLUMNS.RSD and
 * SYS_TABLES.RSD. GetForConnection and GetDefault create a new instance and point its scripts
 * field at the matching set. GetScript, HasScript and GetAllScripts read only that field. The
 * exception type puts its numeric code in front of each message and stores the code when
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Data.CData.OracleSalesCloud;
using System.Data.Common;

namespace CacheProvider {
  #region Metadata Controller
  
  #region ScriptRegistry
  internal class ScriptRegistry {
    /// <summary>
    /// Static and shared by every instance, and filled once by the static constructor before the
    /// class is first used.
    /// </summary>
    private static KeyedDictionary<string, KeyedDictionary<string, string>> scriptSets = new KeyedDictionary<string, KeyedDictionary<string, string>>();

    static ScriptRegistry()
    {
      #region OracleSalesCloud
      KeyedDictionary<string, string> H_OracleSalesCloud = new KeyedDictionary<string, string>();
      // The type name is upper-cased here and again in GetForConnection, so a lookup for
      // "oraclesalescloud" still matches.
      CacheProvider.ScriptRegistry.scriptSets.I("OracleSalesCloud".ToUpper(), H_OracleSalesCloud);
      #region test
      // Script names are registered in upper case, which matches the upper-casing GetScript
      // applies to requested names.
      H_OracleSalesCloud.I("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">"+
                                              "  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\">" +
                                              "  </rsb:info>  "+
                                              "  <rsb:call op=\"oraclesalescloudadoTestConnection\">"+
         																			 "    <rsb:push />"+
         																			 "  </rsb:call>"+
																			         "</rsb:script>");

      #endregion
      #region data
      // The GET, POST, MERGE and DELETE sections forward the request input to the select, insert,
      // update and delete operations in that order.
      H_OracleSalesCloud.I("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">"+
                                           "  <rsb:info title=\"Sys_Data\" description=\"This is a system table that provides data from the specified SharePoint List. Normally you do not use this table directly. It is used when you access data from custom lists.\">"+
      	      															 "    <input name=\"*\" desc=\"Input varies depending on the table.\" />"+
      																		 "    <input name=\"Table\" desc=\"The name of the table.\" required=\"true\" />"+
      																		 "  </rsb:info>  "+
      																		 "  <rsb:script method=\"GET\">"+
      																		 "    <rsb:push op=\"oraclesalescloudadoSelect\" input=\"_input\"/>"+
      																		 "  </rsb:script>"+
         																	 "  <rsb:script method=\"POST\">"+
      																		 "    <rsb:push op=\"oraclesalescloudadoInsert\" input=\"_input\"/>"+
      																		 "  </rsb:script>"+
      																		 "  <rsb:script method=\"MERGE\">"+
      																		 "    <rsb:push op=\"oraclesalescloudadoUpdate\" input=\"_input\"/>"+
      																		 "  </rsb:script>"+
      																     "    <rsb:script method=\"DELETE\">"+
      																		 "    <rsb:push op=\"oraclesalescloudadoDelete\" input=\"_input\"/>"+
      																		 "  </rsb:script>"+
																			 "  </rsb:script>");
      #endregion
      #region listcolumns
      // Declares the column metadata attributes it returns and takes the table to describe as the
      // TableName input.
      H_OracleSalesCloud.I("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">"+
                                          				 "  <rsb:info title=\"Sys_TableColumns\" description=\"This is a system table that lists the metadata of the table columns.\">"+
                                          				 "    <attr name=\"ColumnName\" desc=\"The name of the column.\" />"+
                                          				 "    <attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" />"+
                                          				 "    <attr name=\"SystemDataType\" desc=\"The data type of the column.\" />"+
                                          				 "    <attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" />"+
                                          				 "    <attr name=\"IsNullable\" desc=\"Whether or not the column is nullable.\" xs:type=\"boolean\" />"+
                                          				 "    <attr name=\"IsDBGenerated\" desc=\"Whether or not the column will have a default value in Salesforce.\" xs:type=\"string\" />"+
                                          				 "    <attr name=\"Description\" desc=\"The description of the column.\" />"+
                                          				 "    <input name=\"TableName\" desc=\"The name of the table to describe.\" />"+
                                          				 "  </rsb:info>  "+
                                          				 "  <rsb:call op=\"oraclesalescloudadoListFields\">"+
                                          				 "    <rsb:push/>"+
                                          			   "   </rsb:call>"+
																			           "</rsb:script>");
      #endregion
      #region listTables
      // Declares table attributes such as schema, catalog and table name and calls the
      // list-objects operation without inputs.
      H_OracleSalesCloud.I("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">"+
                                     "  <rsb:info title=\"Sys_Tables\" description=\"This is a system table that provides a list of tables.\">"+
                                     "    <attr name=\"Id\" desc=\"The id of the column.\" />"+
                                     "    <attr name=\"SchemaName\" desc=\"The name of the Schema.\" />"+
                                     "    <attr name=\"CatalogName\" desc=\"The name of the Catalogue.\" />"+
                                     "    <attr name=\"Type\" desc=\"type of columns\"  />"+
                                     "  "+
                                     ""+
                                     "    <attr name=\"TableName\" desc=\"The name of the table.\" />"+
                                    "  </rsb:info>"+
                                     "  "+
                                     "  <rsb:call op=\"oraclesalescloudadoListObjects\" >"+
                                     "    <rsb:push />"+
                                    "  </rsb:call>"+
                                     "</rsb:script>");
      #endregion
      #endregion
    }
    /// <summary>
    /// Starts as an empty dictionary, so an instance for an unknown connection type still answers
    /// lookups.
    /// </summary>
    private KeyedDictionary<string, string> scripts = new KeyedDictionary<string, string>();
    /// <summary>
    /// Private, so instances come only from GetForConnection or GetDefault.
    /// </summary>
    private ScriptRegistry() { }
    
    public string GetScript(string name)
    {
      string script = null;
      // A null or empty name returns null without touching the dictionary.
      if (string.IsNullOrEmpty(name)) return script;

      // For example, "sys_tables.rsd" becomes "SYS_TABLES.RSD" and finds the registered script.
      string key = name.ToUpperInvariant();

      // Checked first, so a missing name leaves script as null instead of calling Q.
      if (this.scripts.ContainsKey(key))
        script = this.scripts.Q(key);

      return script;
    }

    public bool HasScript(string name)
    {
      // A name counts as present only when GetScript returns text, so a null or empty name is
      // never found.
      bool found = (GetScript((name)) != null);
      return found;
    }
    
    public string[] GetAllScripts() {
      KeyEnumerator keys = this.scripts.B();
      // The array is sized before the walk, so the loop depends on the enumerator yielding no more
      // items than this count.
      string[] f = new string[this.scripts.M()];
      int i = 0;

      while(keys.KJ())
        f[i++] = (string)keys.Kw();

      return f;
    }

    /// <summary>
    /// Same as calling GetForConnection("OracleSalesCloud").
    /// </summary>
    public static CacheProvider.ScriptRegistry GetDefault() { return CacheProvider.ScriptRegistry.GetForConnection("OracleSalesCloud"); }

    public static CacheProvider.ScriptRegistry GetForConnection(string name)
    {
      // name must not be null, or ToUpper throws a NullReferenceException.
      string key = name.ToUpper();
      CacheProvider.ScriptRegistry registry = new CacheProvider.ScriptRegistry();
      // An unknown name leaves the empty dictionary in place, so every GetScript call on the
      // returned registry gives null.
      if(CacheProvider.ScriptRegistry.scriptSets.ContainsKey(key)) registry.scripts = CacheProvider.ScriptRegistry.scriptSets.Q(key);

      return registry;
    }
  }
  #endregion
  #endregion
}

namespace System.Data.CData.OracleSalesCloud {
  #region OracleSalesCloudException
  [Serializable]
  internal class OracleSalesCloudException : DbException {
    internal int ErrorCode;

    /// <summary>
    /// The code is put into the message text: code 7 with "Timed out" gives "[7] Timed out".
    /// </summary>
    public OracleSalesCloudException(int code, string message, Exception inner) : base("[" + code + "] " + message, inner)
    {
      this.ErrorCode = code;
    }

    /// <summary>
    /// The link demand requires the immediate caller to hold the serialization formatter
    /// permission.
    /// </summary>
    [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      // Stores the code under "code" before the base call adds the standard exception data.
      info.AddValue("code", this.ErrorCode);
      base.GetObjectData(info, context);
    }
  }
  #endregion
}
