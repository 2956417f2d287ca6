/*
 * Gives each SQL dialect a catalog of script texts and a list of column definitions. The static
 * constructor builds two static tables keyed by upper-cased dialect name, and only Teradata is
 * registered. ForDialect (or ForTeradata) creates an instance that takes that dialect's entries,
 * or keeps its own default collections if the dialect is not registered. Instances then look up
 * scripts by case-insensitive file name. Calls need no set order, because the static tables are
 * ready before any static member runs.
 */
namespace ConnectionProperties;
using System;

internal class DialectCatalog
{
    /// <summary>
    /// Dialect-level tables built once by the static constructor; ForDialect checks only this
    /// table, then reads columnsByDialect with the same key, so each dialect registered here must
    /// also be registered there.
    /// </summary>
    private static global::ConnectionProperties.ConnectionProperties2<string, global::ConnectionProperties.ConnectionProperties2<string, string>> scriptsByDialect;
    private static global::ConnectionProperties.ConnectionProperties2<string, global::System.Collections.Generic.List<string[]>> columnsByDialect;
    /// <summary>
    /// Per-instance defaults that are replaced only when ForDialect finds the dialect, so an
    /// unknown dialect still yields a usable catalog object.
    /// </summary>
    private global::ConnectionProperties.ConnectionProperties2<string, string> scripts = new global::ConnectionProperties.ConnectionProperties2<string, string>();
    private global::System.Collections.Generic.List<string[]> columns = (global::System.Collections.Generic.List<string[]>) new global::ConnectionProperties.ElementList<string[]>();

    /// <summary>
    /// Private, so instances come only from ForDialect or ForTeradata.
    /// </summary>
    private DialectCatalog()
    {
    }

    static DialectCatalog()
    {
        global::ConnectionProperties.DialectCatalog.scriptsByDialect = new global::ConnectionProperties.ConnectionProperties2<string, global::ConnectionProperties.ConnectionProperties2<string, string>>();
        global::ConnectionProperties.DialectCatalog.columnsByDialect = new global::ConnectionProperties.ConnectionProperties2<string, global::System.Collections.Generic.List<string[]>>();
        // Registers the Teradata column list under the same upper-cased key used for the scripts
        // below.
        global::ConnectionProperties.DialectCatalog.InitializeColumns();
        global::ConnectionProperties.ConnectionProperties2<string, string> dialectScripts = new global::ConnectionProperties.ConnectionProperties2<string, string>();
        global::ConnectionProperties.DialectCatalog.scriptsByDialect.w("Teradata".ToUpper(), dialectScripts);
        // Script keys are upper-case file names ending in .RSB or .RSD. GetScript upper-cases its
        // argument to match them, so "sys_clearmetadatacache.rsb" finds the entry under
        // "SYS_CLEARMETADATACACHE.RSB".
        dialectScripts.w("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
        dialectScripts.w("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
        dialectScripts.w("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
        dialectScripts.w("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
    }

    public string GetScript(string name)
    {
        // A null or empty name skips the lookup and falls through to return null.
        if (!string.IsNullOrEmpty(name))
        {
            // Upper-casing makes the lookup case-insensitive: "Sys_ActivateLicense.rsb" and
            // "SYS_ACTIVATELICENSE.RSB" find the same script.
            string key = name.ToUpperInvariant();
            if (this.scripts.ContainsKey(key))
            {
                return scripts.t(key);
            }
        }

        return null;
    }

    public global::System.Collections.Generic.List<string[]> GetColumns()
    {
        // Returns the catalog's own list, not a copy, so a caller that changes it changes what
        // this catalog returns later.
        global::System.Collections.Generic.List<string[]> result = this.columns;
        return result;
    }

    public bool HasScript(string name)
    {
        // Built on GetScript, so a null, empty or unknown name gives false.
        bool result = this.GetScript(name) != null;
        return result;
    }

    public string[] GetScriptNames()
    {
        global::ConnectionProperties.IBoxedSource source = this.scripts.k();
        // The array is sized from the scripts table before the loop, and the loop fills it in the
        // order the IBoxedSource yields each boxed name.
        string[] names = new string[this.scripts.j()];
        int index = 0;
        while (source.HasValue())
        {
            names[index++] = (string)source.GetBoxed();
        }

        return names;
    }

    public static global::ConnectionProperties.DialectCatalog ForTeradata()
    {
        global::ConnectionProperties.DialectCatalog result = global::ConnectionProperties.DialectCatalog.ForDialect("Teradata");
        return result;
    }

    public static bool IsDialectRegistered(string dialect)
    {
        // dialect must not be null, or ToUpper throws NullReferenceException; "teradata" and
        // "TERADATA" both map to the registered key.
        string key = dialect.ToUpper();
        bool registered = global::ConnectionProperties.DialectCatalog.scriptsByDialect.ContainsKey(key);
        return registered;
    }

    public static global::ConnectionProperties.DialectCatalog ForDialect(string dialect)
    {
        // The name is upper-cased the same way as at registration, so any casing of "Teradata"
        // matches.
        string key = dialect.ToUpper();
        global::ConnectionProperties.DialectCatalog catalog = new global::ConnectionProperties.DialectCatalog();
        if (global::ConnectionProperties.DialectCatalog.scriptsByDialect.ContainsKey(key))
        {
            catalog.scripts = global::ConnectionProperties.DialectCatalog.scriptsByDialect.t(key);
            catalog.columns = global::ConnectionProperties.DialectCatalog.columnsByDialect.t(key);
        }

        return catalog;
    }

    private static void InitializeColumns()
    {
        global::System.Collections.Generic.List<string[]> dialectColumns = (global::System.Collections.Generic.List<string[]>) new global::ConnectionProperties.ElementList<string[]>();
        global::ConnectionProperties.DialectCatalog.columnsByDialect.w("Teradata".ToUpper(), dialectColumns);
    }
}
