/*
 * Lists the columns of the one table named by tablename, writing each column's standard and
 * NetSuite-specific properties into the source and calling source.Pc() once per column.
 * TypeMapper.b supplies the column definitions; a null result produces no calls.
 */
namespace NetSuiteConnector {
internal class TableColumnsCommand : NetSuiteRequest, IRecordHandler {
public string GetPrefix() {
    string prefix = "";
    return(prefix);
}
public void Execute(ConfigSource source) {
    Initialize(source);
    string tableName = source.nn("tablename");
    // Without a tablename the command stops with a 500 error before any lookup.
    if (StringUtil.Ot(tableName)) {
        throw new ConnectorException2("500", "A tablename must be specified to retrieve extra column information.");
    }
    ColumnDefinition2[] columns = TypeMapper.b(source, tableName);
    // Every field is set before source.Pc() is called, and numbers and flags become strings by
    // concatenation with "". The tablename key is overwritten for each column, but this does not
    // change the lookup because the name was read before the loop.
    for (int i = 0; columns != null && i < columns.Length; i++) {
        source.qY("catalogname", columns[i].p());
        source.qY("schemaname", columns[i].O());
        source.qY("tablename", columns[i].G());
        source.qY("columnname", columns[i].M());
        source.qY("datatypename", columns[i].V());
        source.qY("datatype", "" + columns[i].s());
        source.qY("length", "" + columns[i].w());
        source.qY("numericprecision", "" + columns[i].i());
        source.qY("numericscale", "" + columns[i].r());
        source.qY("isnullable", "" + columns[i].dj());
        source.qY("description", columns[i].dU());
        source.qY("ordinal", "" + columns[i].d());
        source.qY("isautoincrement", "" + columns[i].dp());
        source.qY("isdbgenerated", "" + columns[i].dL());
        source.qY("isreadonly", "" + columns[i].dY());
        source.qY("iskey", "" + columns[i].dk());
        source.qY("ishidden", "" + columns[i].dE());
        source.qY("internalcolumnname", columns[i].go("other:internalcolumnname"));
        source.qY("internaltype", columns[i].go("other:internaltype"));
        source.qY("customfieldlistname", columns[i].go("other:customfieldlistname"));
        source.qY("searchcolumn", columns[i].go("other:searchcolumn"));
        source.qY("selecttype", columns[i].go("other:selecttype"));
        source.qY("internalid", columns[i].go("other:internalid"));
        source.qY("scriptid", columns[i].go("other:scriptid"));
        source.qY("criteriatype", columns[i].go("other:criteriatype"));
        source.qY("values", columns[i].go("other:values"));
        // iscustom and islist are written as "false" whenever their metadata value satisfies
        // StringUtil.Ot.
        if (!StringUtil.Ot(columns[i].go("other:iscustom"))) {
            source.qY("iscustom", columns[i].go("other:iscustom"));
        }
        else {
            source.qY("iscustom", "false");
        }
        source.qY("criteriacolumnname", columns[i].go("other:criteriacolumnname"));
        source.qY("maxoccurance", columns[i].go("other:maxoccurance"));
        if (!StringUtil.Ot(columns[i].go("other:islist"))) {
            source.qY("islist", columns[i].go("other:islist"));
        }
        else {
            source.qY("islist", "false");
        }
        source.qY("childtable", columns[i].go("other:childtable"));
        source.Pc();
    }
}
}
}
