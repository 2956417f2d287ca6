/*
 * Produces the column metadata for one table, chosen by the tablename parameter. Transactional
 * tables read column rows from an internal .rsd file, and tag tables get three fixed columns.
 * Merge-field tables copy the ListMergeFields definition, while the ListMembers table reads its
 * .rsd file and may add custom fields for one list. Any other name is treated as a per-list
 * members table whose merge fields are fetched from the API. For that last case the object is its
 * own row sink: AddRecord gathers the merge fields into ParameterSetList, and AddListMemberColumns
 * then emits the base columns followed by one column per field.
 */
namespace App.Records
{
internal class MailChimpColumnsReader : ListOperationBase, IOperation, IRowSink
{
/// <summary>
/// Lowercased names of the columns emitted from the merge-field definition and the ListMembers
/// file; AddColumn passes it to D together with each new name.
/// </summary>
internal ItemList<string> columnNames = new ItemList<string>();
public void BuildSchema(RequestContext context)
{
Initialize(context);
string tableName = Parameters.kR("tablename");
string listId = "";
string connectionObject = Connection.Oj("connectionobject");
if (!PropertyChecker.XE(connectionObject))
{
Parameters.Eu("connectionobject", connectionObject);
}

// Every exception in the branches below, including the table-not-found and custom-field-limit
// errors, is rethrown as a MailChimpException with an empty title.
try
{
// These two names take this branch only when transactionalapikey passes the negated XE check;
// otherwise they fall through to the branches below.
if (!PropertyChecker.XE(Connection.Oj("transactionalapikey")) &&
(PropertyChecker.NI(tableName, "TransactionalMessages") || PropertyChecker.NI(tableName,
"TransactionalMessageContent")))
{
if (PropertyChecker.NI(tableName, "TransactionalMessages"))
{
AddInternalColumns("TransactionalMessages");
}
else if (PropertyChecker.NI(tableName, "TransactionalMessageContent"))
{
AddInternalColumns("TransactionalMessageContent");
}
}
else if (PropertyChecker.P(tableName, "listmembertags_", true))
{
AddTagColumns();
}
else if (tableName.ToLower().StartsWith("listmergefields"))
{
ColumnInfo[] columns = Connection.ht(null, null, "ListMergeFields");
foreach (ColumnInfo column in columns)
{
string columnName = column.H();
// A column named listid, in any case, is never reported as a key, whatever its definition says. It
// is also excluded from the 255 column size given to string key columns.
bool isListId = columnName.ToLower().Equals("listid");
columnNames.Add(columnName.ToLower());
Context.Oh("ColumnName", columnName);
Context.Oh("IsKey", isListId ? "false" :
string.Concat(column.wi()));
Context.Oh("IsReadOnly", string.Concat(column.wt()));
Context.Oh("DataTypeName", TypeMapper.Y(column.Y()) ?? "");
Context.Oh("IsDbGenerated", string.Concat(column.ww()));
Context.Oh("IsNullable", string.Concat(column.wJ()));
Context.Oh("Description", column.wp() ?? "");
Context.Oh("other:internalname", column.BL("other:internalname"));
Context.Oh("other:aggregate", column.BL("other:aggregate"));
Context.Oh("other:jsonpath", column.BL("other:jsonpath"));
if (!isListId && (column.wi() && PropertyChecker.NI(TypeMapper.Y(column.Y()), "string")))
{
Context.Oh("columnsize", "255");
}

Context.wS();
}
}
else
{
if (PropertyChecker.NI(tableName, "listmembers"))
{
RsdReader reader = new RsdReader(Connection, null);
ItemList<ParameterCollection> rows =
reader.Y(reader.P(tableName + ".rsd"));
// Index 0 of the parsed rows is skipped; column entries start at index 1.
for (int index = 1; index < rows.jc(); index++)
{
ParameterCollection row = rows.LL(index);
columnNames.Add(row.kR("info:name")
.ToLower());
Context.Oh("ColumnName", row.kR("info:name"));
Context.Oh("IsKey", row.kR("info:iskey"));
Context.Oh("Type", row.kR("info:type"));
Context.Oh("Required", row.kR("info:required"));
Context.Oh("References", row.kR("info:references"));
Context.Oh("IsReadOnly", row.kR("info:isreadonly"));
Context.Oh("DataTypeName", row.kR("info:datatype"));
Context.Oh("IsNullable", row.kR("info:isnullable"));
Context.Oh("Scale", row.kR("info:scale"));
Context.Oh("ColumnSize", row.kR("info:columnsize"));
Context.Oh("Precision", row.kR("info:precision"));
Context.Oh("Description", row.kR("info:description"));
Context.Oh("other:internalname", row.kR("other:internalname"));
Context.Oh("other:aggregate", row.kR("other:aggregate"));
Context.Oh("other:jsonpath", row.kR("other:jsonpath"));
// Values joins the other:value entries with commas only between them: with three entries, a comma
// follows indexes 0 and 1 but not 2.
if (row.ky("other:value") > 0)
{
int valueCount = row.ky("other:value");
TextAppender values = new TextAppender();
for (int valueIndex = 0; valueIndex < valueCount; valueIndex++)
{
values.ka(row.OZ("other:value", valueIndex));
if (valueIndex != valueCount - 1)
{
values.ka(",");
}
}

Context.Oh("Values", values.ToString());
}

Context.wS();
}

bool includeCustomFields = Connection.MS("IncludeCustomFields", false);
try
{
// The list id is read through SessionState.s for this connection, and the finally clause passes
// listid to Vf even when that read throws.
listId = (string)SessionState.s(Connection, "listid");
}
finally
{
SessionState.o(context).Vf("listid");
}

if (includeCustomFields)
{
AddCustomFieldColumns(context, listId);
}
}
else
{
// A per-list table such as ListMembers_SalesTeam is looked up among the connection's resources to
// get its ListId. A name with no match leaves listId empty and raises "Table [name] not found."
ResourceInfo[] resources = Connection.hh(null, null, null);
if (!PropertyChecker.XE(tableName))
{
foreach (ResourceInfo resourceInfo in resources)
{
string resourceName = resourceInfo.A();
if (TextUtil.Y(resourceName, tableName))
{
listId = resourceInfo.BL("ListId");
break;
}
}

if (listId.Equals(""))
{
throw new MailChimpException("ListColumnsException",
PropertyChecker.tQ("Table [{0}] not found.",
new[] { tableName }));
}

// With ListId abc the resource becomes lists/abc/merge-fields. Merge fields are requested with
// count 1000 and the name, type, required and tag fields, and each arrives through AddRecord
// before AddListMemberColumns runs.
Parameters.Eu("resource",
PropertyChecker.tQ("lists/{0}/merge-fields",
new[] { listId }));
Parameters.Eu("count", "1000");
Parameters.Eu("method", "GET");
Parameters.Eu("fields",
"merge_fields.name,merge_fields.type,merge_fields.required,merge_fields.tag");
Parameters.Eu("columns", "name,type,required,tag");
Parameters.Eu("columnxpaths",
"name,type,required,tag");
Parameters.Eu("aggregates", "");
Parameters.Eu("aggregatexpaths", "");
Parameters.Eu("xpath", "merge_fields");
Parameters.Eu("multiitemresponse", "true");
context.tR(new MailChimpResourceRequest(), Parameters, this);
AddListMemberColumns();
}
}

}
}
catch (System.Exception ex)
{
throw new MailChimpException("", ErrorFormatter.P(ex));
}
}

/// <summary>
/// When XE holds for listId, the first list from a count-1 list request supplies the id, which is
/// also passed to SessionState.T under listid. The list's merge fields are then requested with
/// count 1000, and each one becomes one or more columns.
/// </summary>
private void AddCustomFieldColumns(RequestContext context, string listId)
{
if (PropertyChecker.XE(listId))
{
ListOperationBase.SetDefaultListParameters(Parameters);
Parameters.Eu("count", "1");
ParameterCollection[] lists = context.Oy(new MailChimpResourceRequest(),
Parameters);
if (lists.Length > 0)
{
listId = lists[0].kR("id");
SessionState.T(Connection, "listid", listId);
}
}

Parameters.Eu("count", "1000");
Parameters.Eu("resource", "lists/" + listId + "/merge-fields");
Parameters
.Eu("fields", "merge_fields.tag,merge_fields.name,merge_fields.type");
Parameters.Eu("xpath", "merge_fields");
Parameters.Eu("columns", "tag,name,type");
Parameters.Eu("columnxpaths", "tag,name,type");
Parameters.Eu("aggregates", "");
Parameters.Eu("aggregatexpaths", "");
ParameterCollection[] mergeFields = context.Oy(new MailChimpResourceRequest(), Parameters);
if (mergeFields.Length > 0)
{
foreach (ParameterCollection mergeField in mergeFields)
{
// An address field expands into six columns, Address1 through Zip; for tag ADDR, Address1 has
// jsonpath merge_fields/ADDR/addr1 and internal name ADDR/addr1. Any other field gives one column
// whose internal name and jsonpath are both merge_fields/TAG.
if (PropertyChecker.NI(mergeField.kR("type"), "address"))
{
AddColumn("Address1", "false", "true", "",
"merge_fields/" + mergeField.kR("tag") + "/addr1", mergeField.kR("tag") + "/addr1",
"");
AddColumn("Address2", "false", "true", "",
"merge_fields/" + mergeField.kR("tag") + "/addr2", mergeField.kR("tag") + "/addr2",
"");
AddColumn("City", "false", "true", "",
"merge_fields/" + mergeField.kR("tag") + "/city", mergeField.kR("tag") + "/city", "");
AddColumn("Country", "false", "true", "",
"merge_fields/" + mergeField.kR("tag") + "/country", mergeField.kR("tag") + "/country",
"");
AddColumn("State", "false", "true", "",
"merge_fields/" + mergeField.kR("tag") + "/state", mergeField.kR("tag") + "/state", "");
AddColumn("Zip", "false", "true", "",
"merge_fields/" + mergeField.kR("tag") + "/zip", mergeField.kR("tag") + "/zip", "");
}
else
{
AddColumn(PropertyChecker.IT(mergeField.kR("name"), " ", ""), "false", "true", "",
"merge_fields/" + mergeField.kR("tag"), "merge_fields/" +
mergeField.kR("tag"), "");
}
}
}
}

/// <summary>
/// Fixed columns for a tag table: Id is the key, and ListMemberId reads the top-level id path
/// rather than one under tags.
/// </summary>
private void AddTagColumns()
{
AddColumn("Id", "true", "true", "string", "tags.id", "tags.id",
"The unique ID of the tag.");
AddColumn("Name", "false", "true", "string", "tags.name", "tags.name",
"Name of the tag.");
AddColumn("ListMemberId", "false", "true", "string", "id", "id",
"ID of the ListMember this tag is attached to.");
}

/// <summary>
/// Emits one column whose name first goes through D with columnNames. Key columns typed string get
/// ColumnSize 255, as the definition-based columns do.
/// </summary>
private void AddColumn
(string columnName, string isKey, string isReadOnly, string dataTypeName, string jsonPath, string internalName, string description)
{
columnName = PropertyChecker.D(columnNames, columnName, true);
Context.Oh("ColumnName", columnName);
Context.Oh("IsKey", isKey);
Context.Oh("IsReadOnly", isReadOnly);
Context.Oh("DataTypeName", dataTypeName);
Context.Oh("Description", description);
Context.Oh("other:internalname", internalName);
Context.Oh("other:jsonpath", jsonPath);
if (PropertyChecker.NI(isKey, "true") && PropertyChecker.NI(dataTypeName, "string"))
{
Context.Oh("ColumnSize", "255");
}

Context.wS();
}

/// <summary>
/// Emits the ListMembers definition columns and then one column per gathered merge field, so
/// AddRecord must already have filled ParameterSetList.
/// </summary>
private void AddListMemberColumns()
{
KeyValueStore nameCounts = new KeyValueStore();
ColumnInfo[] columns = Connection.ht(null, null, "ListMembers");
// The check runs before any column is emitted, so past the limit the caller gets an exception
// rather than a partial column list.
if (ParameterSetList.o() >= 1000)
{
throw new MailChimpException("MailChimpError", "The current version of the provider only supports 1000 custom fields per table. Contact support if you need access more than 1000 custom fields.");
}

foreach (ColumnInfo column in columns)
{
string columnName = column.H();
bool isListId = columnName.ToLower().Equals("listid");
Context.Oh("ColumnName", columnName);
Context.Oh("IsKey", isListId ? "false" :
string.Concat(column.wi()));
Context.Oh("IsReadOnly", string.Concat(column.wt()));
Context.Oh("DataTypeName", TypeMapper.Y(column.Y()) ?? "");
Context.Oh("IsDbGenerated", string.Concat(column.ww()));
Context.Oh("IsNullable", string.Concat(column.wJ()));
Context.Oh("Description", column.wp() ?? "");
Context.Oh("other:internalname", column.BL("other:internalname") ?? "");
Context.Oh("other:aggregate", column.BL("other:aggregate"));
Context.Oh("other:jsonpath", column.BL("other:jsonpath"));
if (!isListId && (column.wi() && PropertyChecker.NI(TypeMapper.Y(column.Y()), "string")))
{
Context.Oh("columnsize", "255");
}

// Each base column seeds nameCounts at 1 under its lowercase name, so a merge field with the same
// name gets a numeric suffix instead of repeating that name.
nameCounts.o(columnName.ToLower(), 1);
Context.wS();
}

foreach (ParameterCollection field in ParameterSetList)
{
string fieldName = field.kR("Name");
string dataTypeName = MapFieldType(field.kR("Type"));
Context.Oh("ColumnName", GetUniqueColumnName(fieldName, nameCounts));
Context.Oh("IsKey", "false");
Context.Oh("IsReadOnly", "false");
Context.Oh("DataTypeName", dataTypeName);
Context.Oh("IsDbGenerated", "false");
Context.Oh("IsNullable", "true");
Context.Oh("Description", "The " + fieldName + " custom field.");
Context.Oh("other:internalname", PropertyChecker.XV(fieldName));
// Address merge fields are flagged as aggregates; every custom column is nullable, writable and
// not a key.
Context.Oh("other:aggregate",
field.kR("Type").ToLower().Equals("address") ? "True" : "False");
Context.Oh("other:jsonpath", "merge_fields/" + field.kR("Tag"));
Context.wS();
}
}

/// <summary>
/// Returns the name plus a suffix taken from the count stored under its lowercase form: no suffix
/// when the count is 0 or missing, otherwise the count. With email seeded at 1, a field Email
/// becomes Email1 and the next Email becomes Email2. A new name Phone stays Phone, and its count is
/// then set to 1.
/// </summary>
private string GetUniqueColumnName(string name, KeyValueStore nameCounts)
{
int count = 0;
string key = name.ToLower();
string pattern = name + "{0}";
if (nameCounts.ContainsKey(key))
{
count = (int)nameCounts.s(key);
}

string suffix = count == 0 ? "" : "" + count;
pattern = PropertyChecker.tQ(pattern, new[] { suffix });
nameCounts.o(key, count + 1);
return pattern;
}

/// <summary>
/// Maps a merge-field type case-insensitively: number to Double, date to Date, and anything else,
/// including null, to String. For example, NUMBER gives Double.
/// </summary>
private string MapFieldType(string fieldType)
{
if (fieldType == null)
{
return "String";
}
else
{
string lowered = fieldType.ToLower();
if (lowered.Equals("number"))
{
return "Double";
}
else if (lowered.Equals("date"))
{
return "Date";
}
else
{
return "String";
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
ParameterSetList.Add(record);
}

/// <summary>
/// Emits columns from the table's internal .rsd file, for example transactionalmessagesinternal.rsd
/// for TransactionalMessages. Only rows whose info:type is tested against data or input are kept,
/// and input rows are marked as pseudo columns.
/// </summary>
private void AddInternalColumns(string tableName)
{
if (!PropertyChecker.XE(tableName))
{
try
{
RsdReader reader = new RsdReader(Connection, null);
ItemList<ParameterCollection> rows =
reader.Y(reader.P(tableName.ToLower() + "internal.rsd"));
ObjectEnumerator<ParameterCollection> enumerator = rows.T();
try
{
while (enumerator.MoveNext())
{
ParameterCollection row = enumerator.Current;
string rowType = row.kR("info:type");
if (rowType != null &&
(TextUtil.Y(rowType, "data") || TextUtil.Y(rowType, "input")))
{
Context.Oh("TableName", tableName);
Context.Oh("BaseSchemaName", Connection.Eh());
Context.Oh("BaseCatalogName", Connection.EG());
Context.Oh("IsKey", string.Concat(PropertyChecker.Nv(row.kR("info:iskey"), false)));
Context.Oh("IsReadOnly", string.Concat(PropertyChecker.Nv(row.kR("info:isreadonly"), false)));
Context.Oh("IsRequired", string.Concat(PropertyChecker.Nv(row.kR("info:required"), false)));
Context.Oh("ColumnName", row.kR("info:name"));
Context.Oh("DataTypeName", row.kR("info:datatype"));
Context.Oh("IsPseudoColumn", string.Concat(PropertyChecker.NI(row.kR("info:type"), "input")));
Context.Oh("Description", PropertyChecker.Nt(row.kR("info:description"), ""));
// ColumnSize is written only when b yields more than its -1 fallback, so rows without a usable
// size leave it out.
if (PropertyChecker.b(row.kR("info:columnsize"), -1) > -1)
{
Context.Oh("ColumnSize", "" +
PropertyChecker.b(row.kR("info:columnsize"), -1));
}

// Every other:* attribute on the row is copied through under its own name.
string[] otherNames = row.kp("other:*");
foreach (string otherName in otherNames)
{
Context.Oh(otherName, row.kR(otherName));
}

Context.wS();
}
}
}
finally
{
// The enumerator is disposed in finally, so it is released even if emitting a column throws.
if (enumerator != null)
{
((System.IDisposable)enumerator).Dispose();
}
}
}
catch (System.Exception)
{
}
}
}
}
}
