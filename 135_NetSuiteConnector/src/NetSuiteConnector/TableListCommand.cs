/*
 * Lists the tables returned by Connection.Wc(null, null, null), writing each table's standard and
 * NetSuite-specific metadata to Context and calling source.Pc() once per table.
 */
using System;

namespace NetSuiteConnector {
internal class TableListCommand : NetSuiteRequest, IRecordHandler {
public string GetPrefix() {
    string prefix = "";
    return(prefix);
}
public void Execute(ConfigSource source) {
    Initialize(source);
    RecordMetadata[] tables = null;
    // If the table lookup fails, the exception is passed on to the caller.
    try {
        tables = Connection.Wc(null, null, null);
    }
    catch (System.Exception) {
        throw;
    }
    // A null table array produces no output.
    for (int i = 0; tables != null && i < tables.Length; i++) {
        Context.qY("catalogname", tables[i].u());
        Context.qY("schemaname", tables[i].C());
        Context.qY("tablename", tables[i].J());
        Context.qY("tabletype", tables[i].s());
        Context.qY("description", tables[i].y());
        Context.qY("ishidden", "" + tables[i].p());
        Context.qY("internalid", tables[i].go("other:internalid"));
        Context.qY("scriptid", tables[i].go("other:scriptid"));
        // iscustomtable and supportsgetdeleted fall back to "false" when the metadata value
        // satisfies StringUtil.Ot.
        if (!StringUtil.Ot(tables[i].go("other:iscustomtable"))) {
            Context.qY("iscustomtable", tables[i].go("other:iscustomtable"));
        }
        else {
            Context.qY("iscustomtable", "false");
        }
        Context.qY("schemafile", tables[i].go("other:schemafile"));
        Context.qY("namespaceuri", tables[i].go("other:namespaceuri"));
        Context.qY("searchtype", tables[i].go("other:searchtype"));
        Context.qY("searchname", tables[i].go("other:searchname"));
        Context.qY("listname", tables[i].go("other:listname"));
        Context.qY("subtype", tables[i].go("other:subtype"));
        Context.qY("costingmethod", tables[i].go("other:costingmethod"));
        Context.qY("joincolumnnames", tables[i].go("other:joincolumnnames"));
        Context.qY("joincolumntypes", tables[i].go("other:joincolumntypes"));
        Context.qY("joincriterianames", tables[i].go("other:joincriterianames"));
        Context.qY("joincriteriatypes", tables[i].go("other:joincriteriatypes"));
        // The output key supportsgetdeleted is read from the metadata key supportgetdeleted, the
        // same key GetDeletedCommand checks before running.
        if (!StringUtil.Ot(tables[i].go("supportgetdeleted"))) {
            Context.qY("supportsgetdeleted", tables[i].go("supportgetdeleted"));
        }
        else {
            Context.qY("supportsgetdeleted", "false");
        }
        source.Pc();
    }
}
}
}
