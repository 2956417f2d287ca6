/*
 * Lists the tables for the schema: a fixed ListMembers table, then two per-list tables for each
 * list the request returns. Each table is a group of Oh values closed by wS, carrying the catalog
 * and schema names captured in BuildSchema. BuildSchema passes this object as the row sink, so
 * list records reach AddRecord, which relies on those names already being set.
 */
namespace App.Records
{
internal class ListTablesProvider : ListOperationBase, IOperation, IRowSink
{
private string catalogName;
private string schemaName;
public void BuildSchema(RequestContext context)
{
Initialize(context);
if (QueryHelper.Nv(context))
{
catalogName = Connection.EG();
schemaName = Connection.Eh();
AddTableRow("ListMembers", "lists/{list_id}/members",
"Individuals who are currently or have been previously suscribed to this list, including members who have bounced or unsubscribed.",
"members");
ListOperationBase.SetDefaultListParameters(Parameters);
try
{
context.tR(new MailChimpResourceRequest(), Parameters, this);
}
catch (MailChimpException ex)
{
if (!PropertyChecker.Iv(PropertyChecker.ma(ex),
"Connection Property: DataCenter is required", true))
{
throw ex;
}
}
}

}

public string GetPlaceholder()
{
string placeholder = null;
return placeholder;
}

public void AddRecord(ParameterCollection record)
{
string listId = record.kR("id");
Context.na().kO("*");
// Spaces are dropped from the list name, so a list named Sales Team yields ListMembers_SalesTeam
// and ListMergeFields_SalesTeam, each tagged with the list id.
Context.Oh("TableName", "ListMembers_" +
record.kR("name").Replace(" ", ""));
Context.Oh("ListID", listId);
Context.Oh("BaseSchemaName", schemaName);
Context.Oh("BaseCatalogName", catalogName);
Context.Oh("TableType", "TABLE");
Context.wS();
Context.Oh("TableName", "ListMergeFields_" +
record.kR("name").Replace(" ", ""));
Context.Oh("ListID", listId);
Context.Oh("BaseSchemaName", schemaName);
Context.Oh("BaseCatalogName", catalogName);
Context.Oh("TableType", "TABLE");
Context.wS();
}

public void AddTableRow
(string tableName, string resource, string description, string xpath)
{
Context.Oh("BaseCatalogName", catalogName);
Context.Oh("BaseSchemaName", schemaName);
Context.Oh("TableName", tableName);
Context.Oh("TableType", "TABLE");
Context.Oh("Description", description);
Context.Oh("resource", resource);
Context.Oh("xpath", xpath);
Context.wS();
}
}
}
