/*
 * Holds built-in script texts grouped by provider, keyed by upper-cased script file names. The
 * static constructor fills one table of script XML under the key "ACCESS". ForSchema builds an
 * instance whose table comes from the registry entry for the upper-cased provider name. When no
 * entry exists, the instance keeps an empty table. Default is ForSchema("Access"). FindScript and
 * HasScript look up a table name after upper-casing it, and GetScripts lists the keys of the
 * instance's table.
 */
namespace AccessDataProvider
{
    using System;
    
    internal class ScriptRegistry
    {
        /// <summary>
        /// Shared by all instances; the outer key is an upper-cased provider name and each inner
        /// map goes from a script file name to its XML text.
        /// </summary>
        private static CodeMap<string, CodeMap<string, string>> registries;
        
        /// <summary>
        /// Starts empty in the constructor and is replaced by ForSchema when the provider is
        /// registered.
        /// </summary>
        private CodeMap<string, string> scripts;
        static ScriptRegistry()
        {
            registries = new CodeMap<string, CodeMap<string, string>>();
            CodeMap<string, string> extension0;
            extension0 = new CodeMap<string, string>();
            // The key is upper-cased so that it matches the upper-cased name ForSchema looks up.
            registries.T(("Access" . ToUpper()), extension0);
            // Keys keep their file extensions, so a lookup must include the extension as well.
            extension0.T("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified Oracle DB. Normally you do not use this table directly.\">  </rsb:info></rsb:script>");
            extension0.T("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"sys_tablecolumns\" description=\"This scripts lists the table columns.\">  </rsb:info></rsb:script>");
            extension0.T("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"sys_tables\" description=\"This scripts lists the table columns.\">  </rsb:info></rsb:script>");
            extension0.T("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </rsb:info>  <rsb:push op=\"coreInstallLicense\"/></rsb:script>");
            extension0.T("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />    <input name=\"Name\" desc=\"The table or procedure name.\"/>  </rsb:info>  <rsb:push op=\"coreClearMetadataCache\"/></rsb:script>");
            extension0.T("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </rsb:info>  <rsb:push op=\"coreInstallLicense\"/></rsb:script>");
            extension0.T("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />  </rsb:info></rsb:script>");
        }
        
        /// <summary>
        /// Private, so instances come only from ForSchema or Default.
        /// </summary>
        private ScriptRegistry()
        {
            this.scripts = new CodeMap<string, string>();
        }
        
        public string FindScript(string tablename)
        {
            string resources;
            // A null or empty name returns null without touching the table.
            if (!string.IsNullOrEmpty(tablename))
            {
                // Lookups ignore case through the invariant culture: "sys_tables.rsd" becomes
                // "SYS_TABLES.RSD" and is found, while "sys_tables" with no extension gives null.
                string tableUpper = tablename.ToUpperInvariant();
                if (this.scripts.ContainsKey(tableUpper))
                {
                    resources = this.scripts.N(tableUpper);
                }
                else
                {
                    resources = null;
                }
            }
            else
            {
                resources = null;
            }
            return resources;
        }
        
        public bool HasScript(string tablename)
        {
            // True exactly when FindScript returns a non-null text for this name.
            bool hasRsd = (this.FindScript(tablename) != null);
            return hasRsd;
        }
        
        public string[] GetScripts()
        {
            ValueCursor keys = this.scripts.vr();
            // The array length comes from vs(), and the loop fills it by index from the cursor
            // while wP() holds.
            string[] resources = new string[this.scripts.vs()];
            int i = 0;
            while (keys.wP())
            {
                resources[i++] = (string)keys.wv();
            }
            return resources;
        }
        
        public static ScriptRegistry Default()
        {
            // Shorthand for the one provider the static constructor registers.
            ScriptRegistry resources = ForSchema("Access");
            return resources;
        }
        
        public static ScriptRegistry ForSchema(string providername)
        {
            // This uses current-culture ToUpper, unlike FindScript's ToUpperInvariant, and a null
            // provider name throws a NullReferenceException here.
            string providerUpper = providername.ToUpper();
            ScriptRegistry schema = new ScriptRegistry();
            if (registries.ContainsKey(providerUpper))
            {
                // If the provider is not registered, the empty table from the constructor stays,
                // so FindScript returns null for every name.
                schema.scripts = registries.N(providerUpper);
            }
            return schema;
        }
    }
}
