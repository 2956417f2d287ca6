/*
 * Base for statements that build PostgreSQL catalog queries as text. Static helpers append
 * comparisons, schema filters and privilege checks to an OKc. Literal values are escaped by
 * doubling single quotes, so O'Brien becomes O''Brien. FC always builds a YTH statement, whatever
 * kind and option are passed.
 */
namespace frp240r {
using System;
internal abstract class MetadataStatement : ProviderStatement {
private static string EscapeLiteral(string value) {
string escaped = value == null ? null : value.Replace("'", "''");
return escaped;
}
private static bool IsQuoted(string value) {
// Length > 1 stops a lone double quote, which both starts and ends with '"', from counting as
// quoted.
bool quoted = !cJ.vm(value) && value.StartsWith("\"") && value.EndsWith("\"") && value.Length > 1;
return quoted;
}
protected internal static OKc AppendEquals(OKc sql, string column, string value, string prefix) {
if (IsQuoted(value)) {
value = OKV.Y(value, 1, value.Length - 1);
}
value = EscapeLiteral(value);
// When Olc.K is set, the literal is wrapped as COALESCE('value').
if (Olc.K) {
sql.NH(prefix).NH(column).NH("=COALESCE('").NH(value).NH("')");
} else {
sql.NH(prefix).NH(column).NH("='").NH(value).NH("'");
}
return sql;
}
protected internal static OKc AppendSchemaFilter(OKc sql, string column, string[] schemas) {
// Excludes pg_toast. It allows a pg_temp_ schema only if it is the first entry of
// current_schemas(true), and a pg_toast_temp_ schema only if it matches that name with the prefix
// swapped.
sql.NH(column).NH(" NOT IN ('pg_toast') AND ");
sql.NH("(").NH(column).NH(" !~ '^pg_temp_'  OR ").NH(column).NH(" = (pg_catalog.current_schemas(true))[1]) AND ").NH("(").NH(column).NH(" !~ '^pg_toast_temp_'  OR ").NH(column).NH(" = replace((pg_catalog.current_schemas(true))[1], 'pg_temp_', 'pg_toast_temp_')) ");
if (schemas != null && schemas.Length > 0) {
sql.NH(" AND (").NH(column).NH(" IN (");
bool any = false;
foreach (string schema in schemas) {
if (!cJ.vm(schema)) {
// Entries for which cJ.vm holds are skipped; the any flag puts commas only between the entries
// actually written.
sql.NH(any ? ",'" : "'").NH(EscapeLiteral(schema)).NH("'");
any = true;
}
}
sql.NH("))");
}
return sql;
}
protected internal static OKc AppendSchemaPrivilege(OKc sql, string column) {
OKc result = sql.NH(" AND has_schema_privilege(").NH(column).NH(",'USAGE')");
return result;
}
protected internal static OKc AppendTablePrivileges(OKc sql, string column, string[] privileges) {
// Adds one has_table_privilege test per entry, so an empty array adds nothing.
foreach (string privilege in privileges) {
sql.NH(" AND has_table_privilege(").NH(column).NH(",'").NH(EscapeLiteral(privilege)).NH("')");
}
return sql;
}
protected internal static void AppendSchemaList(OKc sql, string prefix, string[] schemas, bool exclude) {
sql.NH(prefix).NH(exclude ? "nspname NOT IN (" : "nspname IN (");
bool any = false;
foreach (string schema in schemas) {
if (any) {
sql.NH(",");
}
sql.NH("'").NH(EscapeLiteral(schema)).NH("'");
any = true;
}
sql.NH(")");
}
protected internal static int ParseInt(string value, int defaultValue) {
// The text "null" gives defaultValue; any other text goes to cJ.Dm.
int result = OKV.B(value, "null") ? defaultValue : cJ.Dm(value, defaultValue);
return result;
}
protected internal static bool ParseBool(string value, bool defaultValue) {
// "never" and "null" give false even when defaultValue is true.
bool result = !OKV.B(value, "never") && !OKV.B(value, "null") && cJ.DN(value, defaultValue);
return result;
}
protected internal MetadataStatement(string commandText, OGV connection) : base(commandText, null, 0, connection, YdH.duy.er()) {
}
protected internal override YJS FC(YTX kind, bool prepared, bool option) {
YJS statement = new YTH(prepared, x(), V(), this);
return statement;
}
/// <summary>
/// Read once when the type is initialized, based on Olc.K.
/// </summary>
public static string ForeignTableType = Olc.K ? "EXTERNAL TABLE" : "FOREIGN TABLE";
}
}
