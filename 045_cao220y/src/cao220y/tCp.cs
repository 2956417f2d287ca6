/*
 * Holds a fixed catalog of script texts, keyed by upper-cased product name and then by upper-cased
 * script file name, built once by the static constructor. Callers get an instance through A, or
 * through h for the one product registered here. A attaches that product's name-to-text map to a
 * new instance, or keeps the instance's empty map when the product is unknown. S then looks up one
 * script by file name regardless of case, g tests whether one exists, and P lists the names.
 */
using System;
using System.IO;
using System.Data.Common;

namespace cao220y {
  internal class tCp {
    /// <summary>
    /// Product-level registry read by every instance; it is filled only in the static constructor,
    /// so it is complete before A or h can read it.
    /// </summary>
    private static sxa<string, sxa<string, string>> scriptsByProduct;
    /// <summary>
    /// Starts as a new empty map, so an instance for an unregistered product still works and S
    /// returns null for every name; A replaces it when the product is registered.
    /// </summary>
    private sxa<string, string> scripts=new sxa<string, string>();

    /// <summary>
    /// Private, so instances can only come from A or h.
    /// </summary>
    private tCp() {
    }
    /// <summary>
    /// Runs once before the type is first used. The product key is upper-cased with the same
    /// ToUpper call that A uses, so both sides produce the same key.
    /// </summary>
    static tCp() {
      scriptsByProduct=new sxa<string, sxa<string, string>>();
      // Every script below is passed to W on this map, keyed by an upper-case file name that
      // includes its extension.
      sxa<string, string> productScripts=new sxa<string, string>();
      scriptsByProduct.W("AzureTables".ToUpper(), productScripts);
      // Keys are written in upper case because S upper-cases the requested name before the lookup;
      // a key with any lower-case letter could never be found.
      productScripts.W("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\">  </rsb:info>  <rsb:call op=\"azureadoTestConnection\"/></rsb:script>");
      // This table script routes GET, POST, MERGE and DELETE requests to the select, insert,
      // update and delete calls, pushing the call output each time.
      productScripts.W("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Data\" description=\"This is a system table which provides data from the specified table. Normally you do not use this table directly. It is used when you access data from custom lists.\">    <input name=\"*\" desc=\"Input varies depending on the table.\" />    <input name=\"Table\" desc=\"The name of the table.\" required=\"true\" />  </rsb:info>      \t<rsb:script method=\"GET\">\t\t<rsb:call op=\"azureadoSelect\" output=\"out\">\t\t\t<rsb:push item=\"out\"/>\t\t</rsb:call>\t</rsb:script>  <rsb:script method=\"POST\">\t\t<rsb:call op=\"azureadoInsert\" output=\"out\">\t\t\t<rsb:push item=\"out\"/>      <rsb:push />    </rsb:call>  </rsb:script>  <rsb:script method=\"MERGE\">\t\t<rsb:call op=\"azureadoUpdate\" output=\"out\">\t\t\t<rsb:push item=\"out\"/>      <rsb:push />    </rsb:call>  </rsb:script>  <rsb:script method=\"DELETE\">  \t\t<rsb:call op=\"azureadoDelete\" output=\"out\">\t\t\t<rsb:push item=\"out\"/>      <rsb:push />    </rsb:call>  </rsb:script></rsb:script>");
      productScripts.W("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\">    <attr name=\"IndexName\"                    desc=\"The name of the index.\" />    <attr name=\"ColumnName\"                   desc=\"The name of the column.\" />    <attr name=\"CatalogName\"                  desc=\"The name of the catalog.\" />    <attr name=\"SchemaName\"                   desc=\"The name of the schema.\" />    <attr name=\"TableName\"                    desc=\"The name of the table.\" />    <attr name=\"IsUnique\"   xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\"/>    <attr name=\"IsPrimary\"  xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\"  />    <attr name=\"Type\"                         desc=\"The type of the column.\" />    <attr name=\"SortOrder\"                    desc=\"The order used in the collation of the index.\" />        <input name=\"TableName\" desc=\"The name of the table to list indexes for.\" />  </rsb:info>  <rsb:push op=\"coreListIndexes\" /></rsb:script>");
      productScripts.W("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_TableColumns\" description=\"This is a system table which lists the metadata of the table columns.\">    <attr name=\"ColumnName\" desc=\"The name of the column.\" />    <attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" />    <attr name=\"SystemDataType\" desc=\"The datatype of the column.\" />    <attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" />    <input name=\"TableName\" desc=\"The name of the table to describe.\" />  </rsb:info>    <rsb:call op=\"azureadoListColumns\" output=\"column\" >    <rsb:push item=column />  </rsb:call></rsb:script>");
      // When the connection has a Tables value, the script splits it on commas and pushes each
      // name as a row without querying the store; otherwise it calls the list-tables op with the
      // caller's input.
      productScripts.W("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Tables\" description=\"This is a system table which provides a list of tables.\">    <attr name=\"TableName\" desc=\"The name of the table.\" />    <attr name=\"TableType#\" desc=\"The type of table.\" />  </rsb:info>    <rsb:check attr=\"_connection.Tables\">    <rsb:enum list=\"[_connection.Tables]\" sep=\",\">      <rsb:set attr=\"table.TableName\" value=\"[_value]\" />      <rsb:push item=\"table\" />    </rsb:enum>    <rsb:else>      <rsb:call op=\"azureadoListTables\"  input=\"_input\" output=\"table\" >        <rsb:push item=\"table\" />      </rsb:call>    </rsb:else>  </rsb:check></rsb:script>");
      // This script and the CreateTable and DropTable scripts follow one pattern: they set the
      // operation attribute to a specific name, then call the shared execute-operation op.
      productScripts.W("CREATEENTITYWITHTYPES.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"CreateEntityWithTypes\" description=\"Creates a new record with the given data types.  If a column is not found on an existing entity, you will need to use this procedure  to set the type of the property to something other than string.\">    <input name=\"TableName\"             desc=\"The name of the table.\" required='true' />    <input name=\"PartitionKey\"          desc=\"The partition key for the new entity.\" />    <input name=\"RowKey\"                desc=\"The row key for the new entity.\" />    <input name=\"PropertyName#\"         desc=\"The name for the property.\" other:isarray=\"true\" />    <input name=\"PropertyType#\"         desc=\"The data type for the property.\" values=\"string,integer,datetime,boolean,double,long,binary\"  other:isarray=\"true\" />    <input name=\"PropertyValue#\"        desc=\"The value for the property.\"  other:isarray=\"true\" />    <output name=\"Success\" desc=\"Returns true if the entity was created and False otherwise\" />  </rsb:info>    <rsb:set attr=\"operation\" value=\"azureCreateEntity\" />  <rsb:call op=\"azureadoExecuteOperation\" >    <rsb:push />  </rsb:call></rsb:script>");
      // Before calling coreCreateSchema, it sets on the input the get, merge, post and delete
      // operation names, the same four ops the Sys_Data script uses.
      productScripts.W("CREATESCHEMA.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">   <rsb:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table or view.\">     <input   name=\"TableName\"    desc=\"The name of the table or view.\"                                                                                                                  required=\"True\"   />     <input   name=\"FileName\"     desc=\"The full file path and name of the schema to generate. Ex : 'C:\\\\Users\\\\User\\\\Desktop\\\\Azure\\\\NorthwindProducts.rsd'\"                                              />     <input   name=\"FileStream\"   desc=\"An instance of an output stream where file data is written to. Only used if FileName is not set.\"                          streamoutput=\"true\"                     />     <output  name=\"Result\"       desc=\"Returns Success or Failure.\"                                                                                                                                       />     <output  name=\"FileData\"     desc=\"The generated schema encoded in Base64. Only returned if FileName is not set.\"                                                                                     />   </rsb:info>   <rsb:set attr=\"_input.getop\" value=\"azureadoSelect\" />   <rsb:set attr=\"_input.mergeop\" value=\"azureadoUpdate\" />   <rsb:set attr=\"_input.postop\" value=\"azureadoInsert\" />   <rsb:set attr=\"_input.deleteop\" value=\"azureadoDelete\" />   <rsb:call op=\"coreCreateSchema\">     <rsb:push />   </rsb:call> </rsb:script>");
      productScripts.W("CREATETABLE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"CreateTable\" description=\"Creates a new table in the Azure system.\">    <input name=\"TableName\" desc=\"The name of the table.\" required='true' />        <output name=\"Success\" desc=\"Returns true if the table was created and False otherwise\" />  </rsb:info>    <rsb:set attr=\"operation\" value=\"azureCreateTable\" />  <rsb:call op=\"azureadoExecuteOperation\" >    <rsb:push />  </rsb:call></rsb:script>");
      productScripts.W("DROPTABLE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"DropTable\" description=\"Drops an existing table in the Azure system.\">    <input name=\"TableName\" desc=\"The name of the table.\" required='true' />        <output name=\"Success\" desc=\"Returns true if the table was deleted and False otherwise\" />  </rsb:info>    <rsb:set attr=\"operation\" value=\"azureDropTable\" />  <rsb:call op=\"azureadoExecuteOperation\" >    <rsb:push />  </rsb:call></rsb:script>");
      // This script and the two after it are marked hidden in their info block, and each only
      // pushes a core op with the caller's inputs.
      productScripts.W("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </rsb:info>  <rsb:push op=\"coreInstallLicense\"/></rsb:script>");
      productScripts.W("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />    <input name=\"Name\" desc=\"The table or procedure name.\"/>  </rsb:info>  <rsb:push op=\"coreClearMetadataCache\"/></rsb:script>");
      productScripts.W("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </rsb:info>  <rsb:push op=\"coreInstallLicense\"/></rsb:script>");
      // Has no call, only an info block marked internal that lists NextPageToken as an extension
      // column.
      productScripts.W("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />  </rsb:info></rsb:script>");
    }
    /// <summary>
    /// Returns the script text for a file name, extension included, or null when the name is empty
    /// or not registered. Example: S("sys_tables.rsd") becomes key "SYS_TABLES.RSD" and finds its
    /// text, while S("Sys_Tables") lacks the extension and returns null.
    /// </summary>
    public string S(string name) {
      string result=null;
      // This check must come first, because ToUpperInvariant on a null name would throw a
      // NullReferenceException.
      if(string.IsNullOrEmpty(name))
        return null;
      // Invariant upper-casing keeps the lookup independent of the current culture.
      string key=name.ToUpperInvariant();
      // result stays null whenever ContainsKey reports no match for the key.
      if(scripts.ContainsKey(key))
        result=scripts.v(key);
      return result;
    }
    /// <summary>
    /// Reports whether S finds text for the name, so null, empty and unregistered names all give
    /// false.
    /// </summary>
    public bool g(string name) {
      bool exists=(S(name) != null);
      return exists;
    }
    /// <summary>
    /// Lists the names in the current map in whatever order its enumerator gives them; nothing here
    /// sorts them.
    /// </summary>
    public string[] P() {
      szy enumerator=scripts.Y();
      string[] names=new string[scripts.v()];
      int index=0;
      // Each step casts the enumerator's current item to string, so the items must be strings or
      // the cast throws InvalidCastException.
      while(enumerator.aU())
        names[index++]=(string)enumerator.at();
      return names;
    }
    /// <summary>
    /// Shortcut for A with the single product registered in the static constructor, so its result
    /// carries all of the scripts above.
    /// </summary>
    public static tCp h() {
      tCp result=A("AzureTables");
      return result;
    }
    /// <summary>
    /// Builds a new instance for the product name. product must not be null, because ToUpper is
    /// called on it before any check.
    /// </summary>
    public static tCp A(string product) {
      // Uses ToUpper to match the static constructor, so a lower-case spelling of the registered
      // product name still finds its map.
      string key=product.ToUpper();
      tCp result=new tCp();
      // An unknown product keeps the empty map from the field initializer, so A never returns
      // null.
      if(scriptsByProduct.ContainsKey(key))
        result.scripts=scriptsByProduct.v(key);
      return result;
    }
  }
}
