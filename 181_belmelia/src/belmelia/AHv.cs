/*
 * Fetches one user's record by UserId. The i method merges connection settings, fills defaults,
 * builds a v1.0/users/{UserId}?$select= URL from the Users table columns, and runs a QpY request
 * through context.IH with this instance passed as zY. BuildSelectList also fills selectedColumns
 * and collectionColumns. Nf uses selectedColumns to remove every output field outside that set.
 * IncludeFields or ExcludeFields, but not both, narrow the selected fields.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Extensions;
using System.Security.Cryptography;

namespace belmelia {
internal class AHv : QFF, Yl, zY {
/// <summary>
/// Comma-separated names of collection columns, written into the collections setting.
/// </summary>
internal string collectionColumns = "";
internal string includeFields;

internal string excludeFields;

/// <summary>
/// Full column names chosen by BuildSelectList; Nf keeps only these in each output row.
/// </summary>
internal HBv<string> selectedColumns = new HBv<string>();

public void i(QQU context) {
this.D(context);
er connection = (er)context.Ox("connection");
QFe.X(context, this.N, connection);
ApplyDefaults(this.N, connection);
string environment = rH.Do(connection.aI("AzureEnvironment"), "GLOBAL");
string url = Qzz.j(environment) + "v1.0/users/";
string userId = context.OO("UserId");
includeFields = context.OO("IncludeFields");
excludeFields = context.OO("ExcludeFields");
// UserId is checked with rH.Le, and both filter inputs are checked the same way, so that
// IsFieldSelected sees at most one of them.
if (rH.Le(userId)) {
throw new OW("500", "Column UserId is required");
}
if (!rH.Le(includeFields) && !rH.Le(excludeFields)) {
throw new OW("500", "Only one of IncludeFields and ExcludeFields can be specified.");
}
url = url + rH.Lp(userId) + "?$select=" + this.BuildSelectList(context);
this.N.gx("url", url);
this.N.gx("urlType", "id");
this.N.gx("httpmethod", "GET");
this.N.gx("directurl", url);
this.N.gx("odataversion", "4.0");
this.N.gx("collections", this.collectionColumns);
// Only the user-not-found and missing-permission messages are rethrown, as new OW 500 errors. Any
// other OW ends i with no error raised.
try {
context.IH((Yl)new QpY(), this.N, (zY)this);
} catch (OW ex) {
if (rH.sF(ex).Contains("User not found")) {
throw new OW("500", rH.sF(ex));
}
if (rH.sF(ex).Contains("Calling principal does not have required MSGraph permissions")) {
throw new OW("500", rH.sF(ex));
}
}
}

string BuildSelectList(QQU context) {
QdM[] columns = context.gI(AvH.L(), this.N);
string select = "";
foreach (QdM column in columns) {
// userid and deviceEnrollmentLimit, and columns outside the Users table, never enter the select
// list.
if (rH.Dm(column.BI("columnname"), "userid") || rH.Dm(column.BI("columnname"), "deviceEnrollmentLimit") || !rH.Dm(column.BI("tablename"), "Users")) {
continue;
}
if (rH.DF(column.BI("other:iscollection"), false)) {
this.collectionColumns = this.collectionColumns + column.BI("columnname") + ",";
}
string columnName = column.BI("columnname");
// A name with an underscore is a part of a larger field. It selects the prefix QTA.X takes before
// the first underscore; the select.Contains check lets several parts add that prefix only once.
// Every part's full name is still recorded for Nf. mailboxSettings parts are skipped.
if (columnName.IndexOf("_") > -1) {
if (columnName.StartsWith("mailboxSettings")) {
continue;
}
string fieldName = QTA.X(columnName, 0, columnName.IndexOf("_"));
if (!IsFieldSelected(column, fieldName)) {
continue;
}
if (!select.Contains(fieldName)) {
select = select + rH.Lp(fieldName) + ",";
}
selectedColumns.Add(column.BI("columnname"));
} else {
if (!IsFieldSelected(column, columnName)) {
continue;
}
select = select + rH.Lp(columnName) + ",";
selectedColumns.Add(columnName);
}
}
if (select.EndsWith(",")) {
select = rH.At(select, ',');
}
if (this.collectionColumns.EndsWith(",")) {
this.collectionColumns = rH.At(this.collectionColumns, ',');
}
return select;
}

/// <summary>
/// Each setting is written only when rH.Le holds for its current value. The BW calls on user and
/// password and the two retry settings (Retry-After, counted in seconds) run every time.
/// </summary>
static void ApplyDefaults(QdM settings, er connection) {
string environment = rH.Do(connection.aI("AzureEnvironment"), "GLOBAL");
string graphUrl = Qzz.j(environment);
string versionUrl = graphUrl + "v1.0/";
if (rH.Le(settings.BI("url"))) {
settings.gx("url", versionUrl);
}
if (rH.Le(settings.BI("odataversion"))) {
settings.gx("odataversion", "4.0");
}
if (rH.Le(settings.BI("version"))) {
settings.gx("version", "2.0");
}
if (rH.Le(settings.BI("OAuthAuthorizationUrl"))) {
settings.gx("OAuthAuthorizationUrl", Qzz.b(environment, "common", 1));
}
if (rH.Le(settings.BI("OAuthAccessTokenUrl"))) {
settings.gx("OAuthAccessTokenUrl", Qzz.M(environment, "common", 1));
}
if (rH.Le(settings.BI("format"))) {
settings.gx("format", "JSON");
}
settings.BW("user");
settings.BW("password");
settings.gx("retryHeaderTimeToWaitName", "Retry-After");
settings.gx("retryHeaderTimeUnit", "second");
}

/// <summary>
/// IncludeFields takes precedence: fieldName is tested against it with rH.CQ. Otherwise the same
/// test against ExcludeFields is negated. With neither set, every field is selected.
/// </summary>
bool IsFieldSelected(QdM column, string fieldName) {
if (!rH.Le(includeFields)) {
return rH.CQ(includeFields, fieldName, true);
}
if (!rH.Le(excludeFields)) {
return !rH.CQ(excludeFields, fieldName, true);
}
return true;
}

/// <summary>
/// Empty here; AHQ overrides it to call i.
/// </summary>
public virtual void Wf(QQU context) {
}

public string WI() {
return "";
}

/// <summary>
/// Every name in the row that rH.Ca does not find in selectedColumns is removed from the current
/// output before it is emitted.
/// </summary>
public void Nf(QdM row) {
QOF output = (QOF)(object)dsn.mI().mE();
foreach (string name in row.mP()) {
if (!rH.Ca(selectedColumns, name, true)) {
output.Remove(name);
}
}
dsn.mW();
}
}
}
