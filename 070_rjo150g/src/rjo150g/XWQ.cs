/*
 * Runs LDAP read, insert, modify, rename and delete requests for a table-style interface, and
 * turns directory entries into rows. XWu.Execute reads the action and the query or update
 * description from the language service, loads each column's data format and encoding, and fills
 * the input with DN, filter, attribute and modification entries. It then picks an operation object
 * and runs it through the context, passing itself along. xL reshapes an entry row, expanding
 * multi-valued row-split columns into one row per value combination. Referral URLs gathered from
 * entries are kept in the referrals list and followed by calling Execute again with rows@next
 * while a pending one remains.
 */
using System;
using System.ServiceProcess;
using System.Net.Sockets;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using System.Management;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace rjo150g {
    /// <summary>
    /// Prepares a base-object lookup of a single entry and reports each of its attribute values as
    /// a separate name/value row.
    /// </summary>
    internal class XWQ : XWC {

        /// <summary>
        /// The dn comes from BaseDN when dn is not given, and otherwise from dn itself; either way
        /// it is passed through XWv.I together with Server. The filter falls back to
        /// "objectClass=*", and the scope is always forced to BASEOBJECT, so only the named entry
        /// is read.
        /// </summary>
        protected internal override void pu(Xaa input) {
bool noDn = Xor.Xk(input.Qh("dn"));
if (noDn) {
string baseDn = Xor.AW(input.Qh("BaseDN"), "");
baseDn = XWv.I(baseDn, input.Qh("Server"));
input.Wk("dn", baseDn);
} else {
string dn = Xor.AW(input.Qh("dn"), "");
dn = XWv.I(dn, input.Qh("Server"));
input.Wk("dn", dn);
}
bool noFilter = Xor.Xk(input.Qh("filter"));
if (noFilter) {
input.Wk("filter", "objectClass=*");
}
input.Wk("Scope", "BASEOBJECT");
        }

        protected internal override void pG(Xaa item) {
string prefix = "ldap:";
// All values are gathered before any output is written. Each inner list holds the values of the
// attribute at the same index in attributes.
string[] attributes = item.QN(prefix + "*");
XmT<XmT<string>> values = new XmT<XmT<string>>();
for (int attribute = 0; attribute < attributes.Length; attribute++) {
XmT<string> attributeValues = new XmT<string>();
for (int value = 0; value < item.QB(attributes[attribute]); value++) {
attributeValues.Add(item.WJ(attributes[attribute], value));
}
values.Add(attributeValues);
}
d.iY().QF("*");
for (int attribute = 0; attribute < attributes.Length; attribute++) {
for (int value = 0; value < values.d(attribute).C(); value++) {
// The "ldap:" prefix is cut from the attribute name. For example, "ldap:mail" with two values
// yields two rows, each with AttributeName# "mail".
d.Do("AttributeName#", attributes[attribute].Substring(prefix.Length));
d.Do("AttributeValue#", values.d(attribute).d(value));
d.iW();
}
}
        }

    }
    /// <summary>
    /// Entry point for LDAP actions. Its fields hold per-table column formats, encodings and the
    /// referral list, which all persist across the recursive Execute calls used to follow
    /// referrals.
    /// </summary>
    internal class XWu : Bl, Tm {

        /// <summary>
        /// Set in xe before Execute runs, because every helper below reaches the language service
        /// and new rows through it.
        /// </summary>
        protected internal XHy engine = null;

        /// <summary>
        /// Separator for splitting multi-value input in AddModifications; it defaults to ";" in
        /// Execute.
        /// </summary>
        protected internal string delimiter;

        public string Dc() {
Xra info = new Xra();
info.pW("<rsb:info                     desc='Performs the desired procedure, after first setting up the connection.'>");
info.pW("<input name='*'               desc='Inputs may vary for various operations.' />");
info.pW("<output name='id'             desc='Id of the returned entity.' />");
info.pW("<output name='*'              desc='Entities may be returned with many values.' />");
info.pW("</rsb:info>");
string result = info.ToString();
return result;
        }

        /// <summary>
        /// Stores the context first, then merges context.ie() into the fresh input before
        /// executing.
        /// </summary>
        public void xe(XHy context) {
engine = context;
Xaa input = context.iD();
input.QV(context.ie());
Execute(context, input);
        }

        protected internal void Execute(XHy context, Xaa input) {
bool check;
Bl operation = null;
string action;
string dn = "";
string server = "";
XWo.a(context, input);
// Read before the rows@next branch, which depends on it.
followReferrals = Xor.Ak(input.Qh("FollowReferrals"), false);
action = input.Qh("action");
// Rebuilds rowSplitColumns, columnSplitPrefixes and delimitedColumns from the table's column
// metadata on every call, including recursive ones.
LoadColumnFormats(input);
delimiter = Xor.AW(input.Qh("delimiter"), ";");
string next = input.Qh("rows@next");
check = !Xor.Xk(next);
// A nonempty rows@next means this call continues from a referral. When following is off, the
// referral is only written to the connection log file, if one is set, and nothing is executed.
if (check) {
check = followReferrals;
if (!check) {
Xyi connectionService = (Xyi)context.iN("language.service");
Xaa connection = connectionService.iW("_connection");
string connectionLog = connection.Qh("logfile");
check = !Xor.Xk(connectionLog);
if (check) {
XFn.T(connectionLog).C(1, Xor.At("The LDAP server returned the following referral. To follow referrals automatically, set FollowRedirects=TRUE in the connection string. REF: {0}", new string[] {
nextReferral}));
}
return;
}

// Looks up the referral being continued in the list so its state can be updated with C(true)
// before it is parsed.
LdapReferral current = new LdapReferral(nextReferral);
int currentIndex = referrals.IndexOf(current);
check = currentIndex >= 0;
if (check) {
referrals.d(currentIndex).C(true);
}
int start = 0;
int end = 0;
check = next.Contains("ldap://");
if (check) {
start = next.IndexOf("ldap://") + 7;
} else {
check = next.Contains("ldaps://");
if (check) {
start = next.IndexOf("ldaps://") + 8;
} else {
throw XWe.y("LDAP ADO Exception", "The LDAP referral could not be followed.", new object[0]);
}
}
next = Xry.a(next, start);
int colon = next.IndexOf(":");
int slash = next.IndexOf("/");
int space = next.IndexOf(" ");
// The server ends at the first ':', else at the first '/', else at the first ' ', else at the end
// of the text. The port runs from just after ':' up to '/' or ' ', and the base DN runs from just
// after '/' up to ' ' or the end.
check = colon >= 0;
if (check) {
end = colon;
} else {
check = slash >= 0;
if (check) {
end = next.IndexOf("/");
} else {
check = space >= 0;
if (check) {
end = space;
} else {
end = next.Length;
}
}
}
input.Wk("server", Xry.P(next, 0, end).Trim());
check = colon >= 0;
if (check) {
check = slash >= 0;
if (check) {
input.Wk("port", Xry.P(next, colon + 1, slash).Trim());
} else {
check = space >= 0;
if (check) {
input.Wk("port", Xry.P(next, colon + 1, space).Trim());
} else {
input.Wk("port", Xry.a(next, colon + 1).Trim());
}
}
}
check = slash >= 0;
if (check) {
check = space >= 0;
if (check) {
input.Wk("basedn", Xry.P(next, slash + 1, space).Trim());
} else {
input.Wk("basedn", Xry.a(next, slash + 1).Trim());
}
}
}
// Every character of the server must pass one of the two Xor checks or be '.' or '-'. Anything
// else throws, naming the server.
check = !Xor.Xk(input.Qh("server"));
if (check) {
server = input.Qh("server");
for (int position = 0; position < server.Length; position++) {
char character = server[position];
check = (Xor.XU(character) || Xor.XW(character.ToString())) || (character == '.') || (character == '-');
if (!check) {
throw XWe.y("LDAP ADO Exception", "Server name or IP invalid: {0}. You can also use the Port and BaseDN connection properties to specify the LDAP directory.", new object[] {
server});
}
}
}
// Without an ID, the dn is built from BaseDN and Server when it is not already set. The local dn
// is also used later to seed the first referral URL.
check = Xor.Xk(input.Qh("ID"));
if (check) {
check = Xor.Xk(input.Qh("dn"));
if (check) {
dn = XWv.I(Xor.AW(input.Qh("BaseDN"), ""), input.Qh("Server"));
input.Wk("dn", dn);
}
} else {
string id = input.Qh("ID");
check = id != null;
if (check) {
// Row Ids built in xL and ExpandRows look like "n|dn", so the text after the first '|' is used as
// the dn. An ID with no '|' is used as given.
int separator = id.IndexOf("|");
check = separator != -1;
if (check) {
id = Xry.a(id, separator + 1);
}
}
input.Wk("dn", id);
}
check = action.Equals("Get");
if (check) {
XWp.w(context, input, new string[] {
"filter",
"orderby",
"sizelimit"});
check = Xor.Xk(input.Qh("filter"));
if (check) {
input.Wk("filter", "objectClass=*");
}
Xyi queryService = (Xyi)this.engine.iN("language.service");
Xaa query = queryService.iW("_query");
// Each select column adds one limitAttributes# entry and one pushDataFormat#/pushDataFormatCol#
// pair, in select order. A "*" hands the whole list to SelectAllColumns and stops the loop.
string[] columns = Xor.AM(query.Qh("SelectColumns"), ",");
for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++) {
string column = columns[columnIndex].Trim();
check = Xry.K(column, "*");
if (check) {
SelectAllColumns(input, query);
break;
}
input.Wk("limitAttributes#", column);
check = this.ContainsColumn(this.rowSplitColumns, column);
if (check) {
input.Wk("pushDataFormat#", "HASH");
input.Wk("pushDataFormatCol#", column);
} else {
check = this.ContainsColumn(this.columnSplitPrefixes, column);
if (check) {
input.Wk("pushDataFormat#", "BYCOLUMN");
input.Wk("pushDataFormatCol#", column);
} else {
input.Wk("pushDataFormat#", "DELIMITED");
input.Wk("pushDataFormatCol#", column);
}
}
}
// Writes every configured column encoding as an encodingCol#/encodingType# pair for the read
// operation.
Xmr encodings = this.columnEncodings.m();
while (encodings.QB()) {
string encodingColumn = (string)encodings.Qh();
input.Wk("encodingCol#", encodingColumn);
input.Wk("encodingType#", (string)this.columnEncodings.g((object)encodingColumn));
}
operation = new XWF();
} else {
check = action.Equals("Post");
if (check) {
Xyi insertService = (Xyi)this.engine.iN("language.service");
Xaa insert = insertService.iW("_update");
// An insert needs an RDN. The new dn is RDN plus "," plus the update's basedn, or the input DN
// when no basedn is given, for example "cn=Jo" and "ou=People,dc=x" give "cn=Jo,ou=People,dc=x".
check = Xor.Xk(insert.Qh("RDN"));
if (check) {
throw XWe.y("LDAP ADO Exception", "When performing an INSERT, a relative distinguished name (RDN) must be specified.", new object[0]);
}
check = Xor.Xk(insert.Qh("basedn"));
if (check) {
input.Wk("dn", insert.Qh("RDN") + "," + input.Qh("DN"));
} else {
input.Wk("dn", insert.Qh("RDN") + "," + insert.Qh("basedn"));
}
AddModifications(input, "ADD");
operation = new XWy();
} else {
check = action.Equals("Merge");
if (check) {
// A modify needs an ID. Without rdn it replaces attribute values; with rdn it renames, and then
// the _update set may hold at most two names, so no other attribute can change in the same call.
check = Xor.Xk(input.Qh("ID"));
if (!check) {
check = Xor.Xk(input.Qh("rdn"));
if (check) {
AddModifications(input, "REPLACE");
operation = new XWm();
} else {
Xyi renameService = (Xyi)this.engine.iN("language.service");
Xaa rename = renameService.iW("_update");
check = rename.Qo().Length <= 2;
if (!check) {
throw XWe.y("LDAP ADO Exception", "When modifying the RDN, other attributes cannot be updated.", new object[0]);
}
input.Wk("newrdn", input.Qh("rdn"));
operation = new XWr();
}
} else {
throw XWe.y("LDAP ADO Exception", "You must specify the Id of the item you wish to modify.", new object[0]);
}
} else {
check = action.Equals("Delete");
if (check) {
check = Xor.Xk(input.Qh("id"));
if (check) {
throw XWe.y("LDAP ADO Exception", "You must specify the Id of the entry you wish to delete.", new object[0]);
}
operation = new XWa();
} else {
throw XWe.y("LDAP ADO Exception", "Only get, post, merge, and delete are valid actions.", new object[0]);
}
}
}
}
check = referrals.C() == 0;
if (check) {
string sslMode = input.Qh("sslmode") == null ? "" : input.Qh("sslmode").ToLower();
string port = input.Qh("port");
bool secure = false;
// The local server and dn stay empty unless they were set above, so the seeded URL can lack either
// part.
check = (Xor.Xk(port) || !port.Equals("636")) && !sslMode.Equals("explicit") && !sslMode.Equals("implicit");
if (!check) {
secure = true;
}
LdapReferral referral = new LdapReferral("ldap" + (secure ? "s" : "") + "://" + server + "/" + dn);
referral.C(true);
referrals.Add(referral);
}
// Cleared before running so that only referrals collected during this run decide whether to
// continue.
this.nextReferral = "";
try {
context.YJ(operation, input, this);
} catch (XHa e) {
// While some referral is still pending, a failure is written to the log file and swallowed so the
// remaining referrals can still be tried. With none pending, it is rethrown.
check = getReferral() > -1;
if (check) {
this.nextReferral = "";
string logFile = input.Qh("logfile");
check = logFile != null;
if (check) {
XFn.T(logFile).C(1, Xor.At("Error following referral: {0}", new string[] {
Xor.Ek(e)}));
}
} else {
throw e;
}
}
// With no referral from this run, the first pending one in the list is taken. Otherwise the run's
// referral is followed. Each case recurses, so a chain of referrals nests one Execute call per
// hop.
check = Xor.Xk(this.nextReferral);
if (check) {
int pending = getReferral();
check = pending >= 0;
if (check) {
this.nextReferral = this.referrals.d(pending).P();
input.Wk("rows@next", this.nextReferral);
Execute(context, input);
}
} else {
input.Wk("rows@next", this.nextReferral);
Execute(context, input);
}
}

        /// <summary>
        /// When dn is empty and a referral exception is present, the row only contributes
        /// referrals. Otherwise the row gets DN, rdn and baseDN split at the first comma, for
        /// example "cn=Jo,ou=People,dc=x" gives rdn "cn=Jo" and baseDN "ou=People,dc=x". A DN
        /// without a comma gives an empty baseDN.
        /// </summary>
        public void xL(Xaa row) {
string dn = Xor.AW(row.Qh("dn"), "");
bool check = !Xor.Xk(dn) || Xor.Xk(row.Qh("referral:Exception"));
if (!check) {
CollectReferrals(row);
} else {
string rdn = "";
string baseDn = "";
check = dn.Contains(",");
if (check) {
rdn = Xry.P(dn, 0, dn.IndexOf(","));
baseDn = Xry.a(dn, dn.IndexOf(",") + 1);
} else {
rdn = dn;
}
row.Wk("baseDN", baseDn);
row.Wk("rdn", rdn);
row.Wk("DN", dn);
check = !Xor.Xk(row.Qh("referral:Exception"));
if (check) {
CollectReferrals(row);
row.Wk("rows@next", this.nextReferral);
}
check = !Xor.Xk(dn);
if (check) {
// The value count of each row-split column is taken from its "ldap:" attribute. If every count is
// zero, one row with Id "1|DN" is emitted instead of expanding.
check = rowSplitColumns.C() > 0;
if (check) {
XmT<int> counts = new XmT<int>();
bool noValues = true;
for (int column = 0; column < rowSplitColumns.C(); column++) {
counts.Add(row.QB("ldap:" + rowSplitColumns.d(column)));
check = counts.d(column) > 0;
if (check) {
noValues = false;
}
}
if (noValues) {
row.Wk("Id", "1|" + row.Qh("DN"));
engine.iW();
} else {
XmT<int> positions = new XmT<int>();
for (int column = 0; column < rowSplitColumns.C(); column++) {
positions.Add(0);
}
Xaa source = engine.iD();
Xor.XX(row, source, false);
// The row number restarts at 0 for each entry, so expanded Ids are unique only within one DN.
this.rowNumber = 0;
ExpandRows(source, rowSplitColumns, positions, counts, 0);
}
} else {
row.Wk("Id", "1|" + row.Qh("DN"));
engine.iW();
}
}
}
}

        /// <summary>
        /// Emits the cross product of row-split values: each level fixes one column's position and
        /// the last level writes a row. Counts 2 and 3 give 6 rows with Ids "1|dn" to "6|dn". The
        /// "value == 0" term runs each level once even with zero values, so an empty column does
        /// not drop the whole entry.
        /// </summary>
        private void ExpandRows(Xaa source, XmT<string> columns, XmT<int> positions, XmT<int> counts, int level) {
bool check = level < positions.C();
if (check) {
int current = level;
level++;
for (int value = 0; value < counts.d(current) || value == 0; value++) {
positions.R(current, value);
check = level == positions.C();
if (check) {
Xaa row = engine.iY();
Xor.XX(source, row, false);
for (int column = 0; column < positions.C(); column++) {
row.Wk(columns.d(column), source.WJ("ldap:" + columns.d(column), positions.d(column)));
}
this.rowNumber++;
// This Id uses the source's "ldap:dn", not the DN field set in xL.
row.Wk("Id", this.rowNumber + "|" + source.Qh("ldap:dn"));
engine.iW();
} else {
ExpandRows(source, columns, positions, counts, level);
}
}
}
        }

        /// <summary>
        /// Returns the index of the first referral whose I() is false, or -1 when there is none.
        /// Execute treats -1 as nothing left to follow.
        /// </summary>
        private int getReferral() {
for (int index = 0; index < this.referrals.C(); index++) {
bool used = this.referrals.d(index).I();
if (!used) {
return index;
}
}
return -1;
        }

        /// <summary>
        /// URLs come from referral:urls when any are present. Otherwise they are taken from the
        /// lines of the exception text that contain an ldap or ldaps scheme.
        /// </summary>
        private void CollectReferrals(Xaa row) {
int count = row.QB("referral:urls");
bool check = count == 0;
if (check) {
string[] lines = Xor.n(row.Qh("referral:exception"), true, "\n");
foreach (string line in lines) {
check = line.IndexOf("ldap://") > -1 || line.IndexOf("ldaps://") > -1;
if (check) {
AddReferral(line);
}
}
} else {
for (int index = 0; index < count; index++) {
AddReferral(row.WJ("referral:urls", index));
}
}
// nextReferral becomes the first entry whose I() is false, or "" once any entry is checked. With
// an empty list it keeps its earlier value.
for (int index = 0; index < referrals.C(); index++) {
check = referrals.d(index).I();
if (!check) {
nextReferral = referrals.d(index).P();
return;
}
nextReferral = "";
}
        }

        /// <summary>
        /// Duplicates are skipped through the list's Contains, so a URL seen twice is not queued
        /// twice.
        /// </summary>
        private void AddReferral(string url) {
LdapReferral referral = new LdapReferral(url);
bool known = referrals.Contains(referral);
if (!known) {
referrals.Add(referral);
}
        }

        /// <summary>
        /// Writes one attrType#/attrEncoding#/attrValue#/attrModOp# group per value. The attribute
        /// name appears only on the first value of each attribute and is "" on the following ones.
        /// ID, RDN and BaseDN columns are never sent as modifications.
        /// </summary>
        private void AddModifications(Xaa input, string operation) {
Xyi updateService = (Xyi)engine.iN("language.service");
Xaa update = updateService.iW("_update");
Xaa splitValues = engine.iD();
bool check;
foreach (string name in update.Qo()) {
string column = XWv.O(name);
check = !Xry.K(column, "ID") && !Xry.K(column, "RDN") && !Xry.K(column, "BaseDN");
if (!check) {
continue;
}
// Column-split fields are gathered under their prefix at position XWv.E(name) - 1. For a replace
// with no gathered values yet, the current values are first read from the server so that positions
// not being updated keep their values. A missing entry throws.
check = this.ContainsColumn(columnSplitPrefixes, column);
if (check) {
check = splitValues.QB(column) > 0 || !Xry.K(operation, "REPLACE");
if (!check) {
Xaa lookup = engine.iD();
XWo.a(engine, lookup);
lookup.Wk("dn", input.Qh("dn"));
lookup.Wk("scope", "BASEOBJECT");
Xaa[] entries = engine.DG(new XWF(), lookup);
check = entries.Length > 0;
if (!check) {
throw XWe.y("LDAP ADO Exception", "The distinguished name {0} does not exist on the LDAP server.", new object[] {
lookup.Qh("dn")});
}
Xaa entry = entries[0];
for (int index = 0; index < entry.QB("ldap:" + column); index++) {
splitValues.YS(column, entry.WJ("ldap:" + column, index), index);
}
}
splitValues.YS(column, update.Qh(name), XWv.E(name) - 1);
} else {
// Other fields are split on the delimiter, so "a;b" with ";" gives two groups of which only the
// first names the attribute.
string[] values = Xor.AM(update.Qh(name), delimiter);
bool first = true;
foreach (string value in values) {
if (first) {
input.Wk("attrType#", name);
first = false;
} else {
input.Wk("attrType#", "");
}
input.Wk("attrEncoding#", (string)columnEncodings.g((object)name.ToLower()));
input.Wk("attrValue#", value);
input.Wk("attrModOp#", operation);
}
}
}
foreach (string name in splitValues.Qo()) {
for (int index = 0; index < splitValues.QB(name); index++) {
check = index == 0;
if (check) {
input.Wk("attrType#", name);
} else {
input.Wk("attrType#", "");
}
input.Wk("attrEncoding#", (string)columnEncodings.g((object)name.ToLower()));
input.Wk("attrValue#", splitValues.WJ(name, index));
input.Wk("attrModOp#", operation);
}
}
        }

        /// <summary>
        /// Fetches the table's columns through BW and selects those matching a select item or "*";
        /// a "*" plus an explicit name can select a column twice. Column-split columns such as
        /// "phone_1" and "phone_2" for prefix "phone" collapse into one "phone" attribute, because
        /// the map is keyed by prefix.
        /// </summary>
        private void SelectAllColumns(Xaa input, Xaa query) {
Xaa tableInfo = engine.iD();
tableInfo.Wk("query:table", query.Qh("Table"));
tableInfo.Wk("connectionobject", input.Qh("connectionobject"));
Xaa[] tableColumns = engine.DG(new BW(), tableInfo);
string[] selectColumns = Xor.AM(query.Qh("SelectColumns"), ",");
XmT<string> selected = new XmT<string>();
bool check;
foreach (string selectColumn in selectColumns) {
string name = selectColumn.Trim();
foreach (Xaa tableColumn in tableColumns) {
string columnName = tableColumn.Qh("columnName");
check = Xry.K(name, "*") || Xry.K(name, columnName);
if (check) {
selected.Add(columnName);
}
}
}
XmQ<string, string> attributes = new XmQ<string, string>();
Xmv<string> selectedEnumerator = selected.g();
try {
while (selectedEnumerator.MoveNext()) {
string column = selectedEnumerator.Current;
bool split = false;
Xmv<string> prefixEnumerator = columnSplitPrefixes.g();
try {
while (prefixEnumerator.MoveNext()) {
string prefix = prefixEnumerator.Current;
check = column.ToLower().StartsWith(prefix.ToLower() + "_");
if (check) {
attributes.d(prefix, prefix);
input.Wk("pushDataFormat#", "BYCOLUMN");
input.Wk("pushDataFormatCol#", prefix);
split = true;
break;
}
}
} finally {
if (prefixEnumerator != null) {
((IDisposable)prefixEnumerator).Dispose();
}
}
if (!split) {
attributes.d(column, column);
}
// Every selected column also gets a HASH or DELIMITED format pair, including one already given
// BYCOLUMN above.
check = this.ContainsColumn(rowSplitColumns, column);
if (check) {
input.Wk("pushDataFormat#", "HASH");
input.Wk("pushDataFormatCol#", column);
} else {
input.Wk("pushDataFormat#", "DELIMITED");
input.Wk("pushDataFormatCol#", column);
}
}
} finally {
if (selectedEnumerator != null) {
((IDisposable)selectedEnumerator).Dispose();
}
}
// One limitAttributes# entry is written per distinct map key, after all format pairs.
Xmr keys = attributes.C();
while (keys.QB()) {
input.Wk("limitAttributes#", attributes.I((string)keys.Qh()));
}
        }

        /// <summary>
        /// Only the three column lists are reset here; columnEncodings keeps entries from earlier
        /// calls and is overwritten per column name. A missing dataFormat counts as delimitedData
        /// and a missing encoding as UTF8.
        /// </summary>
        private void LoadColumnFormats(Xaa input) {
rowSplitColumns = new XmT<string>();
columnSplitPrefixes = new XmT<string>();
delimitedColumns = new XmT<string>();
Xaa tableInfo = engine.iD();
Xyi queryService = (Xyi)engine.iN("language.service");
Xaa query = queryService.iW("_query");
tableInfo.Wk("query:table", Xor.AW(query.Qh("Table"), ""));
tableInfo.Wk("connectionobject", Xor.AW(input.Qh("connectionobject"), ""));
Xaa[] columns = engine.DG(new BW(), tableInfo);
foreach (Xaa column in columns) {
string dataFormat = Xor.AW(column.Qh("other:dataFormat"), "delimitedData");
string columnName = column.Qh("ColumnName");
string encoding = Xor.AW(column.Qh("other:encoding"), "UTF8");
bool check = Xry.K(dataFormat, "splitDataByRow");
if (check) {
rowSplitColumns.Add(columnName);
SetEncoding(encoding, columnName);
} else {
check = Xry.K(dataFormat, "splitDataByCol");
if (check) {
// Split-by-column names are stored by the part before their last '_', so "phone_2" registers
// prefix "phone".
columnSplitPrefixes.Add(Xry.P(columnName, 0, columnName.LastIndexOf("_")));
SetEncoding(encoding, Xry.P(columnName, 0, columnName.LastIndexOf("_")));
} else {
delimitedColumns.Add(columnName);
SetEncoding(encoding, columnName);
}
}
}
        }

        /// <summary>
        /// Encodings are stored under the lowercased column name, which is how AddModifications
        /// looks them up. Values other than the utf8 and base64 forms throw an XHa naming the
        /// encoding and the column.
        /// </summary>
        private void SetEncoding(string encoding, string column) {
bool check = Xry.K(encoding, "utf8");
if (check) {
columnEncodings.g((object)column.ToLower(), (object)"UTF8");
} else {
check = Xry.K(encoding, "base64");
if (check) {
columnEncodings.g((object)column.ToLower(), (object)"BASE64");
} else {
throw new XHa("ldapadoopsLDAP", "Invalid encoding '" + encoding + "' specified for column '" + column + "'.");
}
}
        }

        /// <summary>
        /// Linear search using the same Xry.K comparison applied to names elsewhere. It returns
        /// false for an empty list.
        /// </summary>
        private bool ContainsColumn(XmT<string> columns, string column) {
for (int index = 0; index < columns.C(); index++) {
string candidate = columns.d(index);
bool found = Xry.K(candidate, column);
if (found) {
return true;
}
}
return false;
        }

        /// <summary>
        /// Columns whose values become separate rows in ExpandRows.
        /// </summary>
        protected internal XmT<string> rowSplitColumns = new XmT<string>();

        /// <summary>
        /// Prefixes of columns whose values are numbered fields and are sent as one attribute.
        /// </summary>
        protected internal XmT<string> columnSplitPrefixes = new XmT<string>();

        protected internal XmT<string> delimitedColumns = new XmT<string>();

        protected internal Xmn columnEncodings = new Xmn();

        /// <summary>
        /// All referral URLs seen so far, kept across recursive Execute calls; getReferral selects
        /// the next one from here.
        /// </summary>
        protected internal XmT<LdapReferral> referrals = new XmT<LdapReferral>();

        /// <summary>
        /// The referral to continue with after the current run; Execute clears it before each run.
        /// </summary>
        protected internal string nextReferral = null;

        protected internal bool followReferrals = false;

        /// <summary>
        /// Counter behind the "n|" part of expanded row Ids, reset per entry in xL.
        /// </summary>
        protected internal int rowNumber = 0;

    }
    /// <summary>
    /// Forwards both overridden members unchanged to a private XWl instance created with the
    /// object.
    /// </summary>
    internal class XWB : WC {

        public override XmT<string> Wk() {
XmT<string> names = this.inner.Wk();
return names;
        }

        public override string LJ(string a, lW b) {
string result = this.inner.LJ(a, b);
return result;
        }

        private XWl inner = new XWl();

    }
}
