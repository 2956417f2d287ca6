/*
 * Keeps named sets of XML scripts in memory and hands out registry objects that look those scripts
 * up by a file-style name. The static constructor builds the only set, under the upper-cased key
 * of "FreshBooks". That set holds 25 ".RSD" table scripts and 2 ".RSB" operation scripts, all as
 * string literals. GetInstance or GetDefault returns a new ScriptRegistry whose map is that set,
 * or an empty map when the set name is unknown. Callers then read a script with GetEntry or
 * ContainsEntry, or list the names with GetKeys. Nothing here parses or runs the XML; it is stored
 * and returned as text.
 */
using System;
using System.Data.Common;
namespace Records {
/// <summary>
/// Each instance wraps one script map, chosen when GetInstance builds it. The sets themselves live
/// in the static scriptSets field and are shared by every instance. Because the constructor is
/// private, the two static factory methods are the only way to get an instance. All lookups go
/// through GetEntry, so GetEntry's rules on null, empty and case apply to every caller,
/// ContainsEntry included.
/// </summary>
internal class ScriptRegistry
{

/// <summary>
/// Maps an upper-cased set name to that set's script map, whose keys are file names and whose
/// values are XML text. It is static, so GetInstance reads the same sets for every caller. The
/// static constructor is the only code here that writes to it, and it passes exactly one set, the
/// FreshBooks one, to scriptSets.P.
/// </summary>
private static KeyValueMap<string, KeyValueMap<string, string>> scriptSets;
/// <summary>
/// This instance's own script map, keyed by upper-case file names such as "ITEMS.RSD". The
/// initializer gives every new instance an empty map. So when GetInstance finds no set for the
/// requested name, GetEntry, ContainsEntry and GetKeys still run against a real map and find
/// nothing, rather than failing on a null field.
/// </summary>
private KeyValueMap<string, string> scripts = new KeyValueMap<string, string>();
/// <summary>
/// Private, so that instances come only from GetInstance or GetDefault. A registry built here holds
/// only the empty map from the field initializer until GetInstance replaces it with a stored set.
/// </summary>
private ScriptRegistry() {
}

/// <summary>
/// Builds every script set before the type is first used. The runtime runs a static constructor
/// once, before any static member is read or any instance is created, so GetInstance always finds
/// scriptSets filled. All content comes from the string literals below, so startup reads no files
/// or resources. If any statement here threw, every later use of ScriptRegistry would fail with a
/// TypeInitializationException and no registry could be obtained at all.
/// </summary>
static ScriptRegistry() {

// Allocated first because the next lines register the FreshBooks set into it. GetInstance reads
// from this map on every call and depends on it being non-null.
scriptSets = new KeyValueMap<string, KeyValueMap<string, string>>();
// The single script map for the "FreshBooks" set. Each definitions.P call below passes a key of
// the form NAME.RSD for a table or NAME.RSB for an operation, followed by that script's full XML
// text, built by concatenating literal pieces.
KeyValueMap<string, string> definitions = new KeyValueMap<string, string>();
// Registers the set before any script is added to it. The key comes from "FreshBooks".ToUpper(),
// which gives "FRESHBOOKS" under ordinary cultures. GetInstance upper-cases its argument with the
// same culture-sensitive call. Within one culture setting, GetInstance("freshbooks"),
// GetInstance("FreshBooks") and GetDefault therefore all compute the key used here.
scriptSets.P("FreshBooks".ToUpper(), definitions);
// Categories table, and the pattern most table scripts below follow. rsb:info gives a title and
// description, then one attr per column. Each attr carries the exposed name, xs:type, readonly,
// key or required, the other:internalname field, other:searchable and a desc. Rows@Next is
// declared as a paging input. Two rsb:set lines give tableName and itemName. Each verb block (GET,
// POST, MERGE, DELETE) makes one rsb:call to a freshbooksado operation and pushes its "toout"
// output. The outer rsb:script closes last, after the verb blocks. This table has 3 string
// columns, with CategoryId as the key and the only searchable column.
definitions.P("CATEGORIES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"Categories\" " +
"   desc=\"A list of categories associated with a FreshBooks account.  Only the master account can update and delete categories.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"CategoryId\"  xs:type=\"string\"  readonly=\"true\"  key=\"true\" " +
"      other:internalname=\"category_id\"  other:searchable=\"true\" " +
"   desc=\"The unique identifier of a category.\"/>" +
"  <attr  name=\"Name\"        xs:type=\"string\"  readonly=\"true\"  required=\"true\"   other:internalname=\"name\"         other:searchable=\"false\"  desc=\"The name associated with a category.\"/>" +
"  <attr  name=\"ParentId\"    xs:type=\"string\"  readonly=\"true\"  required=\"false\"  other:internalname=\"parent_id\"    other:searchable=\"false\"  desc=\"The Id of the parent category containing a returned category.\"/>" +
"          <input name=\"Rows@Next\"   desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"</rsb:info>  " +
"  <rsb:set attr=\"tableName\" value =\"categories\"/>" +
"  <rsb:set attr=\"itemName\" value=\"category\"/>  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoSelect\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"POST\">" +
"    <rsb:call op=\"freshbooksadoInsert\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"MERGE\">" +
"    <rsb:call op=\"freshbooksadoUpdate\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"    <rsb:script method=\"DELETE\">" +
"    <rsb:call op=\"freshbooksadoDelete\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// ClientDetails, the first of 8 report scripts. Each report calls freshbooksadoGetReport from GET
// only and declares no key column. Its 5 read-only columns are client_id, total, paid, outstanding
// and currency_code. All 5 are strings, whereas the other reports type their amounts as double. It
// is the only script whose attrs carry other:internalxpath values of the form balances_balance_*.
// It is also the only one that sets subrepeatelement, to
// /response/reports/report/balances/balance/, next to repeatelement /response/reports/report/.
// Besides Rows@Next it takes a client_id input, and client_id is also its only searchable column.
definitions.P("CLIENTDETAILS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"ClientDetails\" " +
"   desc=\"A list of client details associated with a FreshBooks account.\">" +
"    " +
"    <!-- Column definitions -->" +
"    <attr  name=\"client_id\"        xs:type=\"string\"  readonly=\"true\"  required=\"false\"   other:internalname=\"client_id\"        other:internalxpath=\"balances_balance_client_id\"     other:searchable=\"true\"   desc=\"\"/>"+
"    <attr  name=\"total\"            xs:type=\"string\"  readonly=\"true\"  required=\"false\"   other:internalname=\"total\"            other:internalxpath=\"balances_balance_total\"         other:searchable=\"false\"  desc=\"\"/>"+
"    <attr  name=\"paid\"             xs:type=\"string\"  readonly=\"true\"  required=\"false\"   other:internalname=\"paid\"             other:internalxpath=\"balances_balance_paid\"          other:searchable=\"false\"  desc=\"\"/>"+
"    <attr  name=\"outstanding\"      xs:type=\"string\"  readonly=\"true\"  required=\"false\"   other:internalname=\"outstanding\"      other:internalxpath=\"balances_balance_outstanding\"   other:searchable=\"false\"  desc=\"\"/>"+
"    <attr  name=\"currency_code\"    xs:type=\"string\"  readonly=\"true\"  required=\"false\"   other:internalname=\"currency_code\"    other:internalxpath=\"balances_balance_currency_code\" other:searchable=\"false\"  desc=\"\"/>"+
"    <input name=\"Rows@Next\"   desc=\"Identifier for the next page of results. Do not set this value manually.\" />"+
"    <input name=\"client_id\"   xs:type=\"string\" desc=\"\"/>" +
"  </rsb:info>  "+
"  <rsb:set attr=\"tableName\" value =\"categories\"/>" +
"  <rsb:set attr=\"itemName\" value=\"category\"/>" +
"  <rsb:set attr=\"repeatelement\" value=\"/response/reports/report/\" />" +
"  <rsb:set attr=\"subrepeatelement\" value=\"/response/reports/report/balances/balance/\" />" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoGetReport\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// Clients table, with 38 columns and all four verb blocks. ClientId is the key, and Email is the
// only column flagged required. The searchable columns are ClientId, Email, Username and Updated.
// Credit is a double and Updated a datetime; every other column is a string. Besides the key, the
// read-only columns are Credit, CreditAggregate, Url, AuthUrl, the three Links columns, Updated
// and Folder. Addresses are flattened into Primary* and Secondary* columns whose internal names
// use the p_ and s_ prefixes. For example, PrimaryCity maps to p_city and SecondaryCode maps to
// s_code.
definitions.P("CLIENTS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"Clients\"   " +
"   desc=\"A list of clients stored in FreshBooks. Staff can view and edit clients they are assigned to.\">" +
"      " +
"  <!-- Column definitions -->" +
"  <attr  name=\"ClientId\"          xs:type=\"string\"    readonly=\"true\"   key=\"true\"        other:internalname=\"client_id\"          other:searchable=\"true\"   desc=\"The unique identifier of a client.\"/>" +
"  <attr  name=\"FirstName\"         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"first_name\"         other:searchable=\"false\"  desc=\"The primary first name associated with a client.\"/>" +
"  <attr  name=\"LastName\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"last_name\"          other:searchable=\"false\"  desc=\"The primary last name associated with a client.\"/>" +
"  <attr  name=\"Organization\"      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"organization\"       other:searchable=\"false\"  desc=\"The organization name for a client.\"/>" +
"  <attr  name=\"Email\"             xs:type=\"string\"    readonly=\"false\"  required=\"true\"   other:internalname=\"email\"              other:searchable=\"true\"   desc=\"The primary email address for a client.\"/>" +
"  <attr  name=\"Username\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"username\"           other:searchable=\"true\"   desc=\"The username associated with a client.\"/>" +
"  <attr  name=\"Password\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"password\"           other:searchable=\"false\"  desc=\"The password associated with a client.\"  />" +
"  <attr  name=\"ContactAggregate\"  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"contacts\"           other:searchable=\"false\"  desc=\"An aggregate containing additional contact information about a client.  See the help file for the Clients table for more details.\"/>" +
"  <attr  name=\"WorkPhone\"         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"work_phone\"         other:searchable=\"false\"  desc=\"The business phone number for a client.\"/>" +
"  <attr  name=\"HomePhone\"         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"home_phone\"         other:searchable=\"false\"  desc=\"The home phone number for a client.\"/>" +
"  <attr  name=\"Mobile\"            xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"mobile\"             other:searchable=\"false\"  desc=\"The mobile phone number for a client.\"/>" +
"  <attr  name=\"Fax\"               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"fax\"                other:searchable=\"false\"  desc=\"The fax number for a with a client.\"/>" +
"  <attr  name=\"Language\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"language\"           other:searchable=\"false\"  desc=\"The default language for a client.\"/>" +
"  <attr  name=\"CurrencyCode\"      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"currency_code\"      other:searchable=\"false\"  desc=\"The default currency for a client.\"/>" +
"  <attr  name=\"Credit\"            xs:type=\"double\"    readonly=\"true\"   required=\"false\"  other:internalname=\"credit\"             other:searchable=\"false\"  desc=\"The credit amount attached to a client.\"/>" +
"  <attr  name=\"CreditAggregate\"   xs:type=\"string\"    readonly=\"true\"   required=\"false\"  other:internalname=\"credits\"            other:searchable=\"false\"  desc=\"An aggregate containing information about credits for a client. This field is read-only.\" />" +
"  <attr  name=\"Notes\"             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"notes\"              other:searchable=\"false\"  desc=\"A custom internal note for a client.\"/>" +
"  <attr  name=\"PrimaryStreet1\"    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"p_street1\"          other:searchable=\"false\"  desc=\"The first line of a primary street address for a client.\"/>" +
"  <attr  name=\"PrimaryStreet2\"    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"p_street2\"          other:searchable=\"false\"  desc=\"The second line of a primary street address for a client.\"      />" +
"  <attr  name=\"PrimaryCity\"       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"p_city\"             other:searchable=\"false\"  desc=\"The primary city for a client.\"     />" +
"  <attr  name=\"PrimaryState\"      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"p_state\"            other:searchable=\"false\"  desc=\"The primary state or province for a client.\"     />" +
"  <attr  name=\"PrimaryCountry\"    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"p_country\"          other:searchable=\"false\"  desc=\"The primary country for a client.\"     />" +
"  <attr  name=\"PrimaryCode\"       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"p_code\"             other:searchable=\"false\"  desc=\"The primary Postal/ZIP code for a client.\"     />" +
"  <attr  name=\"SecondaryStreet1\"  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"s_street1\"          other:searchable=\"false\"  desc=\"The first line of a secondary street address for a client.\"     />" +
"  <attr  name=\"SecondaryStreet2\"  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"s_street2\"          other:searchable=\"false\"  desc=\"The second line of a secondary street address for a client.\"     />" +
"  <attr  name=\"SecondaryCity\"     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"s_city\"             other:searchable=\"false\"  desc=\"The secondary city for a client.\"     />" +
"  <attr  name=\"SecondaryState\"    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"s_state\"            other:searchable=\"false\"  desc=\"The secondary state or province for a client.\"     />" +
"  <attr  name=\"SecondaryCountry\"  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"s_country\"          other:searchable=\"false\"  desc=\"The secondary country for a client.\"    />" +
"  <attr  name=\"SecondaryCode\"     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"s_code\"             other:searchable=\"false\"  desc=\"The secondary Postal/ZIP code for a client.\"     />" +
"  <attr  name=\"Url\"               xs:type=\"string\"    readonly=\"true\"   required=\"false\"  other:internalname=\"url\"                other:searchable=\"false\"  desc=\"The Url for a client. This value is deprecated in favor of LinksClientView.\"     />" +
"  <attr  name=\"AuthUrl\"           xs:type=\"string\"    readonly=\"true\"   required=\"false\"  other:internalname=\"auth_url\"           other:searchable=\"false\"  desc=\"The auth_url for a client. This value is deprecated in favor of LinksView.\"      />" +
"  <attr  name=\"LinksClientView\"   xs:type=\"string\"    readonly=\"true\"   required=\"false\"  other:internalname=\"links_client_view\"  other:searchable=\"false\"  desc=\"Client view for a link to a client.\"/>" +
"  <attr  name=\"LinksView\"         xs:type=\"string\"    readonly=\"true\"   required=\"false\"  other:internalname=\"links_view\"         other:searchable=\"false\"  desc=\"View for a link to a client.\"/>" +
"  <attr  name=\"LinksStatement\"    xs:type=\"string\"    readonly=\"true\"   required=\"false\"  other:internalname=\"links_statement\"    other:searchable=\"false\"  desc=\"Statement for a link to a client.\"/>" +
"  <attr  name=\"VatName\"           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"vat_name\"           other:searchable=\"false\"  desc=\"The VAT name associated with a client.\"/>" +
"  <attr  name=\"VatNumber\"         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"vat_number\"         other:searchable=\"false\"  desc=\"The VAT number associated with a client.\"/>" +
"  <attr  name=\"Updated\"           xs:type=\"datetime\"  readonly=\"true\"   required=\"false\"  other:internalname=\"updated\"            other:searchable=\"true\"   desc=\"A time value representing the last time the client was updated.\"/>" +
"  <attr  name=\"Folder\"            xs:type=\"string\"    readonly=\"true\"   required=\"false\"  other:internalname=\"folder\"             other:searchable=\"false\"  desc=\"The folder category for the client.\"/>" +
"          <input name=\"Rows@Next\"         desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"</rsb:info>  " +
"  <rsb:set attr=\"tableName\" value =\"clients\"/>" +
"  <rsb:set attr=\"itemName\"  value=\"client\"/>" +
" " +
" <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoSelect\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"POST\">" +
"    <rsb:call op=\"freshbooksadoInsert\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
" <rsb:script method=\"MERGE\">" +
"    <rsb:call op=\"freshbooksadoUpdate\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"    <rsb:script method=\"DELETE\">" +
"    <rsb:call op=\"freshbooksadoDelete\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// Contractors table, with 7 columns and all four verb blocks. ContractorId is the key and the only
// searchable column, and Status is the only other read-only column. Unlike most table scripts, the
// GET block sets RepeatElement to /response/contractors/contractor inside the method block, just
// before the select call. POST, MERGE and DELETE do not set it. Rate is a double. ProjectAggregate
// maps to the internal name projects and TaskId to task_id. No column is flagged required.
definitions.P("CONTRACTORS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"Contractors\" " +
"   desc=\"A list of contractors associated with a FreshBooks account.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"ContractorId\"      xs:type=\"string\"    readonly=\"true\"   key=\"true\"        other:internalname=\"contractor_id\"   other:searchable=\"true\"   desc=\"The unique identifier for a contractor.\"/>" +
"  <attr  name=\"Name\"              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"name\"             other:searchable=\"false\"  desc=\"The user name associated with a contractor.\"/>" +
"  <attr  name=\"Email\"             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"email\"            other:searchable=\"false\"  desc=\"The email address of a contractor.\"/>" +
"  <attr  name=\"Status\"            xs:type=\"string\"    readonly=\"true\"   required=\"false\"  other:internalname=\"status\"           other:searchable=\"false\"  desc=\"The status of a contractor. (Invited or Accepted)\"/>" +
"  <attr  name=\"Rate\"              xs:type=\"double\"    readonly=\"false\"  required=\"false\"  other:internalname=\"rate\"             other:searchable=\"false\"  desc=\"The billing rate associated with a contractor.\"/>" +
"  <attr  name=\"TaskId\"            xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"task_id\"          other:searchable=\"false\"  desc=\"The unique identifier for a task assigned to a contractor.\"/>" +
"  <attr  name=\"ProjectAggregate\"  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"projects\"         other:searchable=\"false\"  desc=\"An aggregate containing additional project information about a contractor.  See the help file for the Contractors table for more details.\"/>" +
"  " +
"      <input name=\"Rows@Next\"         desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"</rsb:info>" +
"  <rsb:set attr=\"tableName\" value =\"contractors\"/>" +
"  <rsb:set attr=\"itemName\" value=\"contractor\"/>" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:set attr=\"RepeatElement\" value=\"/response/contractors/contractor\"/>"+
"    <rsb:call op=\"freshbooksadoSelect\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"POST\">" +
"    <rsb:call op=\"freshbooksadoInsert\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"MERGE\">" +
"    <rsb:call op=\"freshbooksadoUpdate\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"    <rsb:script method=\"DELETE\">" +
"    <rsb:call op=\"freshbooksadoDelete\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// EstimateDetails report, with 4 read-only columns: currency_code as a string and estimated,
// accepted and invoiced as doubles. Beyond Rows@Next it declares a client_id string input and
// date_from and date_to datetime inputs; none of these three is also a column. Only repeatelement
// is set, to /response/reports/report/, with no subrepeatelement as ClientDetails has. The GET
// block, its only verb, calls freshbooksadoGetReport and pushes toout. No column is searchable.
definitions.P("ESTIMATEDETAILS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"EstimateDetails\" " +
"   desc=\"A list of estimate details associated with a FreshBooks account.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"currency_code\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\"       other:internalname=\"currency_code\"    other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"estimated\"        xs:type=\"double\"   readonly=\"true\"  required=\"false\"       other:internalname=\"estimated\"        other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"accepted\"         xs:type=\"double\"   readonly=\"true\"  required=\"false\"       other:internalname=\"accepted\"         other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"invoiced\"         xs:type=\"double\"   readonly=\"true\"  required=\"false\"       other:internalname=\"invoiced\"         other:searchable=\"false\"  desc=\"\"/>" +
"  " +
"      <input name=\"Rows@Next\"  desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"    <input name=\"client_id\"  xs:type=\"string\"  desc=\"\"/>" +
"    <input name=\"date_from\"  xs:type=\"datetime\"  desc=\"\"/>" +
"    <input name=\"date_to\"    xs:type=\"datetime\"  desc=\"\"/>" +
"</rsb:info>" +
""+
"  <rsb:set attr=\"tableName\" value =\"categories\"/>" +
"  <rsb:set attr=\"itemName\" value=\"category\"/>" +
"  <rsb:set attr=\"repeatelement\" value=\"/response/reports/report/\" />" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoGetReport\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// Estimates table, with 31 columns and all four verb blocks. EstimateId is the key. Number (an
// int), StaffId, Folder, Amount, Url, AuthUrl and the two Links columns are read-only, and no
// column is flagged required. The searchable columns are EstimateId, ClientId, Folder and Date.
// The client address columns are named PStreet1 through PCode here, not Primary* as in Clients and
// Invoices, but they map to the same p_ internal names. LineAggregate maps to line and
// ContactAggregate to contacts. Amount and Discount are doubles and Date is a datetime.
definitions.P("ESTIMATES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"Estimates\" " +
"   desc=\"A list of estimates found in FreshBooks. Staff can only access estimates for their assigned clients.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"EstimateId\"        xs:type=\"string\"    readonly=\"true\"   key=\"true\"        other:internalname=\"estimate_id\"          other:searchable=\"true\"   desc=\"The unique identifier for an estimate.\"/>" +
"  <attr  name=\"Number\"            xs:type=\"int\"       readonly=\"true\"   required=\"false\"  other:internalname=\"number\"               other:searchable=\"false\"  desc=\"The number associated with an estimate.\"/>" +
"  <attr  name=\"ClientId\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"client_id\"            other:searchable=\"true\"   desc=\"The Id for a client associated with an estimate.\"/>" +
"  <attr  name=\"ContactAggregate\"  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"contacts\"             other:searchable=\"false\"  desc=\"An aggregate containing contact information associated with an estimate.  See the help file for the Estimates table for more information on inserting and updating to this field.\"/>" +
"  <attr  name=\"StaffId\"           xs:type=\"string\"    readonly=\"true\"   required=\"false\"  other:internalname=\"staff_id\"             other:searchable=\"false\"  desc=\"The Id for a staff member associated with an estimate.\"/>" +
"  <attr  name=\"Organization\"      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"organization\"         other:searchable=\"false\"  desc=\"The organization of the client associated with an estimate.\"/>" +
"  <attr  name=\"FirstName\"         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"first_name\"           other:searchable=\"false\"  desc=\"The first name of the client associated with an estimate.\"/>" +
"  <attr  name=\"LastName\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"last_name\"            other:searchable=\"false\"  desc=\"The last name of the client associated with an estimate.\"/>" +
"  <attr  name=\"PStreet1\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"p_street1\"            other:searchable=\"false\"  desc=\"The first line of a primary street address for the client associated with an estimate.\"/>" +
"  <attr  name=\"PStreet2\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"p_street2\"            other:searchable=\"false\"  desc=\"The second line of a primary street address for the client associated with an estimate.\"/>" +
"  <attr  name=\"PCity\"             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"p_city\"               other:searchable=\"false\"  desc=\"The city of the primary address for the client associated with an estimate.\"/>" +
"  <attr  name=\"PState\"            xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"p_state\"              other:searchable=\"false\"  desc=\"The state of the primary address for the client associated with an estimate.\"/>" +
"  <attr  name=\"PCountry\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"p_country\"            other:searchable=\"false\"  desc=\"The country of the primary address for the client associated with an estimate.\"/>" +
"  <attr  name=\"PCode\"             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"p_code\"               other:searchable=\"false\"  desc=\"The postal/ZIP code of the primary address for the client associated with an estimate.\"/>" +
"  <attr  name=\"VatName\"           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"vat_name\"             other:searchable=\"false\"  desc=\"The VAT name associated with an estimate.\"/>" +
"  <attr  name=\"VatNumber\"         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"vat_number\"           other:searchable=\"false\"  desc=\"The VAT number associated with an estimate.\"/>" +
"  <attr  name=\"PONumber\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"po_number\"            other:searchable=\"false\"  desc=\"The purchase order number associated with an estimate.\"/>" +
"  <attr  name=\"Status\"            xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"status\"               other:searchable=\"false\"  desc=\"The status of an estimate.\"/>" +
"  <attr  name=\"Folder\"            xs:type=\"string\"    readonly=\"true\"   required=\"false\"  other:internalname=\"folder\"               other:searchable=\"true\"   desc=\"The folder associated with an estimate.\"/>" +
"  <attr  name=\"Amount\"            xs:type=\"double\"    readonly=\"true\"   required=\"false\"  other:internalname=\"amount\"               other:searchable=\"false\"  desc=\"The amount associated with an estimate.\"/>" +
"  <attr  name=\"CurrencyCode\"      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"currency_code\"        other:searchable=\"false\"  desc=\"The currency code associated with an estimate.\"/>" +
"  <attr  name=\"Language\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"language\"             other:searchable=\"false\"  desc=\"The language associated with an estimate.\"/>" +
"  <attr  name=\"Date\"              xs:type=\"datetime\"  readonly=\"false\"  required=\"false\"  other:internalname=\"date\"                 other:searchable=\"true\"   desc=\"The date of an estimate.\"/>" +
"  <attr  name=\"Notes\"             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"notes\"                other:searchable=\"false\"  desc=\"A custom note associated with an estimate.\"/>" +
"  <attr  name=\"Terms\"             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"terms\"                other:searchable=\"false\"  desc=\"The terms of an estimate.\"/>" +
"  <attr  name=\"Discount\"          xs:type=\"double\"    readonly=\"false\"  required=\"false\"  other:internalname=\"discount\"             other:searchable=\"false\"  desc=\"A discount value associated with an estimate.\"/>" +
"  <attr  name=\"Url\"               xs:type=\"string\"    readonly=\"true\"   required=\"false\"  other:internalname=\"url\"                  other:searchable=\"false\"  desc=\"The URL associated with an estimate. This field is deprecated in favor of the LinksClientView field below.\"/>" +
"  <attr  name=\"AuthUrl\"           xs:type=\"string\"    readonly=\"true\"   required=\"false\"  other:internalname=\"auth_url\"             other:searchable=\"false\"  desc=\"The auth URL associated with an estimate.  This field is deprecated in favor of the LinksView field below.\"/>" +
"  <attr  name=\"LinksClientView\"   xs:type=\"string\"    readonly=\"true\"   required=\"false\"  other:internalname=\"links_client_view\"    other:searchable=\"false\"  desc=\"Client view for a link to an estimate.\"/>" +
"  <attr  name=\"LinksView\"         xs:type=\"string\"    readonly=\"true\"   required=\"false\"  other:internalname=\"links_view\"           other:searchable=\"false\"  desc=\"View for a link to an estimate.\"/>" +
"  <attr  name=\"LineAggregate\"      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"line\"               other:searchable=\"false\"  desc=\"An aggregate of lines associated with an estimate.  See the help for the Estimates table for more information on inserting and updating to this field.\"/>" +
"          <input name=\"Rows@Next\"         desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"</rsb:info>" +
"  <rsb:set attr=\"tableName\" value =\"estimates\"/>" +
"  <rsb:set attr=\"itemName\" value=\"estimate\"/>" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoSelect\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"POST\">" +
"    <rsb:call op=\"freshbooksadoInsert\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"MERGE\">" +
"    <rsb:call op=\"freshbooksadoUpdate\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"    <rsb:script method=\"DELETE\">" +
"    <rsb:call op=\"freshbooksadoDelete\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// ExpenseDetails report, with 4 read-only double columns: unbilled, invoiced, recouped and
// internal. Its inputs are Rows@Next, client_id as a string, and date_from and date_to as
// datetimes. It sets repeatelement to /response/reports/report/ and reads through
// freshbooksadoGetReport from its GET block. There is no POST, MERGE or DELETE block, so the
// script describes no write path for this table. No column is searchable and none is a key.
definitions.P("EXPENSEDETAILS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"ExpenseDetails\" " +
"   desc=\"A list of expense details associated with a FreshBooks account.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"unbilled\"          xs:type=\"double\"   readonly=\"true\"  required=\"false\"       other:internalname=\"unbilled\"         other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"invoiced\"          xs:type=\"double\"   readonly=\"true\"  required=\"false\"       other:internalname=\"invoiced\"         other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"recouped\"          xs:type=\"double\"   readonly=\"true\"  required=\"false\"       other:internalname=\"recouped\"         other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"internal\"          xs:type=\"double\"   readonly=\"true\"  required=\"false\"       other:internalname=\"internal\"         other:searchable=\"false\"  desc=\"\"/>" +
"  " +
"      <input name=\"Rows@Next\"  desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"    <input name=\"client_id\"  xs:type=\"string\"  desc=\"\"/>" +
"    <input name=\"date_from\"  xs:type=\"datetime\"  desc=\"\"/>" +
"    <input name=\"date_to\"    xs:type=\"datetime\"  desc=\"\"/>" +
"</rsb:info>" +
""+
"  <rsb:set attr=\"tableName\" value =\"categories\"/>" +
"  <rsb:set attr=\"itemName\" value=\"category\"/>" +
"  <rsb:set attr=\"repeatelement\" value=\"/response/reports/report/\" />" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoGetReport\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// ExpenseDetailsGroupByDate report. Its inputs, repeatelement and GET call are the same as those
// of ExpenseDetails. It adds two read-only string columns, year and month, for 6 columns in all.
// In the script text itself, the only differences from ExpenseDetails are the title and these two
// columns. Any change to the expense report inputs therefore needs making in both scripts to keep
// them aligned.
definitions.P("EXPENSEDETAILSGROUPBYDATE.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"ExpenseDetailsGroupByDate\" " +
"   desc=\"A list of expense details associated with a FreshBooks account.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"unbilled\"          xs:type=\"double\"   readonly=\"true\"  required=\"false\"       other:internalname=\"unbilled\"         other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"invoiced\"          xs:type=\"double\"   readonly=\"true\"  required=\"false\"       other:internalname=\"invoiced\"         other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"recouped\"          xs:type=\"double\"   readonly=\"true\"  required=\"false\"       other:internalname=\"recouped\"         other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"internal\"          xs:type=\"double\"   readonly=\"true\"  required=\"false\"       other:internalname=\"internal\"         other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"year\"              xs:type=\"string\"   readonly=\"true\"  required=\"false\"       other:internalname=\"year\"             other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"month\"             xs:type=\"string\"   readonly=\"true\"  required=\"false\"       other:internalname=\"month\"            other:searchable=\"false\"  desc=\"\"/>" +
"  " +
"      <input name=\"Rows@Next\"   desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"    <input name=\"client_id\"  xs:type=\"string\"  desc=\"\"/>" +
"    <input name=\"date_from\"  xs:type=\"datetime\"  desc=\"\"/>" +
"    <input name=\"date_to\"    xs:type=\"datetime\"  desc=\"\"/>" +
"</rsb:info>" +
""+
"  <rsb:set attr=\"tableName\" value =\"categories\"/>" +
"  <rsb:set attr=\"itemName\" value=\"category\"/>" +
"  <rsb:set attr=\"repeatelement\" value=\"/response/reports/report/\" />" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoGetReport\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// Expenses table, with 17 columns and all four verb blocks. ExpenseId is the key. StaffId,
// CategoryId and Amount are the columns flagged required. Besides the key, only Vendor and Folder
// are read-only. The searchable columns are ExpenseId, ClientId, Date and Folder. There are two
// tax groups, Tax1* and Tax2*, each with a name string plus percent and amount doubles, mapped to
// tax1_ and tax2_ internal names. Amount is a double and Date a datetime.
definitions.P("EXPENSES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"Expenses\" " +
"   desc=\"A list of expenses for the FreshBooks account.  Staff can only access expenses that belong to them or are associated with clients they are assigned to.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"ExpenseId\"    xs:type=\"string\"     readonly=\"true\"   key=\"true\"        other:internalname=\"expense_id\"     other:searchable=\"true\"   desc=\"The unique identifier for an expense.\"/>" +
"  <attr  name=\"StaffId\"      xs:type=\"string\"     readonly=\"false\"  required=\"true\"   other:internalname=\"staff_id\"       other:searchable=\"false\"  desc=\"The Id of the staff member associated with an expense.\"/>" +
"  <attr  name=\"CategoryId\"   xs:type=\"string\"     readonly=\"false\"  required=\"true\"   other:internalname=\"category_id\"    other:searchable=\"false\"  desc=\"The Id of the category associated with an expense.\"/>" +
"  <attr  name=\"ProjectId\"    xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"project_id\"     other:searchable=\"false\"  desc=\"The Id of the project associated with an expense.\"/>" +
"  <attr  name=\"ClientId\"     xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"client_id\"      other:searchable=\"true\"   desc=\"The Id of the client associated with an expense.\"/>" +
"  <attr  name=\"Amount\"       xs:type=\"double\"     readonly=\"false\"  required=\"true\"   other:internalname=\"amount\"         other:searchable=\"false\"  desc=\"The cost amount associated with an expense.\"/>" +
"  <attr  name=\"Date\"         xs:type=\"datetime\"   readonly=\"false\"  required=\"false\"  other:internalname=\"date\"           other:searchable=\"true\"   desc=\"The date of an expense.\"/>" +
"  <attr  name=\"Notes\"        xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"notes\"          other:searchable=\"false\"  desc=\"A custom note for an expense.\"/>" +
"  <attr  name=\"Vendor\"       xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"vendor\"         other:searchable=\"false\"  desc=\"The vendor associated with an expense.\"/>" +
"  <attr  name=\"Status\"       xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"status\"         other:searchable=\"false\"  desc=\"The status associated with an expense.\"/>" +
"  <attr  name=\"Folder\"       xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"folder\"         other:searchable=\"true\"   desc=\"The folder associated with an expense.\"/>" +
"  <attr  name=\"Tax1Name\"     xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"tax1_name\"      other:searchable=\"false\"  desc=\"The primary tax name associated with an expense.\"/>" +
"  <attr  name=\"Tax1Percent\"  xs:type=\"double\"     readonly=\"false\"  required=\"false\"  other:internalname=\"tax1_percent\"   other:searchable=\"false\"  desc=\"The primary tax percent associated with an expense.\"/>" +
"  <attr  name=\"Tax1Amount\"   xs:type=\"double\"     readonly=\"false\"  required=\"false\"  other:internalname=\"tax1_amount\"    other:searchable=\"false\"  desc=\"The primary tax amount associated with an expense.\"/>" +
"  <attr  name=\"Tax2Name\"     xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"tax2_name\"      other:searchable=\"false\"  desc=\"The secondary tax name associated with an expense.\"/>" +
"  <attr  name=\"Tax2Percent\"  xs:type=\"double\"     readonly=\"false\"  required=\"false\"  other:internalname=\"tax2_percent\"   other:searchable=\"false\"  desc=\"The secondary tax percent associated with an expense.\"/>" +
"  <attr  name=\"Tax2Amount\"   xs:type=\"double\"     readonly=\"false\"  required=\"false\"  other:internalname=\"tax2_amount\"    other:searchable=\"false\"  desc=\"The secondary tax amount associated with an expense.\"/>" +
"  " +
"      <input name=\"Rows@Next\"         desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"</rsb:info>" +
"  <rsb:set attr=\"tableName\" value =\"expenses\"/>" +
"  <rsb:set attr=\"itemName\" value=\"expense\"/>" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoSelect\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"POST\">" +
"    <rsb:call op=\"freshbooksadoInsert\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"MERGE\">" +
"    <rsb:call op=\"freshbooksadoUpdate\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"    <rsb:script method=\"DELETE\">" +
"    <rsb:call op=\"freshbooksadoDelete\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// Gateway table, with 2 read-only columns and no key column. The columns are Name and the boolean
// AutobillCapable, which is the only searchable one. The only verb block is GET, calling
// freshbooksadoSelect, so the script declares no insert, update or delete. tableName is gateways
// and itemName is gateway. AutobillCapable maps to the internal name autobill_capable. Rows@Next
// is the only input.
definitions.P("GATEWAY.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"Gateway\" " +
"   desc=\"A list of staff associated with a FreshBooks account.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"Name\"                       xs:type=\"string\"   readonly=\"true\"  required=\"false\"  other:internalname=\"name\"              other:searchable=\"false\"  desc=\"Name of a gateway.\"/>" +
"  <attr  name=\"AutobillCapable\"            xs:type=\"boolean\"  readonly=\"true\"  required=\"false\"  other:internalname=\"autobill_capable\"  other:searchable=\"true\"   desc=\"Set to 1 to filter by autobill capable gateways.\"/>" +
"  " +
"      <input name=\"Rows@Next\"         desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"</rsb:info>" +
"  <rsb:set attr=\"tableName\" value =\"gateways\"/>" +
"  <rsb:set attr=\"itemName\" value=\"gateway\"/>" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoSelect\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
" </rsb:script>");
// InvoiceDetails report: billed, collected and outstanding as doubles, plus currency_code as a
// string, all read-only. Compared with the estimate and expense reports it has one more input,
// status, alongside Rows@Next, client_id, date_from and date_to. The GET block calls
// freshbooksadoGetReport, with repeatelement set to /response/reports/report/. No column is
// searchable and none is a key.
definitions.P("INVOICEDETAILS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"InvoiceDetails\" " +
"   desc=\"A list of invoice details associated with a FreshBooks account.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"billed\"             xs:type=\"double\"     readonly=\"true\"  required=\"false\"       other:internalname=\"billed\"             other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"collected\"          xs:type=\"double\"     readonly=\"true\"  required=\"false\"       other:internalname=\"collected\"          other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"outstanding\"        xs:type=\"double\"     readonly=\"true\"  required=\"false\"       other:internalname=\"outstanding\"        other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"currency_code\"      xs:type=\"string\"     readonly=\"true\"  required=\"false\"       other:internalname=\"currency_code\"      other:searchable=\"false\"  desc=\"\"/>" +
"  " +
"      <input name=\"Rows@Next\"   desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"    <input name=\"client_id\"    xs:type=\"string\"  desc=\"\"/>" +
"    <input name=\"status\"       xs:type=\"string\"  desc=\"\"/>" +
"    <input name=\"date_from\"    xs:type=\"datetime\"  desc=\"\"/>" +
"    <input name=\"date_to\"      xs:type=\"datetime\"  desc=\"\"/>" +
"</rsb:info>" +
""+
"  <rsb:set attr=\"tableName\" value =\"categories\"/>" +
"  <rsb:set attr=\"itemName\" value=\"category\"/>" +
"  <rsb:set attr=\"repeatelement\" value=\"/response/reports/report/\" />" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoGetReport\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// InvoiceDetailsGroupByDate report. It has the InvoiceDetails columns and the same five inputs,
// plus read-only string columns year and month, for 6 columns in all. This matches the pairing of
// ExpenseDetails with its GroupByDate form. The repeatelement and the single GET call to
// freshbooksadoGetReport are the same as in InvoiceDetails.
definitions.P("INVOICEDETAILSGROUPBYDATE.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"InvoiceDetailsGroupByDate\" " +
"   desc=\"A list of invoice details associated with a FreshBooks account.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"billed\"             xs:type=\"double\"     readonly=\"true\"  required=\"false\"       other:internalname=\"billed\"             other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"collected\"          xs:type=\"double\"     readonly=\"true\"  required=\"false\"       other:internalname=\"collected\"          other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"outstanding\"        xs:type=\"double\"     readonly=\"true\"  required=\"false\"       other:internalname=\"outstanding\"        other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"currency_code\"      xs:type=\"string\"     readonly=\"true\"  required=\"false\"       other:internalname=\"currency_code\"      other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"year\"               xs:type=\"string\"     readonly=\"true\"  required=\"false\"       other:internalname=\"year\"               other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"month\"              xs:type=\"string\"     readonly=\"true\"  required=\"false\"       other:internalname=\"month\"              other:searchable=\"false\"  desc=\"\"/>" +
"  " +
"      <input name=\"Rows@Next\"  desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"    <input name=\"client_id\"  xs:type=\"string\"  desc=\"\"/>" +
"    <input name=\"status\"     xs:type=\"string\"  desc=\"\"/>" +
"    <input name=\"date_from\"  xs:type=\"datetime\"  desc=\"\"/>" +
"    <input name=\"date_to\"    xs:type=\"datetime\"  desc=\"\"/>" +
"</rsb:info>" +
""+
"  <rsb:set attr=\"tableName\" value =\"categories\"/>" +
"  <rsb:set attr=\"itemName\" value=\"category\"/>" +
"  <rsb:set attr=\"repeatelement\" value=\"/response/reports/report/\" />" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoGetReport\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// Invoices table, with 36 columns and all four verb blocks. InvoiceId is the key and ClientId is
// the only required column. The searchable columns are InvoiceId, ClientId, Number, Status, Date,
// Folder, Updated and RecurringId. Besides the key, the read-only columns are Amount,
// AmountOutstanding, Folder, Url, AuthUrl, LinksClientView, LinksView, LinksEdit, Updated,
// RecurringId, Organization and StaffId. LineAggregate maps to lines_line, whereas Estimates uses
// line and Recurring uses lines. Number is a string here, not an int as in Estimates.
definitions.P("INVOICES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"Invoices\" " +
"   desc=\"A list of invoices associated with a given client Id. Staff can access invoices for clients that are assigned to them.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"InvoiceId\"           xs:type=\"string\"     readonly=\"true\"   key=\"true\"        other:internalname=\"invoice_id\"              other:searchable=\"true\"   desc=\"The unique identifier of an invoice.\"/>" +
"  <attr  name=\"ClientId\"            xs:type=\"string\"     readonly=\"false\"  required=\"true\"   other:internalname=\"client_id\"               other:searchable=\"true\"   desc=\"The unique identifier of a client.\"/>" +
"  <attr  name=\"ContactAggregate\"    xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"contacts\"                other:searchable=\"false\"  desc=\"An aggregate containing contact information associated with an invoice.  See the help file for the Invoices table for more information on inserting and updating to this field.\"/>" +
"  <attr  name=\"Number\"              xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"number\"                  other:searchable=\"true\"   desc=\"Number associated with an invoice.\"/>" +
"  <attr  name=\"Amount\"              xs:type=\"double\"     readonly=\"true\"   required=\"false\"  other:internalname=\"amount\"                  other:searchable=\"false\"  desc=\"Total invoice amount, taxes included.\"/>" +
"  <attr  name=\"CurrencyCode\"        xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"currency_code\"           other:searchable=\"false\"  desc=\"The currency code used for an invoice.\"/>" +
"  <attr  name=\"Language\"            xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"language\"                other:searchable=\"false\"  desc=\"The language used for an invoice.\"/>" +
"  <attr  name=\"AmountOutstanding\"   xs:type=\"double\"     readonly=\"true\"   required=\"false\"  other:internalname=\"amount_outstanding\"      other:searchable=\"false\"  desc=\"Outstanding amount on invoice from partial payment, etc.\"/>" +
"  <attr  name=\"Status\"              xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"status\"                  other:searchable=\"true\"   desc=\"This field accepts one of the following values: sent, viewed, or draft. Defaults to draft.\"/>" +
"  <attr  name=\"Date\"                xs:type=\"datetime\"     readonly=\"false\"  required=\"false\"  other:internalname=\"date\"                    other:searchable=\"true\"   desc=\"The date associated with an invoice.\"/>" +
"  <attr  name=\"Folder\"              xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"folder\"                  other:searchable=\"true\"   desc=\"Folder associated with an invoice.\"/>" +
"  <attr  name=\"PONumber\"            xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"po_number\"               other:searchable=\"false\"  desc=\"The purchase order number associated with an invoice.\"/>" +
"  <attr  name=\"Discount\"            xs:type=\"double\"     readonly=\"false\"  required=\"false\"  other:internalname=\"discount\"                other:searchable=\"false\"  desc=\"Discount applied to an invoice.\"/>" +
"  <attr  name=\"Notes\"               xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"notes\"                   other:searchable=\"false\"  desc=\"A custom note for an invoice.\"/>" +
"  <attr  name=\"Terms\"               xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"terms\"                   other:searchable=\"false\"  desc=\"The terms for an invoice.\"/>" +
"  <attr  name=\"Url\"                 xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"url\"                     other:searchable=\"false\"  desc=\"The URL for an invoice. This value is deprecated in favor of the list stored in LinksClientView.\"/>" +
"  <attr  name=\"AuthUrl\"             xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"auth_url\"                other:searchable=\"false\"  desc=\"The auth_url for an invoice. This value is deprecated in favor of the list stored in LinksView.\"/>" +
"  <attr  name=\"LinksClientView\"     xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"links_client_view\"       other:searchable=\"false\"  desc=\"Client view for a link to an invoice.\"/>" +
"  <attr  name=\"LinksView\"           xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"links_view\"              other:searchable=\"false\"  desc=\"View for a link to an invoice.\"/>" +
"  <attr  name=\"LinksEdit\"           xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"links_edit\"              other:searchable=\"false\"  desc=\"Edit for a link to an invoice.\"/>" +
"  <attr  name=\"ReturnUri\"           xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"return_uri\"              other:searchable=\"false\"  desc=\"Return URI for an invoice.\"/>" +
"  <attr  name=\"Updated\"             xs:type=\"datetime\"     readonly=\"true\"   required=\"false\"  other:internalname=\"updated\"                 other:searchable=\"true\"   desc=\"A time value representing the last time the client was updated.\"/>" +
"  <attr  name=\"RecurringId\"         xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"recurring_id\"            other:searchable=\"true\"   desc=\"Recurring Id for an invoice.\"/>" +
"  <attr  name=\"Organization\"        xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"organization\"            other:searchable=\"false\"  desc=\"The name of the organization attached to an invoice.\"/>" +
"  <attr  name=\"FirstName\"           xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"first_name\"              other:searchable=\"false\"  desc=\"The first name attached to an invoice.\"/>" +
"  <attr  name=\"LastName\"            xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"last_name\"               other:searchable=\"false\"  desc=\"The last name attached to an invoice.\"/>" +
"  <attr  name=\"PrimaryStreet1\"      xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"p_street1\"               other:searchable=\"false\"  desc=\"The first line of a primary street address for an invoice.\"/>" +
"  <attr  name=\"PrimaryStreet2\"      xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"p_street2\"               other:searchable=\"false\"  desc=\"The second line of a primary street address for an invoice.\"/>" +
"  <attr  name=\"PrimaryCity\"         xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"p_city\"                  other:searchable=\"false\"  desc=\"The primary city for an invoice.\"/>" +
"  <attr  name=\"PrimaryState\"        xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"p_state\"                 other:searchable=\"false\"  desc=\"The primary state or province for an invoice.\"/>" +
"  <attr  name=\"PrimaryCountry\"      xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"p_country\"               other:searchable=\"false\"  desc=\"The primary country for an invoice.\"/>" +
"  <attr  name=\"PrimaryCode\"         xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"p_code\"                  other:searchable=\"false\"  desc=\"The primary Postal/ZIP code for an invoice.\"/>" +
"  <attr  name=\"VatName\"             xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"vat_name\"                other:searchable=\"false\"  desc=\"VAT name associated with an invoice.\"/>" +
"  <attr  name=\"VatNumber\"           xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"vat_number\"              other:searchable=\"false\"  desc=\"VAT number associated with an invoice.\"/>" +
"  <attr  name=\"StaffId\"             xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"staff_id\"                other:searchable=\"false\"  desc=\"Id for the staff member associated with an invoice.\"/>" +
"  <attr  name=\"LineAggregate\"       xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"lines_line\"              other:searchable=\"false\"  desc=\"An aggregate of lines associated with an invoice.  See the help for the Invoices table for more information on inserting and updating to this field.\"/>" +
"  " +
"      <input name=\"Rows@Next\"          desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"</rsb:info>" +
"  <rsb:set attr=\"tableName\" value =\"invoices\"/>" +
"  <rsb:set attr=\"itemName\" value=\"invoice\"/>" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoSelect\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"POST\">" +
"    <rsb:call op=\"freshbooksadoInsert\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
" <rsb:script method=\"MERGE\">" +
"    <rsb:call op=\"freshbooksadoUpdate\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"    <rsb:script method=\"DELETE\">" +
"    <rsb:call op=\"freshbooksadoDelete\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// Items table, with 7 columns and all four verb blocks. ItemId is the key, and Folder is the only
// other read-only column. No column is flagged required. UnitCost, Quantity and Inventory are
// doubles; Name, Description and Folder are strings. The searchable columns are ItemId and Folder.
// UnitCost maps to the internal name unit_cost.
definitions.P("ITEMS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"Items\" " +
"   desc=\"A list of items stored in FreshBooks.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"ItemId\"       xs:type=\"string\"   readonly=\"true\"  key=\"true\"        other:internalname=\"item_id\"     other:searchable=\"true\"   desc=\"The unique identifier of an item.\"/>" +
"  <attr  name=\"Name\"         xs:type=\"string\"   readonly=\"false\"  required=\"false\"  other:internalname=\"name\"        other:searchable=\"false\"  desc=\"The name of an item.\"/>" +
"  <attr  name=\"Description\"  xs:type=\"string\"   readonly=\"false\"  required=\"false\"  other:internalname=\"description\" other:searchable=\"false\"  desc=\"The description of an item.\"/>" +
"  <attr  name=\"UnitCost\"     xs:type=\"double\"   readonly=\"false\"  required=\"false\"  other:internalname=\"unit_cost\"   other:searchable=\"false\"  desc=\"The unit cost of an item.\"/>" +
"  <attr  name=\"Quantity\"     xs:type=\"double\"   readonly=\"false\"  required=\"false\"  other:internalname=\"quantity\"    other:searchable=\"false\"  desc=\"The quantity of an item.\"/>" +
"  <attr  name=\"Folder\"       xs:type=\"string\"   readonly=\"true\"   required=\"false\"  other:internalname=\"folder\"      other:searchable=\"true\"   desc=\"The folder category for an item.\"/>" +
"  <attr  name=\"Inventory\"    xs:type=\"double\"   readonly=\"false\"  required=\"false\"  other:internalname=\"inventory\"   other:searchable=\"false\"  desc=\"Inventory value of an item.  Blank by default.\"/>" +
"  " +
"      <input name=\"Rows@Next\"         desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"</rsb:info>" +
"  <rsb:set attr=\"tableName\" value =\"items\"/>" +
"  <rsb:set attr=\"itemName\" value=\"item\"/>" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoSelect\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"POST\">" +
"    <rsb:call op=\"freshbooksadoInsert\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"MERGE\">" +
"    <rsb:call op=\"freshbooksadoUpdate\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"    <rsb:script method=\"DELETE\">" +
"    <rsb:call op=\"freshbooksadoDelete\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// Languages table: two read-only string columns, code and name, with no key and no searchable
// column. GET is the only verb block, calling freshbooksadoSelect. tableName is languages and
// itemName is language. Rows@Next is the only input.
definitions.P("LANGUAGES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"Languages\" " +
"   desc=\"A list of languages associated with a FreshBooks account.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"code\"         xs:type=\"string\"   readonly=\"true\"  required=\"false\"  other:internalname=\"code\"   other:searchable=\"false\"  desc=\"The code associated with a language.\"/>" +
"  <attr  name=\"name\"         xs:type=\"string\"   readonly=\"true\"  required=\"false\"  other:internalname=\"name\"   other:searchable=\"false\"  desc=\"The name of a language.\"/>" +
"  " +
"      <input name=\"Rows@Next\"         desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"</rsb:info>" +
"  <rsb:set attr=\"tableName\" value =\"languages\"/>" +
"  <rsb:set attr=\"itemName\" value=\"language\"/>" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoSelect\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// Payments table, with 11 columns and all four verb blocks. PaymentId is the key. Updated,
// ReferenceId and GatewayName are the other read-only columns, and none is flagged required. The
// searchable columns are PaymentId, InvoiceId, ClientId and Updated. ReferenceId maps to
// gateway_transaction_reference_id and GatewayName to gateway_transaction_gateway_name. Date and
// Updated are datetimes and Amount is a double.
definitions.P("PAYMENTS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"Payments\" " +
"   desc=\"A list of payments stored in FreshBooks. Staff members can access payments for clients assigned to them.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"PaymentId\"               xs:type=\"string\"     readonly=\"true\"   key=\"true\"        other:internalname=\"payment_id\"                          other:searchable=\"true\"   desc=\"The unique identifier of a payment.\"/>" +
"  <attr  name=\"InvoiceId\"               xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"invoice_id\"                          other:searchable=\"true\"   desc=\"The Id for an invoice associated with the payment.\"/>" +
"  <attr  name=\"Date\"                    xs:type=\"datetime\"     readonly=\"false\"  required=\"false\"  other:internalname=\"date\"                                other:searchable=\"false\"  desc=\"A time value associated with a payment.\"/>" +
"  <attr  name=\"Type\"                    xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"type\"                                other:searchable=\"false\"  desc=\"The type associated with a payment.\"/>" +
"  <attr  name=\"Notes\"                   xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"notes\"                               other:searchable=\"false\"  desc=\"A custom note for a payment.\"/>" +
"  <attr  name=\"ClientId\"                xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"client_id\"                           other:searchable=\"true\"   desc=\"The Id for a client associated with the payment.\"/>" +
"  <attr  name=\"CurrencyCode\"            xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"currency_code\"                       other:searchable=\"false\"  desc=\"The currency code for an item.\"/>" +
"  <attr  name=\"Updated\"                 xs:type=\"datetime\"     readonly=\"true\"   required=\"false\"  other:internalname=\"updated\"                             other:searchable=\"true\"   desc=\"A time value representing the last time the payment was updated.\"/>" +
"  <attr  name=\"ReferenceId\"             xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"gateway_transaction_reference_id\"    other:searchable=\"false\"  desc=\"Gateway transaction information associated with a payment.\"/>" +
"  <attr  name=\"GatewayName\"             xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"gateway_transaction_gateway_name\"    other:searchable=\"false\"  desc=\"Gateway transaction information associated with a payment.\"/>" +
"  <attr  name=\"Amount\"                  xs:type=\"double\"     readonly=\"false\"  required=\"false\"  other:internalname=\"amount\"                              other:searchable=\"false\"  desc=\"The amount associated with a payment.\"/>" +
"  " +
"      <input name=\"Rows@Next\"         desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"</rsb:info>" +
"  <rsb:set attr=\"tableName\" value =\"payments\"/>" +
"  <rsb:set attr=\"itemName\" value=\"payment\"/>" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoSelect\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"POST\">" +
"    <rsb:call op=\"freshbooksadoInsert\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"MERGE\">" +
"    <rsb:call op=\"freshbooksadoUpdate\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"    <rsb:script method=\"DELETE\">" +
"    <rsb:call op=\"freshbooksadoDelete\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// ProfitDetails report: income, expenses and profit as doubles, plus currency_code as a string,
// all read-only. This pair of profit reports is the only report group without a client_id input.
// Besides Rows@Next it takes only date_from and date_to as datetimes. The GET block calls
// freshbooksadoGetReport, with repeatelement set to /response/reports/report/.
definitions.P("PROFITDETAILS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"ProfitDetails\" " +
"   desc=\"A list of profit details associated with a FreshBooks account.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"income\"             xs:type=\"double\"     readonly=\"true\"  required=\"false\"       other:internalname=\"income\"             other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"expenses\"           xs:type=\"double\"     readonly=\"true\"  required=\"false\"       other:internalname=\"expenses\"           other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"profit\"             xs:type=\"double\"     readonly=\"true\"  required=\"false\"       other:internalname=\"profit\"             other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"currency_code\"      xs:type=\"string\"     readonly=\"true\"  required=\"false\"       other:internalname=\"currency_code\"      other:searchable=\"false\"  desc=\"\"/>" +
"  " +
"      <input name=\"Rows@Next\"   desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"    <input name=\"date_from\"    xs:type=\"datetime\"  desc=\"\"/>" +
"    <input name=\"date_to\"      xs:type=\"datetime\"  desc=\"\"/>" +
"</rsb:info>" +
""+
"  <rsb:set attr=\"tableName\" value =\"categories\"/>" +
"  <rsb:set attr=\"itemName\" value=\"category\"/>" +
"  <rsb:set attr=\"repeatelement\" value=\"/response/reports/report/\" />" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoGetReport\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// ProfitDetailsGroupByDate report. It has the ProfitDetails columns and date inputs, plus
// read-only string columns year and month, for 6 columns in all. Like ProfitDetails it declares no
// client_id input. The repeatelement and the single GET call to freshbooksadoGetReport are the
// same as in ProfitDetails.
definitions.P("PROFITDETAILSGROUPBYDATE.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"ProfitDetailsGroupByDate\" " +
"   desc=\"A list of profit details associated with a FreshBooks account.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"income\"             xs:type=\"double\"     readonly=\"true\"  required=\"false\"       other:internalname=\"income\"             other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"expenses\"           xs:type=\"double\"     readonly=\"true\"  required=\"false\"       other:internalname=\"expenses\"           other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"profit\"             xs:type=\"double\"     readonly=\"true\"  required=\"false\"       other:internalname=\"profit\"             other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"currency_code\"      xs:type=\"string\"     readonly=\"true\"  required=\"false\"       other:internalname=\"currency_code\"      other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"year\"               xs:type=\"string\"     readonly=\"true\"  required=\"false\"       other:internalname=\"year\"               other:searchable=\"false\"  desc=\"\"/>" +
"  <attr  name=\"month\"              xs:type=\"string\"     readonly=\"true\"  required=\"false\"       other:internalname=\"month\"              other:searchable=\"false\"  desc=\"\"/>" +
"  " +
"      <input name=\"Rows@Next\" desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"    <input name=\"date_from\"  xs:type=\"datetime\"  desc=\"\"/>" +
"    <input name=\"date_to\"    xs:type=\"datetime\"  desc=\"\"/>" +
"</rsb:info>" +
""+
"  <rsb:set attr=\"tableName\" value =\"categories\"/>" +
"  <rsb:set attr=\"itemName\" value=\"category\"/>" +
"  <rsb:set attr=\"repeatelement\" value=\"/response/reports/report/\" />" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoGetReport\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// Projects table, with 9 columns and all four verb blocks. ProjectId is the key and the only
// searchable column. Name and BillMethod are flagged required, and StaffAggregate is the only
// other read-only column. HourBudget maps to the internal name budget_hours, and BillMethod to
// bill_method. Rate and HourBudget are doubles; the rest are strings. tableName is projects and
// itemName is project.
definitions.P("PROJECTS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"Projects\" " +
"   desc=\"A list of projects associated with a FreshBooks account. Staff members can access all projects they're assigned to, but can only edit projects for which they are the Project Manager.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"ProjectId\"      xs:type=\"string\"    readonly=\"true\"   key=\"true\"        other:internalname=\"project_id\"    other:searchable=\"true\"    desc=\"The unique identifier for a project.\"/>" +
"  <attr  name=\"Name\"           xs:type=\"string\"    readonly=\"false\"  required=\"true\"   other:internalname=\"name\"          other:searchable=\"false\"   desc=\"The name associated with a project.\"/>" +
"  <attr  name=\"Description\"    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"description\"   other:searchable=\"false\"   desc=\"The description for a project.\"/>" +
"  <attr  name=\"Rate\"           xs:type=\"double\"    readonly=\"false\"  required=\"false\"  other:internalname=\"rate\"          other:searchable=\"false\"   desc=\"The rate associated with a project.\"/>" +
"  <attr  name=\"BillMethod\"     xs:type=\"string\"    readonly=\"false\"  required=\"true\"   other:internalname=\"bill_method\"   other:searchable=\"false\"   desc=\"The billing method associated with a project.\"/>" +
"  <attr  name=\"ClientId\"       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"client_id\"     other:searchable=\"false\"   desc=\"The Id for a client associated with a project.\"/>" +
"  <attr  name=\"HourBudget\"     xs:type=\"double\"    readonly=\"false\"  required=\"false\"  other:internalname=\"budget_hours\"  other:searchable=\"false\"   desc=\"The hour budget associated with a project.\"/>" +
"  <attr  name=\"TaskAggregate\"  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  other:internalname=\"rate\"          other:searchable=\"false\"   desc=\"An aggregate of tasks associated with a project. See the help file for the Projects table for more information.\"/>" +
"  <attr  name=\"StaffAggregate\"  xs:type=\"string\"   readonly=\"true\"   required=\"false\"  other:internalname=\"last_login\"    other:searchable=\"false\"   desc=\"An aggregate of staff associated with a project. See the help file for the Projects table for more information.\"/>" +
"  " +
"      <input name=\"Rows@Next\"         desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"</rsb:info>" +
"  <rsb:set attr=\"tableName\" value =\"projects\"/>" +
"  <rsb:set attr=\"itemName\" value=\"project\"/>" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoSelect\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"POST\">" +
"    <rsb:call op=\"freshbooksadoInsert\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"MERGE\">" +
"    <rsb:call op=\"freshbooksadoUpdate\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"    <rsb:script method=\"DELETE\">" +
"    <rsb:call op=\"freshbooksadoDelete\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// Recurring table, with 37 columns, every one marked readonly="true", and RecurringId as the key.
// It has 14 searchable columns, more than any other script. They are the key, Frequency,
// Occurrences, Stopped, ClientId, StaffId, Status, Date, Folder and the five Autobill* columns.
// Occurrences is an int, and Stopped, SendSnailMail and SendEmail are booleans. Amount and
// Discount are doubles, and Date is a datetime. tableName is recurrings and itemName is recurring.
// LineAggregate maps to lines.
definitions.P("RECURRING.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"Recurring\" " +
"   desc=\"A list of recurring profile summaries.  Staff members can acces recurring profiles for clients they are assigned to.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"RecurringId\"                 xs:type=\"string\"     readonly=\"true\"   key=\"true\"        other:internalname=\"invoice_id\"                      other:searchable=\"true\"   desc=\"The unique identifier of a recurring profile.\"/>" +
"  <attr  name=\"Frequency\"                   xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"frequency\"                       other:searchable=\"true\"   desc=\"The frequency of a recurring profile.\"/>" +
"  <attr  name=\"Occurrences\"                 xs:type=\"int\"     readonly=\"true\"   required=\"false\"  other:internalname=\"occurrences\"                     other:searchable=\"true\"   desc=\"The number of occurrences of a recurring profile.\"/>" +
"  <attr  name=\"Stopped\"                     xs:type=\"boolean\"     readonly=\"true\"   required=\"false\"  other:internalname=\"stopped\"                         other:searchable=\"true\"   desc=\"A value indicating whether or not a recurring profile is stopped.\"/>" +
"  <attr  name=\"ClientId\"                    xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"client_id\"                       other:searchable=\"true\"   desc=\"The Id of a client associated with a recurring profile.\"/>" +
"  <attr  name=\"ContactAggregate\"            xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"contacts\"                        other:searchable=\"false\"  desc=\"An aggregate containing contact information associated with a recurring invoice.  See the help file for the Recurring table for more information on inserting and updating to this field.\"/>" +
"  <attr  name=\"StaffId\"                     xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"staff_id\"                        other:searchable=\"true\"   desc=\"The Id of a staff member associated with a recurring profile.\"/>" +
"  <attr  name=\"Organization\"                xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"organization\"                    other:searchable=\"false\"  desc=\"The name of the organization attached to a recurring profile.\"/>" +
"  <attr  name=\"FirstName\"                   xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"first_name\"                      other:searchable=\"false\"  desc=\"The first name attached to a recurring profile.\"/>" +
"  <attr  name=\"LastName\"                    xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"last_name\"                       other:searchable=\"false\"  desc=\"The last name attached to a recurring profile.\"/>" +
"  <attr  name=\"PrimaryStreet1\"              xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"p_street1\"                       other:searchable=\"false\"  desc=\"The first line of a primary street address for a recurring profile.\"/>" +
"  <attr  name=\"PrimaryStreet2\"              xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"p_street2\"                       other:searchable=\"false\"  desc=\"The second line of a primary street address for a recurring profile.\"/>" +
"  <attr  name=\"PrimaryCity\"                 xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"p_city\"                         other:searchable=\"false\"  desc=\"The primary city for a recurring profile.\"/>" +
"  <attr  name=\"PrimaryState\"                xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"p_state\"                        other:searchable=\"false\"  desc=\"The primary state or province for a recurring profile.\"/>" +
"  <attr  name=\"PrimaryCountry\"              xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"p_country\"                      other:searchable=\"false\"  desc=\"The primary country for a recurring profile.\"/>" +
"  <attr  name=\"PrimaryCode\"                 xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"p_code\"                         other:searchable=\"false\"  desc=\"The primary Postal/ZIP code for a recurring profile.\"/>" +
"  <attr  name=\"VatName\"                     xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"vat_name\"                       other:searchable=\"false\"  desc=\"VAT name associated with a recurring profile.\"/>" +
"  <attr  name=\"VatNumber\"                   xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"vat_number\"                     other:searchable=\"false\"  desc=\"VAT number associated with a recurring profile.\"/>" +
"  <attr  name=\"PONumber\"                    xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"po_number\"                      other:searchable=\"false\"  desc=\"The purchase order number associated with a profile.\"/>" +
"  <attr  name=\"Status\"                      xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"status\"                         other:searchable=\"true\"   desc=\"This field accepts one of the following values: sent, viewed, or draft. Defaults to draft.\"/>" +
"  <attr  name=\"Amount\"                      xs:type=\"double\"     readonly=\"true\"   required=\"false\"  other:internalname=\"amount\"                         other:searchable=\"false\"  desc=\"Total invoice amount, taxes included.\"/>" +
"  <attr  name=\"CurrencyCode\"                xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"currency_code\"                  other:searchable=\"false\"  desc=\"The currency code used for a recurring profile.\"/>" +
"  <attr  name=\"Language\"                    xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"language\"                       other:searchable=\"false\"  desc=\"The language used for a recurring profile.\"/>" +
"  <attr  name=\"Date\"                        xs:type=\"datetime\"     readonly=\"true\"   required=\"false\"  other:internalname=\"date\"                           other:searchable=\"true\"   desc=\"The date associated with a recurring profile.\"/>" +
"  <attr  name=\"Notes\"                       xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"notes\"                          other:searchable=\"false\"  desc=\"A custom note for a recurring profile.\"/>" +
"  <attr  name=\"Terms\"                       xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"terms\"                          other:searchable=\"false\"  desc=\"The terms for a recurring profile.\"/>" +
"  <attr  name=\"Discount\"                    xs:type=\"double\"     readonly=\"true\"   required=\"false\"  other:internalname=\"discount\"                       other:searchable=\"false\"  desc=\"Discount applied to a recurring profile.\"/>" +
"  <attr  name=\"ReturnUri\"                   xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"return_uri\"                     other:searchable=\"false\"  desc=\"Return URI for a recurring profile.\"/>" +
"  <attr  name=\"SendSnailMail\"                xs:type=\"boolean\"     readonly=\"true\"   required=\"false\"  other:internalname=\"send_snail_mail\"               other:searchable=\"false\"  desc=\"A value indicating if sending by snail mail is enabled.\"/>" +
"  <attr  name=\"SendEmail\"                   xs:type=\"boolean\"     readonly=\"true\"   required=\"false\"  other:internalname=\"SendEmail\"                      other:searchable=\"false\"  desc=\"A value indicating if sending by email is enabled. \"/>" +
"  <attr  name=\"Folder\"                      xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"folder\"                         other:searchable=\"true\"   desc=\"Folder associated with a recurring profile.\"/>" +
"  <attr  name=\"AutobillGatewayName\"         xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"autobill_gateway_name\"          other:searchable=\"true\"   desc=\"Gateway name used by a recurring profile.\"/>" +
"  <attr  name=\"AutobillCardNumber\"          xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"autobill_card_number\"           other:searchable=\"true\"   desc=\"Card number used by a recurring profile.\"/>" +
"  <attr  name=\"AutobillCardName\"            xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"autobill_card_name\"             other:searchable=\"true\"   desc=\"Name on a card used by a recurring profile.\"/>" +
"  <attr  name=\"AutobillCardExpirationMonth\" xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"autobill_card_expiration_month\" other:searchable=\"true\"   desc=\"Expiration month on a card used by a recurring profile.\"/>" +
"  <attr  name=\"AutobillCardExpirationYear\"  xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"autobill_card_expiration_year\"  other:searchable=\"true\"   desc=\"Expiration year on a card used by a recurring profile.\"/>" +
"  <attr  name=\"LineAggregate\"               xs:type=\"string\"     readonly=\"true\"   required=\"false\"  other:internalname=\"lines\"                          other:searchable=\"false\"  desc=\"An aggregate of lines associated with a recurring invoice.  See the help for the Recurring table for more information on inserting and updating to this field.\"/>" +
"  " +
"      <input name=\"Rows@Next\"         desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"</rsb:info>" +
"  <rsb:set attr=\"tableName\" value =\"recurrings\"/>" +
"  <rsb:set attr=\"itemName\" value=\"recurring\"/>" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoSelect\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"POST\">" +
"    <rsb:call op=\"freshbooksadoInsert\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
" <rsb:script method=\"MERGE\">" +
"    <rsb:call op=\"freshbooksadoUpdate\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"    <rsb:script method=\"DELETE\">" +
"    <rsb:call op=\"freshbooksadoDelete\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// Staff table, with 17 columns, all read-only. StaffId is the key and the only searchable column.
// The script has GET, MERGE and DELETE blocks but no POST. Like Contractors, its GET block sets
// RepeatElement before calling freshbooksadoSelect, here to /response/staff_members/member.
// tableName is staff_members and itemName is staff. SingupDate, mapped to singup_date, is the only
// datetime column, and Rate is a double. NumberOfLogins and LastLogin are strings.
definitions.P("STAFF.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"Staff\" " +
"   desc=\"A list of staff associated with a FreshBooks account.  Staff members can only access their own information.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"StaffId\"        xs:type=\"string\"     readonly=\"true\"  key=\"true\"        other:internalname=\"staff_id\"         other:searchable=\"true\"   desc=\"The unique identifier for a staff member.\"/>" +
"  <attr  name=\"Username\"       xs:type=\"string\"     readonly=\"true\"  required=\"false\"  other:internalname=\"username\"         other:searchable=\"false\"  desc=\"The user name associated with a staff member.\"/>" +
"  <attr  name=\"FirstName\"      xs:type=\"string\"     readonly=\"true\"  required=\"false\"  other:internalname=\"first_name\"       other:searchable=\"false\"  desc=\"The first name of a staff member.\"/>" +
"  <attr  name=\"LastName\"       xs:type=\"string\"     readonly=\"true\"  required=\"false\"  other:internalname=\"last_name\"        other:searchable=\"false\"  desc=\"The last name of a staff member.\"/>" +
"  <attr  name=\"Email\"          xs:type=\"string\"     readonly=\"true\"  required=\"false\"  other:internalname=\"email\"            other:searchable=\"false\"  desc=\"The email address of a staff member.\"/>" +
"  <attr  name=\"BusinessPhone\"  xs:type=\"string\"     readonly=\"true\"  required=\"false\"  other:internalname=\"business_phone\"   other:searchable=\"false\"  desc=\"The business phone number associated with a staff member.\"/>" +
"  <attr  name=\"MobilePhone\"    xs:type=\"string\"     readonly=\"true\"  required=\"false\"  other:internalname=\"mobile_phone\"     other:searchable=\"false\"  desc=\"The mobile phone number associated with a staff member.\"/>" +
"  <attr  name=\"Rate\"           xs:type=\"double\"     readonly=\"true\"  required=\"false\"  other:internalname=\"rate\"             other:searchable=\"false\"  desc=\"The billing rate associated with a staff member.\"/>" +
"  <attr  name=\"LastLogin\"      xs:type=\"string\"     readonly=\"true\"  required=\"false\"  other:internalname=\"last_login\"       other:searchable=\"false\"  desc=\"The last login date associated with a staff member.\"/>" +
"  <attr  name=\"NumberOfLogins\" xs:type=\"string\"     readonly=\"true\"  required=\"false\"  other:internalname=\"number_of_logins\" other:searchable=\"false\"  desc=\"The number of logins associated with a staff member.\"/>" +
"  <attr  name=\"SingupDate\"     xs:type=\"datetime\"     readonly=\"true\"  required=\"false\"  other:internalname=\"singup_date\"      other:searchable=\"false\"  desc=\"The sign-up date associated with a staff member.\"/>" +
"  <attr  name=\"Street1\"        xs:type=\"string\"     readonly=\"true\"  required=\"false\"  other:internalname=\"street1\"          other:searchable=\"false\"  desc=\"The first street line associated with a staff member.\"/>" +
"  <attr  name=\"Street2\"        xs:type=\"string\"     readonly=\"true\"  required=\"false\"  other:internalname=\"street2\"          other:searchable=\"false\"  desc=\"The second street line associated with a staff member.\"/>" +
"  <attr  name=\"City\"           xs:type=\"string\"     readonly=\"true\"  required=\"false\"  other:internalname=\"city\"             other:searchable=\"false\"  desc=\"The city associated with a staff member.\"/>" +
"  <attr  name=\"State\"          xs:type=\"string\"     readonly=\"true\"  required=\"false\"  other:internalname=\"state\"            other:searchable=\"false\"  desc=\"The state associated with a staff member.\"/>" +
"  <attr  name=\"Country\"        xs:type=\"string\"     readonly=\"true\"  required=\"false\"  other:internalname=\"country\"          other:searchable=\"false\"  desc=\"The country associated with a staff member.\"/>" +
"  <attr  name=\"Code\"           xs:type=\"string\"     readonly=\"true\"  required=\"false\"  other:internalname=\"code\"             other:searchable=\"false\"  desc=\"The code associated with a staff member.\"/>" +
"  " +
"      <input name=\"Rows@Next\"         desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"</rsb:info>" +
"  <rsb:set attr=\"tableName\" value =\"staff_members\"/>" +
"  <rsb:set attr=\"itemName\" value=\"staff\"/>" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:set attr=\"RepeatElement\" value=\"/response/staff_members/member\"/>"+
"    <rsb:call op=\"freshbooksadoSelect\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"MERGE\">" +
"    <rsb:call op=\"freshbooksadoUpdate\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"    <rsb:script method=\"DELETE\">" +
"    <rsb:call op=\"freshbooksadoDelete\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// Connection-test script, shaped differently from the tables. It has no columns, no inputs and no
// verb blocks, and its info uses a description attribute instead of desc. It makes one top-level
// rsb:call to freshbooksadoTestConnection, with no output attribute and nothing pushed.
definitions.P("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">"+
"  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\">" +
" </rsb:info>" +
 "" +
"  <rsb:call op=\"freshbooksadoTestConnection\"/>" +
"</rsb:script>");
// Tasks table, with 6 columns and all four verb blocks. TaskId is the key, and ProjectId is the
// other read-only column; these two are the searchable ones. Name is the only required column.
// Billable is a boolean and Rate a double. tableName is tasks and itemName is task.
definitions.P("TASKS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"Tasks\" " +
"   desc=\"A list of tasks associated with a FreshBooks account. Staff members can only use the ProjectId field for projects they're assigned to.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"TaskId\"       xs:type=\"string\"   readonly=\"true\"  key=\"true\"        other:internalname=\"task_id\"      other:searchable=\"true\"   desc=\"The unique identifier for a task.\"/>" +
"  <attr  name=\"ProjectId\"    xs:type=\"string\"   readonly=\"true\"  required=\"false\"  other:internalname=\"project_id\"   other:searchable=\"true\"   desc=\"The Id for a project associated with a task.\"/>" +
"  <attr  name=\"Name\"         xs:type=\"string\"   readonly=\"false\"  required=\"true\"   other:internalname=\"name\"         other:searchable=\"false\"  desc=\"The name of a task.\"/>" +
"  <attr  name=\"Description\"  xs:type=\"string\"   readonly=\"false\"  required=\"false\"  other:internalname=\"description\"  other:searchable=\"false\"  desc=\"The description of a task.\"/>" +
"  <attr  name=\"Billable\"     xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  other:internalname=\"billable\"     other:searchable=\"false\"  desc=\"The billable status of a task, denoted by 1 or 0.\"/>" +
"  <attr  name=\"Rate\"         xs:type=\"double\"   readonly=\"false\"  required=\"false\"  other:internalname=\"rate\"         other:searchable=\"false\"  desc=\"The rate associated with a task.\"/>" +
"  " +
"          <input name=\"Rows@Next\"         desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"</rsb:info>" +
"  <rsb:set attr=\"tableName\" value =\"tasks\"/>" +
"  <rsb:set attr=\"itemName\" value=\"task\"/>" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoSelect\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"POST\">" +
"    <rsb:call op=\"freshbooksadoInsert\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"MERGE\">" +
"    <rsb:call op=\"freshbooksadoUpdate\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"    <rsb:script method=\"DELETE\">" +
"    <rsb:call op=\"freshbooksadoDelete\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// Tasks table, with 6 columns and all four verb blocks. TaskId is the key, and ProjectId is the
// other read-only column; these two are the searchable ones. Name is the only required column.
// Billable is a boolean and Rate a double. tableName is tasks and itemName is task.
definitions.P("TAXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"Taxes\" " +
"   desc=\"A list of taxes associated with a FreshBooks account.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"TaxId\"      xs:type=\"string\"   readonly=\"true\"  key=\"true\"        other:internalname=\"tax_id\"   other:searchable=\"true\"   desc=\"The unique identifier for a tax.\"/>" +
"  <attr  name=\"Name\"       xs:type=\"string\"   readonly=\"false\"  required=\"true\"   other:internalname=\"name\"     other:searchable=\"false\"  desc=\"The name of a tax.\"/>" +
"  <attr  name=\"Rate\"       xs:type=\"double\"   readonly=\"false\"  required=\"false\"  other:internalname=\"rate\"     other:searchable=\"false\"  desc=\"The rate associated with a tax.\"/>" +
"  <attr  name=\"Number\"     xs:type=\"string\"   readonly=\"false\"  required=\"false\"  other:internalname=\"number\"   other:searchable=\"false\"  desc=\"The number associated with a tax.\"/>" +
"  <attr  name=\"Compound\"   xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  other:internalname=\"compound\" other:searchable=\"true\"   desc=\"A value to determine whether or not a tax is a compound tax.\"/>" +
"  " +
"      <input name=\"Rows@Next\"         desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"</rsb:info>" +
"  <rsb:set attr=\"tableName\" value =\"taxes\"/>" +
"  <rsb:set attr=\"itemName\" value=\"tax\"/>" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoSelect\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"POST\">" +
"    <rsb:call op=\"freshbooksadoInsert\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"MERGE\">" +
"    <rsb:call op=\"freshbooksadoUpdate\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"    <rsb:script method=\"DELETE\">" +
"    <rsb:call op=\"freshbooksadoDelete\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// TimeEntries table, with 8 columns and all four verb blocks. TimeEntryId is the key and the only
// searchable column. The boolean Billed is the other read-only column. ProjectId and TaskId are
// flagged required, while StaffId is not. Hours is a double and Date a datetime. tableName is
// time_entries and itemName is time_entry.
definitions.P("TIMEENTRIES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">" +
"  <rsb:info title=\"TimeEntries\" " +
"   desc=\"A list of time entries associated with a FreshBooks account. Staff can only create new time entries for projects they are assigned to.\">" +
"  " +
"  <!-- Column definitions -->" +
"  <attr  name=\"TimeEntryId\"  xs:type=\"string\"     readonly=\"true\"   key=\"true\"        other:internalname=\"time_entry_id\"  other:searchable=\"true\"   desc=\"The unique identifier for a time entry.\"/>" +
"  <attr  name=\"StaffId\"      xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"staff_id\"       other:searchable=\"false\"  desc=\"The Id for a staff member associated with a time entry. If not specified, will default to the current staff's Id.\"/>" +
"  <attr  name=\"ProjectId\"    xs:type=\"string\"     readonly=\"false\"  required=\"true\"   other:internalname=\"project_id\"     other:searchable=\"false\"  desc=\"The Id for a project associated with a time entry.\"/>" +
"  <attr  name=\"TaskId\"       xs:type=\"string\"     readonly=\"false\"  required=\"true\"   other:internalname=\"task_id\"        other:searchable=\"false\"  desc=\"The Id for a task associated with a time entry.\"/>" +
"  <attr  name=\"Hours\"        xs:type=\"double\"     readonly=\"false\"  required=\"false\"  other:internalname=\"hours\"          other:searchable=\"false\"  desc=\"The number of hours listed for a time entry.\"/>" +
"  <attr  name=\"Date\"         xs:type=\"datetime\"     readonly=\"false\"  required=\"false\"  other:internalname=\"date\"           other:searchable=\"false\"  desc=\"The date associated for a time entry.\"/>" +
"  <attr  name=\"Notes\"        xs:type=\"string\"     readonly=\"false\"  required=\"false\"  other:internalname=\"notes\"          other:searchable=\"false\"  desc=\"A custom note for a time entry.\"/>" +
"  <attr  name=\"Billed\"       xs:type=\"boolean\"     readonly=\"true\"   required=\"false\"  other:internalname=\"billed\"         other:searchable=\"false\"  desc=\"The billed status of a time entry.\"/>" +
"  " +
"      <input name=\"Rows@Next\"         desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
"</rsb:info>" +
"  <rsb:set attr=\"tableName\" value =\"time_entries\"/>" +
"  <rsb:set attr=\"itemName\" value=\"time_entry\"/>" +
"  " +
"  <rsb:script method=\"GET\">" +
"    <rsb:call op=\"freshbooksadoSelect\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"POST\">" +
"    <rsb:call op=\"freshbooksadoInsert\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  <rsb:script method=\"MERGE\">" +
"    <rsb:call op=\"freshbooksadoUpdate\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"    <rsb:script method=\"DELETE\">" +
"    <rsb:call op=\"freshbooksadoDelete\" output=\"toout\">" +
"      <rsb:push item=\"toout\"/>" +
"    </rsb:call>" +
"  </rsb:script>" +
"  </rsb:script>");
// First of the two .RSB operation scripts, which declare inputs and outputs instead of columns.
// Its inputs are AuthMode, limited to APP or WEB with APP as the default and marked required, plus
// AuthToken, AuthKey and Verifier. Its outputs are OAuthAccessToken, OAuthAccessTokenSecret and
// ExpiresIn. It sets Operation to oauthGetAccessToken, calls freshbooksadoOAuth and pushes the
// toout item. Its AuthToken and AuthKey inputs are described as values returned by
// GetOAuthAuthorizationURL, so that script comes first in the sequence.
definitions.P("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
"<rsb:info title=\"Get OAuth Access Token\" description=\"Obtains the OAuth access token to be used for authentication with FreshBooks.\">" +
"  <input name=\"AuthMode\"                 desc=\"The authentication mode to use.\" values=\"APP,WEB\" default=\"APP\" required=\"true\"/>" +
"  <input name=\"AuthToken\"                desc=\"The request token returned by GetOAuthAuthorizationURL.\"/>" +
"  <input name=\"AuthKey\"                  desc=\"The request token secret returned by GetOAuthAuthorizationURL.\"/>" +
"  <input name=\"Verifier\"                 desc=\"The verifier token returned in the response from the FreshBooks OAuth endpoint when GetOAuthAuthorizationURL is called.\"/>" +
"" +
"  <output name=\"OAuthAccessToken\"        desc='The authentication token returned from FreshBooks. This can be used in subsequent calls to other operations for this particular service.'/>" +
"  <output name=\"OAuthAccessTokenSecret\"  desc='The authentication token secret returned from FreshBooks This can be used in subsequent calls to other operations for this particular service.'/>" +
"  <output name=\"ExpiresIn\"               desc='The remaining lifetime on the access token.'/> " +
"" +
"</rsb:info>" +
"  <rsb:set attr=\"Operation\" value=\"oauthGetAccessToken\" />" +
"<rsb:call op=\"freshbooksadoOAuth\" out=\"toout\">" +
"  <rsb:push item=\"toout\" />" +
"</rsb:call>\t" +
"</rsb:script>");
// Authorization-URL operation. It takes CallbackURL and declares the outputs URL, AuthToken and
// AuthKey; the last two are described as inputs to GetOAuthAccessToken. It makes the same
// freshbooksadoOAuth call as that script. In the text, the two calls differ only in the Operation
// value set beforehand, here oauthGetUserAuthorizationURL.
definitions.P("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
"<rsb:info title=\"GetOAuthAuthorizationURL\" description=\"Obtains the OAuth authorization URL for authentication with FreshBooks.\">" +
"  <input name=\"CallbackURL\" desc=\"The URL that FreshBooks will return to after the user has authorized your app.\"/>" +
"  <output name=\"URL\" desc=\"The URL to be entered into a Web browser to obtain the verifier token and authorize your FreshBooks app.\"/>" +
"  <output name=\"AuthToken\" desc=\"A token used as input for the GetOAuthAccessToken stored procedure to verify the request and get the OAuth Access Token.\"/>" +
"  <output name=\"AuthKey\" desc=\"A key used as input for the GetOAuthAccessToken stored procedure to verify the request and get the OAuth Access Token.\"/>" +
"        " +
"" +
"</rsb:info>" +
"  <rsb:set attr=\"Operation\" value=\"oauthGetUserAuthorizationURL\" />" +
"<rsb:call op=\"freshbooksadoOAuth\" out=\"toout\">" +
"  <rsb:push item=\"toout\" />" +
"</rsb:call>\t" +
"</rsb:script>");
}
/// <summary>
/// Returns the XML text stored under a script name, or null. Trace: "Taxes.rsd" becomes
/// "TAXES.RSD", which the FreshBooks set holds, so its XML comes back. "taxes" becomes "TAXES",
/// which matches no key because every key carries its extension, so the result stays null. On an
/// instance from an unknown set name the map is empty, and every call returns null. ContainsEntry
/// answers through this method, so its rules hold there too.
/// </summary>
public string GetEntry(string name) {
// Stays null on every path that does not reach the read below: a null or empty name, or a key not
// in the map.
string result = null;
// Null and empty names are turned away before upper-casing, so ToUpperInvariant never runs on
// null. A name of spaces only is not turned away; it upper-cases to itself, matches no key and
// yields null.
if (!string.IsNullOrEmpty(name)) {
// Every stored key is written in upper case, so uppercasing the argument is what makes
// "clients.rsd" and "CLIENTS.RSD" find the same entry. Invariant upper-casing keeps a name with an
// "i" matching under a culture that uppercases "i" to a dotted capital.
string key = name.ToUpperInvariant();
// The ContainsKey check guards the read, so an absent key leaves result at null instead of asking
// scripts.r for a key that is not there.
if (scripts.ContainsKey(key)) {
result = scripts.r(key);
}
}
return result;
}
/// <summary>
/// Reports whether GetEntry finds text for the name, so it shares every rule there. Null or empty
/// names give false, letter case is ignored through upper-casing, and a registry from an unknown
/// set gives false for every name. It fetches the script text to answer, rather than asking the map
/// directly.
/// </summary>
public bool ContainsEntry(string name) {
return GetEntry(name) != null;
}
/// <summary>
/// Copies the current map's keys into a new array, in the order the enumerator from scripts.l()
/// yields them; the code sets no sort order. For the FreshBooks set the names come back in upper
/// case, such as "CLIENTS.RSD" and "GETOAUTHACCESSTOKEN.RSB". A caller can pass any of them back to
/// GetEntry unchanged.
/// </summary>
public string[] GetKeys() {
KeyEnumerator keys = scripts.l();
// The array length comes from scripts.r(), taken before the loop starts. If the enumeration
// produced more items than that length, the write below would throw IndexOutOfRangeException. If
// it produced fewer, the remaining slots would stay null.
string[] result = new string[scripts.r()];
// Next free slot in result; the write uses it and then increments it, so the first key lands at 0
// and the second at 1.
int index = 0;
// The loop continues while keys.IN() returns true, and each pass stores one value from keys.Im().
while (keys.IN()) {
// Each item is cast to string, which would throw InvalidCastException for any non-string item.
// Every key passed to definitions.P in the static constructor is a string literal.
result[index++] = (string)keys.Im();
}
return result;
}
/// <summary>
/// Shortcut for the only set the static constructor creates. It passes the mixed-case name
/// "FreshBooks", which GetInstance upper-cases to match the key registered there. Each call still
/// builds a new ScriptRegistry rather than returning a stored one.
/// </summary>
public static ScriptRegistry GetDefault() {
return GetInstance("FreshBooks");
}
/// <summary>
/// Factory for registries. It upper-cases the set name with the same culture-sensitive ToUpper the
/// static constructor used, creates a new instance, and installs the stored set's map when the key
/// exists. Any other name, such as "Other", still returns a usable registry holding an empty map,
/// so lookups on it simply find nothing. A null name throws NullReferenceException from ToUpper
/// before any instance is created.
/// </summary>
public static ScriptRegistry GetInstance(string name) {
string key = name.ToUpper();
// A new object on every call, so two calls with the same set name return two distinct instances,
// and reference comparison between them is false.
ScriptRegistry registry = new ScriptRegistry();
// When the set name is unknown, this check leaves the field initializer's empty map in place, and
// scriptSets.r is never asked for a missing key.
if (scriptSets.ContainsKey(key)) {
registry.scripts = scriptSets.r(key);
}
return registry;
}

}
}
