/*
 * Finds one record id for an input such as listid or memberid by building a GET request for the
 * resource that holds that kind of record and keeping the id of the row that comes back. Inputs
 * that live under a parent, such as members under a list or click details under a campaign, first
 * obtain the parent id. When the parameters, and for list and campaign parents also the inputs,
 * lack that id, a fresh IdResolver finds it recursively. The object is its own row sink: AddRecord
 * collects rows into results during the request, ResolveId takes the id from the entry at index 0,
 * and then the set is cleared.
 */
namespace App.Records
{
internal class IdResolver : IRowSink
{
/// <summary>
/// Holds the rows delivered through AddRecord during a request; it is emptied at the end of each
/// ResolveId call, so one instance can resolve again without an earlier row answering.
/// </summary>
private StringSet results = new StringSet();
public IdResolver()
{
}
public string ResolveId(RequestContext context, ParameterCollection parameters, string inputName, string fieldName,
string tableName, string logId, ParameterMap<string, ColumnParameter> inputs)
{
// Stays the empty string when the request yields no row, so callers get "" rather than null.
string id = "";
// Lowercasing makes branch selection case-insensitive: ListId and LISTID both reach the listid
// branch.
inputName = inputName.ToLower();
string resource = "";
string collection = "";
// Captured before xpath is replaced below and handed back to Eu after the request.
string originalXPath = parameters.kR("xpath");
if (inputName.Equals("listid"))
{
resource = "lists";
collection = "lists";
}
else if (inputName.Equals("emailid"))
{
string workflowId = "";
// Only the parameters are consulted here, not inputs, unlike the list and campaign parents below.
// A new IdResolver keeps the nested request's rows apart, and the id it finds goes to Eu under
// workflowid. For example, workflow id abc gives the resource automations/abc/emails.
if (parameters.kR("workflowid") == null)
{
IdResolver resolver = new IdResolver();
workflowId = resolver
.ResolveId(context, parameters, "workflowid", "workflow_id", tableName, logId, inputs);
parameters.Eu("workflowid", workflowId);
}
else
{
workflowId = parameters.kR("workflowid");
}

collection = "emails";
resource = "automations/{workflow_id}/emails".Replace("{workflow_id}", workflowId);
}
else if (inputName.Equals("campaignid"))
{
collection = "campaigns";
resource = "campaigns";
}
else if (inputName.Equals("workflowid"))
{
collection = "automations";
resource = "automations";
}
else if (inputName.Equals("conversationid"))
{
collection = "conversations";
resource = "conversations";
}
else if (inputName.Equals("folderid"))
{
collection = "folders";
resource = "file-manager/folders";
}
else if (inputName.Equals("categoryid"))
{
string listId = "";
if (parameters.kR("listid") == null && !inputs.ContainsKey("listid"))
{
IdResolver resolver = new IdResolver();
listId = resolver.ResolveId(context, parameters, "listid", "list_id", tableName, logId,
inputs);
parameters.Eu("listid", listId);
}
else
{
// Parameters take precedence, and inputs are read only when there is no listid parameter; the
// outer condition guarantees inputs then hold listid.
listId = parameters.kR("listid") == null ? inputs.J("listid").J() : parameters.kR("listid");
}

collection = "categories";
resource = "/lists/{list_id}/interest-categories".Replace("{list_id}",
listId);
}
else if (inputName.Equals("urlid"))
{
string campaignId = "";
if (parameters.kR("campaignid") == null && !inputs.ContainsKey("campaignid"))
{
IdResolver resolver = new IdResolver();
campaignId = resolver.ResolveId(context, parameters, "campaignid", "campaign_id",
tableName, logId, inputs);
parameters.Eu("campaignid", campaignId);
}
else
{
campaignId = parameters.kR("campaignid") == null ? inputs.J("campaignid").J() : parameters.kR("campaignid");
}

collection = "urls_clicked";
resource = "reports/{campaign_id}/click-details".Replace("{campaign_id}",
campaignId);
}
else if (inputName.Equals("memberid"))
{
string listId = "";
if (parameters.kR("listid") == null && !inputs.ContainsKey("listid"))
{
IdResolver resolver = new IdResolver();
listId = resolver.ResolveId(context, parameters, "listid", "list_id", tableName, logId,
inputs);
parameters.Eu("listid", listId);
}
else
{
listId = parameters.kR("listid") == null ? inputs.J("listid").J() : parameters.kR("listid");
}

collection = "members";
resource = "lists/{list_id}/members".Replace("{list_id}", listId);
}
else if (inputName.Equals("segmentid"))
{
string listId = "";
if (parameters.kR("listid") == null && !inputs.ContainsKey("listid"))
{
IdResolver resolver = new IdResolver();
listId = resolver.ResolveId(context, parameters, "listid", "list_id", tableName, logId,
inputs);
parameters.Eu("listid", listId);
}
else
{
listId = parameters.kR("listid") == null ? inputs.J("listid").J() : parameters.kR("listid");
}

collection = "segments";
resource = "lists/{list_id}/segments".Replace("{list_id}", listId);
}
else if (inputName.Equals("surveyid"))
{
collection = "surveys";
resource = "reporting/surveys";
}
else
{
// Any other input name has no lookup resource, so the caller is told to set that input explicitly
// for the table.
string errorTitle = "MailChimp Error";
string[] parts = new string[5];
parts[0] = "The ";
parts[1] = inputName;
parts[2] = " input must be set to retrieve data from [";
parts[3] = tableName;
parts[4] = "].";
throw new MailChimpException(errorTitle, string.Concat(parts));
}

// resource and method are captured so they can be handed back to Eu after the request; columns and
// columnxpaths are reset to empty instead of restored.
string originalResource = parameters.kR("resource");
string originalMethod = parameters.kR("method");
parameters.Eu("resource", resource);
parameters.Eu("method", "GET");
// Only the id field of each item is asked for (for example lists.id), with count 1, since a single
// matching record's id is enough.
parameters.Eu("fields", collection + ".id");
parameters.Eu("count", "1");
parameters.Eu("columns", "id");
parameters.Eu("columnxpaths", "id");
parameters.Eu("aggregates", "");
parameters.Eu("aggregatexpaths", "");
parameters.Eu("xpath", collection);
parameters.Eu("multiitemresponse", "true");
// This instance is passed as the row sink, so returned rows arrive through AddRecord into results.
context.tR(new MailChimpResourceRequest(), parameters, this);
parameters.Eu("xpath", originalXPath);
parameters.Eu("resource", originalResource);
parameters.Eu("method", originalMethod);
parameters.Eu("columns", "");
parameters.Eu("columnxpaths", "");
// With at least one row, the id comes from the entry at index 0. Otherwise id stays empty, and a
// message naming the resource and the table goes to the logger for logId, guarded by the XE check.
if (results.v() > 0)
{
id = ((ParameterCollection)results.x(0)).kR("id");
}
else
{
if (!PropertyChecker.XE(logId))
{
Logger.C(logId)
.P(3, "No records found for path: [" + resource + "].  The " + inputName + " input must be set to retrieve data from [" + tableName + "].");
}
}

results.Clear();
return id;
}

public void AddRecord(ParameterCollection record)
{
results.Add(record);
}
}
}
