/*
 * Lists view tables for transactional messages and per-list member tags. When transactionalapikey
 * passes the negated XE check, the two fixed views TransactionalMessages and
 * TransactionalMessageContent are emitted. Then, unless XE holds for both apikey and
 * oauthaccesstoken, a list request runs with this object as row sink, and AddRecord emits one
 * ListMemberTags_ view for each list returned.
 */
namespace App.Records
{
internal class TransactionalTablesProvider : ListOperationBase, IOperation, IRowSink
{
private string catalogName;
private string schemaName;
public void BuildSchema(RequestContext context)
{
Initialize(context);
if (QueryHelper.NN(context))
{
catalogName = Connection.EG();
schemaName = Connection.Eh();
ListOperationBase.SetDefaultListParameters(Parameters);

if (!PropertyChecker.XE(Connection.Oj("transactionalapikey")))
{
Context.Oh("BaseCatalogName", catalogName);
Context.Oh("BaseSchemaName", schemaName);
Context.Oh("TableName", "TransactionalMessages");
Context.Oh("TableType", "VIEW");
Context.Oh("Description",
"Get Transactional Messages sent. Simple Select will return the last two months messages.");
Context.Oh("resource", "messages/search");
Context.Oh("xpath", "/");
Context.wS();
Context.Oh("BaseCatalogName", catalogName);
Context.Oh("BaseSchemaName", schemaName);
Context.Oh("TableName", "TransactionalMessageContent");
Context.Oh("TableType", "VIEW");
Context.Oh("Description",
"Get Transactional Message Content");
Context.Oh("resource", "messages/content");
Context.Oh("xpath", "/");
Context.wS();
}

if (PropertyChecker.XE(Connection.Oj("apikey")) && PropertyChecker.XE(Connection.Oj("oauthaccesstoken")))
{
return;
}


context.tR(new MailChimpResourceRequest(), Parameters, this);
}

}

public string GetPlaceholder()
{
string placeholder = null;
return placeholder;
}

public void AddRecord(ParameterCollection record)
{
Context.na().kO("*");
// Spaces are dropped, so a list named Sales Team becomes ListMemberTags_SalesTeam, and ListID
// carries that list's id.
Context.Oh("TableName", "ListMemberTags_" +
record.kR("name").Replace(" ", ""));
Context.Oh("ListID", record.kR("id"));
Context.Oh("BaseSchemaName", schemaName);
Context.Oh("BaseCatalogName", catalogName);
Context.Oh("TableType", "VIEW");
Context.wS();
}
}
}
