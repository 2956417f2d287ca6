/*
 * Creates an RSD schema for a NetSuite saved search by running the search once and inferring
 * columns from the returned rows. oo builds a search request whose namespace and search record
 * type depend on SearchType and the API version. It runs the request through h with this instance
 * as the handler, and ME stores each returned row in cmn. The keys of each row are then split into
 * plain saved-search columns and custom-field columns, and sample values refine each column's
 * type. Both sets are sorted by name and written as attr lines, followed by a GET script that
 * reruns the saved search.
 */
using System;
namespace dno200d
{
internal class eAP : eAA, LF, qj
{
public string oJ() {
string result = "";
return result;
}
public void oo(wvy request) {
e(request);
//this is how we'll report back schema creation status
cmo = request;
bool allowed = c.FD(LG.f);

if (!allowed)
{
throw tP.n("CreateSchemaStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "CreateSavedSearchSchema" });
}
//first get the schemafile location
string location = c.io("Location");
if (Av.ky(location))
{
throw evU.q("CreateSavedSearchSchema", "The Location connection string property must be set. The Location is the folder where schema files are created and it must be specified to define new schemas.", new object[0]);
}
string version = eAA.SS(c);

// The first four characters of the version are read as the year, so "2014_1" gives 2014. Shorter
// versions keep 2013, which selects the internalid custom-field key below.
int versionYear = 2013;
if (version.Length >= 4)
{
versionYear = Av.kP(wyU.k(version, 0, 4));
}

cmp.XP("pagesize", "" + 1000);
cmp.XP("limit", Av.VH(request.HN("resultstosample"), "50"));
string nsUri = "";
// GroupMember, Item, Transaction and CustomRecord have fixed namespaces and search types. Any
// other SearchType is looked up through Uj.L, using its other:namespaceuri and other:searchname
// attributes.
string type = request.HN("SearchType");
string extraAttributes = "";
string label = "";
//
if (type.Equals("GroupMember"))
{
nsUri = "urn:common_" + version + ".platform.webservices.netsuite.com";
label = "GroupMemberSearchBasic";
}
else if (type.Equals("Item"))
{
nsUri = "urn:accounting_" + version + ".lists.webservices.netsuite.com";
label = "ItemSearchAdvanced";
}
else if (type.Equals("Transaction"))
{
nsUri = "urn:sales_" + version + ".transactions.webservices.netsuite.com";
label = "TransactionSearchAdvanced";
}
else if (type.Equals("CustomRecord"))
{
nsUri = "urn:customization_" + version + ".setup.webservices.netsuite.com";
label = "CustomRecordSearchAdvanced";
}
else
{
//look up the namespace and search name from the schema of the record type
xLP recordType = Uj.L(c, null, null, type, true, true);
nsUri = Av.VH(recordType.dH("other:namespaceuri"), "");
label = Av.VH(recordType.dH("other:searchname"), "");
}
cmp.XP("searchid", request.HN("SavedSearchId"));
cmp.XP("pageindex", "0");
//
cmn.Clear();
if (!Av.ky(request.HN("savedsearchid")))
{
extraAttributes = " platformSearch:savedSearchId=\"" + Av.eD(request.HN("savedsearchid")) + "\"";
}
//
string query = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n  </searchRecord>\r\n</search>";
// With version 2014_1, the query targets urn:messages_2014_1.platform.webservices.netsuite.com.
// The savedSearchId attribute is added only when the request supplies one.
query = string.Format(query, version, nsUri, label, extraAttributes);

cmp.XP("query", query);
cmp.XP("isjoin", "true");
// h runs with this instance as the handler. The loop below reads only the rows that reach cmn,
// which was cleared just before.
this.h(new evq(), request, cmp, this);

wwF<string, ColumnInfo> savedColumns = new wwF<string, ColumnInfo>();
wPo<string> seenNames = new wPo<string>();
wwF<string, ColumnInfo> customColumns = new wwF<string, ColumnInfo>();
// savedColumns and customColumns keep one ColumnInfo per name across all rows, and seenNames
// records which names already exist. Later rows therefore only refine existing types.
for (int rowIndex = 0; rowIndex < cmn.r(); rowIndex++)
{
wPo<string> plainKeys = new wPo<string>();
whK row = cmn.e(rowIndex);
string[] keys = row.Hw("*");
string customFieldKey = "customfieldlist_customfield_internalid";
// After 2013, custom fields are identified by script id instead of internal id.
if (versionYear > 2013)
{
customFieldKey = "customfieldlist_customfield_scriptid";
}
wPo<string> customKeys = new wPo<string>();
for (int i = 0; i < keys.Length; i++)
{
// A key is not a plain column if it contains customfieldlist, ends in platformcommon, was already
// collected, or is matched by Av.Vm against pageindex or searchid. Only custom keys ending in
// customFieldKey are kept for the second pass.
if (!keys[i].Contains("customfieldlist") && !Av.Vm(keys[i], "pageindex") && !Av.Vm(keys[i], "searchid") && !plainKeys.Contains(keys[i]) && !keys[i].EndsWith("platformcommon"))
{
plainKeys.Add(keys[i]);
}
else if (keys[i].EndsWith(customFieldKey))
{
customKeys.Add(keys[i]);
}
}
for (int i = 0; i < plainKeys.r(); i++)
{
ColumnInfo column = new ColumnInfo();
column.Name = plainKeys.e(i);
if (row.HP(column.Name) <= 1)
{
string value = row.HL(column.Name);
// The _searchvalue suffix is dropped, so basic_amount_searchvalue and basic_amount share the
// column basic_amount.
column.Name = column.Name.Replace("_searchvalue", "");
if (!seenNames.Contains(column.Name))
{
seenNames.Add(column.Name);
column.Description = "The SavedSearch column " + column.Name + ".";
column.Type = NewColumnType(column.Name);
}
else
{
column = savedColumns.O(column.Name);
}
// A column whose Type.e() is already "string" is left alone. Any other type is given each sample
// value through W.
if (!column.Type.e().Equals("string"))
{
column.Type.W(value);
}
savedColumns.q(column.Name, column);
}
}
//process all the customfieldlist_customfield fields
foreach (string customKey in customKeys)
{
string prefix = wyU.k(customKey, 0, customKey.IndexOf("customfieldlist"));
// The sibling values for field i are read from fieldPrefix keys at the same index i as the field
// id.
string fieldPrefix = prefix + "customfieldlist_customfield_";
for (int i = 0; i < row.HP(customKey); i++)
{
string fieldId = row.XL(customKey, i);
ColumnInfo column = new ColumnInfo();
// A field id seen for the first time gets a new custom column named prefix plus id. On later rows
// the existing column is looked up, first by that name and then by its _internalId variant,
// because it may be stored under either.
if (!seenNames.Contains(prefix + fieldId))
{
seenNames.Add(prefix + fieldId);
column.IsCustom = true;
column.Name = prefix + fieldId;
column.Type = NewColumnType(column.Name);
}
else
{
column = customColumns.O(prefix + fieldId);
if (column == null)
{
column = customColumns.O(prefix + fieldId + "_internalId");
}
}
string dataType = MapCustomFieldType(row.XL(fieldPrefix + "searchvalue_type", i));
// When the row holds an internal id for this field, the column becomes prefix+id+"_internalId". A
// non-empty customlabel also adds a companion column built by CreateLabelColumn.
if (row.HP(fieldPrefix + "searchvalue_internalid") > i && !Av.ky(row.XL(fieldPrefix + "searchvalue_internalid", i)))
{
//we don't need to add another column if the type is already internalid
if (!column.Name.EndsWith("_internalId"))
{
column = new ColumnInfo();
column.IsCustom = true;
column.Name = prefix + fieldId + "_internalId";
column.Type = NewColumnType(column.Name);
}
if (row.HP(fieldPrefix + "customlabel") > i && !Av.ky(row.XL(fieldPrefix + "customlabel", i)))
{
ColumnInfo labelColumn = CreateLabelColumn(column, "customlabel");
customColumns.q(labelColumn.Name, labelColumn);
}
}
else if (row.HP(fieldPrefix + "searchvalue") > i && !Av.ky(row.XL(fieldPrefix + "searchvalue", i)))
{
string value = row.XL(fieldPrefix + "searchvalue", i);
// A declared type other than unknown is set directly through Type.x. Without one, sample values
// refine the type as they do for plain columns.
if (!dataType.Equals("unknown"))
{
column.Type.x(dataType);
}
else if (!column.Type.e().Equals("string"))
{
column.Type.W(value);
}
}
customColumns.q(column.Name, column);
column.Description = "The CustomField column " + column.Name + ".";
}
}
}

// Plain columns are written before custom columns, and each group is sorted by name.
wPo<ColumnInfo> sortedSavedColumns = SortByName(savedColumns);
wPo<ColumnInfo> sortedCustomColumns = SortByName(customColumns);
string savedSearchName = cmo.HN("SavedSearch");
string description = cmo.HN("SavedSearchDescription");
if (description == null || description.Equals(""))
{
description = "The SavedSearch " + savedSearchName + ".";
}
if (!location.EndsWith(wPK.C()))
{
location += wPK.C();
}
// The table and file names come from the SavedSearch value. A name starting with an underscore
// passes through wyU.u with 1.
string tableName = Av.kZ(savedSearchName);
if (tableName.IndexOf('_') == 0)
{
tableName = wyU.u(tableName, 1);
}
string fileName = tableName + ".rsd";
location += fileName;

wyt script = new wyt();
script.bd("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\r\n\r\n");
script.bd("  <api:info title=\"" + tableName + "\" description=\"" + Av.eD(description) + "\" other:version=\"20\">\r\n\r\n");
AppendColumns(script, sortedSavedColumns);
AppendColumns(script, sortedCustomColumns);
script.bd("  </api:info>\r\n\r\n\r\n\r\n");
script.bd("<api:script method=\"GET\">\r\n");
script.bd("  <api:set attr=\"savedsearchid\" value=\"" + Av.eD(request.HN("SavedSearchId")) + "\"/>\r\n");
script.bd("  <api:set attr=\"searchtype\" value=\"" + Av.eD(type) + "\"/>\r\n");
script.bd("  <api:set attr=\"isjoin\" value=\"true\"/>\r\n");
script.bd("  <api:call op=\"netsuiteadoExecuteSavedSearch\">\r\n");
script.bd("    <api:push/>\r\n");
script.bd("  </api:call>\r\n");
script.bd("\r\n</api:script>\r\n\r\n\r\n");
script.bd("</api:script>");

Av.t(cmo, script.ToString(), location, false);
cmo.MK("result", "success");
cmo.MK("schemafile", location);
// Only the plain saved-search columns are counted here; custom-field columns are written but not
// counted.
cmo.MK("columns", "" + savedColumns.l());
cmo.MJ("Schema: " + savedSearchName + ".rsd", "The schema " + location + " was created.");
    }
/// <summary>
/// Writes one attr line per column, and a column whose type is still unknown is written as string.
/// other:savedsearchcolumnname repeats the column name, and every column is marked readonly.
/// </summary>
private void AppendColumns(wyt script, wPo<ColumnInfo> columns)
{
for (int i = 0; i < columns.r(); i++)
{
ColumnInfo column = columns.e(i);
if (column.Type.e().Equals("unknown"))
{
column.Type.x("string");
}
int[] indexes = zL.K(c, zL.Y(column.Type.e()), null, null, null, false);
script.bd("    <attr name=\"").bd(Av.Ag(column.Name, false, true)).bd("\" xs:type=\"").bd(column.Type.e()).bd("\" ").bd(Uj.r(zL.Y(column.Type.e()), indexes[0], indexes[1], indexes[2])).bd(" description=\"").bd(column.Description).bd("\" other:iscustom=\"").bd(column.IsCustom).bd("\" other:savedsearchcolumnname=\"").bd(column.Name).bd("\" readonly=\"true\"/>\r\n");
}
}
/// <summary>
/// Every column type starts with the same Ft settings and one date pattern, which matches values
/// like 2014-03-05T10:20:30.000-08:00.
/// </summary>
private static Fq NewColumnType(string name)
{
Ft options = new Ft();
options.l();
options.t = true;
options.G = true;
options.O = true;
options.y = true;
options.i = true;
options.h = new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffzzz" };
return new Fq(name, options);
}
/// <summary>
/// Insertion sort by key: each key goes before the first placed column whose Name compares greater,
/// so keys c, a, b come out a, b, c. String.CompareTo uses culture-sensitive comparison, and the
/// work grows with the square of the column count.
/// </summary>
private wPo<ColumnInfo> SortByName (wwF<string, ColumnInfo> columns) 
{
wPo<ColumnInfo> sorted = new wPo<ColumnInfo>();
wPz keys = columns.B();
while (keys.co())
{
string key = (string) keys.cN();
//alphabetize the field list
bool inserted = false;
for (int j = 0; j < sorted.r(); j++)
{
if (key.CompareTo(sorted.e(j).Name) < 0)
{
sorted.O(columns.O(key), j);
inserted = true;
break;
}
}
//if we're still uninserted, add now
if (!inserted)
{
sorted.Add(columns.O(key));
}
//
}
//
return sorted;
}
/// <summary>
/// Called for each returned row. Rows pile up in cmn, which oo clears before running the search.
/// </summary>
public void ME(whK field) {
cmn.Add(field);
}

#region SavedQuery Methods

/// <summary>
/// Maps a declared custom field type to a column type; an empty type gives "unknown".
/// </summary>
private string MapCustomFieldType(string type)
{
//
string dataType = "unknown";
if (!Av.ky(type))
{
dataType = type;
if (dataType.Equals("BooleanCustomFieldRef"))
{
dataType = "boolean";
}
else if (dataType.Equals("DateCustomFieldRef"))
{
dataType = "datetime";
}
else if (dataType.Equals("DoubleCustomFieldRef"))
{
dataType = "double";
}
else if (dataType.Equals("LongCustomFieldRef"))
{
dataType = "integer";
}
else
{
// Any other non-empty type name becomes string.
dataType = "string";
}
}
return dataType;
}

/// <summary>
/// Copies IsCustom, Flagged and Type from the source, so the label column starts with the source's
/// type. Its name is the source name before the last underscore plus the suffix. The source's
/// description is also set here.
/// </summary>
private ColumnInfo CreateLabelColumn(ColumnInfo source, string suffix)
		{
		ColumnInfo column = new ColumnInfo();

		string name = source.Name;

		column.IsCustom = source.IsCustom;
		column.Flagged = source.Flagged;
		column.Type = source.Type;

		column.Name = wyU.k(name, 0, name.LastIndexOf("_")) + "_" + suffix;
		//
		source.Description = "The CustomField column " + source.Name + ".";
		//

		return column;

		}
#endregion
/// <summary>
/// Holds the state gathered for one column while sampling. Type holds the inferred type, and
/// IsCustom marks customfieldlist columns.
/// </summary>
internal sealed class ColumnInfo
{
public string Name;
public string Description;
public bool Flagged = false;
public bool IsCustom = false;
public Fq Type = null;
}
}
}
