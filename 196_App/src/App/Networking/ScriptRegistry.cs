/*
 * Holds fixed script texts per database, keyed by upper-cased database name and then by
 * upper-cased script file name, and hands out one registry per database. The static constructor
 * fills the shared table once, before any use of the class. ForDatabase copies the matching inner
 * map reference into a new instance, and FindScript, HasScript and GetAllScripts then read only
 * that instance's map.
 */
namespace App.Networking {
  using System;
  using System.Windows.Forms;

    internal class ScriptRegistry {
    /// <summary>
    /// Shared by all instances and filled only in the static constructor; its one entry here is
    /// under "BTRIEVE".
    /// </summary>
    static MessageMap<String, MessageMap<String, String>> scriptsByDatabase;
    /// <summary>
    /// Stays an empty map unless ForDatabase finds the database; it then points at the shared inner
    /// map itself, not a copy.
    /// </summary>
    MessageMap<String, String> scripts = new MessageMap<String, String>();
        private ScriptRegistry() {
        }
        /// <summary>
        /// Keys are stored upper-case so lookups that upper-case their input match regardless of
        /// the caller's casing.
        /// </summary>
        static ScriptRegistry()
        {
         scriptsByDatabase = new MessageMap<String, MessageMap<String, String>>();
                MessageMap<String, String> btrieveScripts = new MessageMap<String, String>();
         scriptsByDatabase.v("Btrieve".ToUpper(), btrieveScripts);
                btrieveScripts.v("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">"
          + "  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\">"
          + "  </rsb:info>"
          + "</rsb:script>");
                btrieveScripts.v("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">"
          + "  <rsb:info title=\"sys_tablecolumns\" description=\"This scripts lists the table columns.\">"
          + "    </rsb:info>"
          + "</rsb:script>");
                btrieveScripts.v("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">"
          + "  <rsb:info title=\"sys_tables\" description=\"This lists the available tables.\">"
          + "  </rsb:info>"
          + "</rsb:script>");
                btrieveScripts.v("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">"
          + "  <rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">"
          + "    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>"
          + "    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>"
          + "  </rsb:info>"
          + "  <rsb:push op=\"coreInstallLicense\"/>"
          + "</rsb:script>");
                btrieveScripts.v("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">"
          + "  <rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">"
          + "    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />"
          + "    <input name=\"Name\" desc=\"The table or procedure name.\"/>"
          + "  </rsb:info>"
          + "  <rsb:push op=\"coreClearMetadataCache\"/>"
          + "</rsb:script>");
                btrieveScripts.v("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">"
          + "  <rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">"
          + "    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>"
          + "    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>"
          + "    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>"
          + "  </rsb:info>"
          + "  <rsb:push op=\"coreInstallLicense\"/>"
          + "</rsb:script>");
                btrieveScripts.v("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">"
          + "  <rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">"
          + "    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />"
          + "  </rsb:info>"
          + "</rsb:script>");
        }
    /// <summary>
    /// Returns null for a null or empty name or for a name absent from this registry's map.
    /// </summary>
    public String FindScript(String name) {
            String script = null;
            if (String.IsNullOrEmpty(name)) {
                return script;
            } else {
                // For example, "sys_tables.rsd" becomes "SYS_TABLES.RSD", which matches an entry
                // in the Btrieve registry.
                String key = name.ToUpperInvariant();
                if (scripts.ContainsKey(key)) {
                    script = scripts.v(key);
                }
                return script;
            }
        }
    /// <summary>
    /// A script counts as present only if FindScript returns non-null, so empty or null names
    /// always give false.
    /// </summary>
    public Boolean HasScript(String name) {
            Boolean found = (FindScript(name) != null);
            return found;
        }
    /// <summary>
    /// Walks the map's cursor, casting each yielded item to String and storing the items in cursor
    /// order.
    /// </summary>
    public String[] GetAllScripts() {
            ValueCursor cursor = scripts.e();
            String[] names = new String[scripts.v()];
            Int32 index = 0;
            while (cursor.dP()) {
                names[index++] = (String) cursor.dd();
            }
            return names;
        }
  public static ScriptRegistry ForBtrieve() {
    // Same as passing "Btrieve" to ForDatabase; the upper-casing there makes it match the
    // "BTRIEVE" key.
    ScriptRegistry registry = ScriptRegistry.ForDatabase("Btrieve");
    return registry;
  }
  /// <summary>
  /// A null database name throws NullReferenceException at the ToUpper call.
  /// </summary>
  public static ScriptRegistry ForDatabase(String database) {
     String key = database.ToUpper();
     ScriptRegistry registry = new ScriptRegistry();
      // For an unknown database the new registry keeps its empty map, so FindScript returns null
      // for every name.
      if (scriptsByDatabase.ContainsKey(key)) {
        registry.scripts = scriptsByDatabase.v(key);
      }
      return registry;
   }

  }
}
