/*
 * Checks a setting name against a fixed list of known connection settings, and on a match resets
 * that setting's backing field to its default. HasSetting tries each name in turn with
 * NameComparer and stops at the first one that compares equal. It then writes a default into one
 * SettingTextNN, SettingFlagNN or SettingNumberNN field and returns true. An unknown name falls
 * through every test and returns false without touching any field, so a call both answers the
 * question and restores a default as a side effect.
 */
using System;

namespace NetSuiteConnector {

internal sealed partial class ConnectionSettings: ConnectionSettingsBase{
/// <summary>
/// The result is true only when some listed name compares equal to n under NameComparer, and on
/// that path exactly one field changes. Callers that only want to test whether a name exists still
/// reset its value, so a value set earlier is lost. For example, HasSetting("Timeout") sets
/// SettingNumber10 to 300 and returns true. HasSetting("Port") matches no entry unless NameComparer
/// ranks it equal to one, so it returns false with all fields unchanged.
/// </summary>
public override bool HasSetting(string n){
// Matching relies only on Compare returning zero, so case and spacing rules come entirely from
// NameComparer. The tests run in this fixed order, and the first match returns at once. If the
// comparer ever treated two listed names as equal, only the earlier block would run.
if (NameComparer.Compare(n, "Account Id") == 0) {
	// Most text settings default to the empty string rather than null, so readers of these fields
	// can rely on a non-null string after a reset.
	SettingText01 = "";
	return true;
}
if (NameComparer.Compare(n, "Account Supports Suite Analytics Connect") == 0) {
	SettingFlag01 = false;
	return true;
}
if (NameComparer.Compare(n, "Aggregate Column Mode") == 0) {
	// Each kind of value has its own numbered field family, and the numbering follows the order of
	// the checks rather than any grouping. Adding a setting means choosing an unused field of the
	// right family, or two names would overwrite the same storage.
	SettingText02 = "Ignore";
	return true;
}
if (NameComparer.Compare(n, "Application Id") == 0) {
	SettingText03 = "";
	return true;
}
if (NameComparer.Compare(n, "Auth Key") == 0) {
	SettingText04 = "";
	return true;
}
if (NameComparer.Compare(n, "Auth Scheme") == 0) {
	SettingText05 = "Token";
	return true;
}
if (NameComparer.Compare(n, "Auth Token") == 0) {
	SettingText06 = "";
	return true;
}
if (NameComparer.Compare(n, "Auto Cache") == 0) {
	SettingFlag02 = false;
	return true;
}
if (NameComparer.Compare(n, "Browsable Schemas") == 0) {
	SettingText07 = "";
	return true;
}
if (NameComparer.Compare(n, "Cache Connection") == 0) {
	SettingText08 = "";
	return true;
}
if (NameComparer.Compare(n, "Cache Driver") == 0) {
	SettingText09 = "";
	return true;
}
if (NameComparer.Compare(n, "Cache Location") == 0) {
	// The default keeps the %APPDATA% token unexpanded, so any expansion has to happen wherever
	// this field is later read.
	SettingText10 = "%APPDATA%\\EvdeFen\\NetSuite Data Provider";
	return true;
}
if (NameComparer.Compare(n, "Cache Metadata") == 0) {
	SettingFlag03 = false;
	return true;
}
if (NameComparer.Compare(n, "Cache Provider") == 0) {
	SettingText11 = "";
	return true;
}
if (NameComparer.Compare(n, "Cache Tolerance") == 0) {
	// Numeric defaults go into SettingNumberNN fields as integers, for example 600 here and 300
	// for Timeout.
	SettingNumber01 = 600;
	return true;
}
if (NameComparer.Compare(n, "Callback URL") == 0) {
	SettingText12 = "";
	return true;
}
if (NameComparer.Compare(n, "Custom Field Permissions") == 0) {
	SettingText13 = "";
	return true;
}
if (NameComparer.Compare(n, "Default Domain") == 0) {
	SettingText14 = "";
	return true;
}
if (NameComparer.Compare(n, "Enable Foreign Key Detection") == 0) {
	SettingFlag04 = false;
	return true;
}
if (NameComparer.Compare(n, "Firewall Password") == 0) {
	SettingText15 = "";
	return true;
}
if (NameComparer.Compare(n, "Firewall Port") == 0) {
	// Zero is written here as the default rather than being left over from construction, so a
	// reset after a user change really restores it.
	SettingNumber02 = 0;
	return true;
}
if (NameComparer.Compare(n, "Firewall Server") == 0) {
	SettingText16 = "";
	return true;
}
if (NameComparer.Compare(n, "Firewall Type") == 0) {
	SettingText17 = "NONE";
	return true;
}
if (NameComparer.Compare(n, "Firewall User") == 0) {
	SettingText18 = "";
	return true;
}
if (NameComparer.Compare(n, "Include Child Tables") == 0) {
	SettingFlag05 = false;
	return true;
}
if (NameComparer.Compare(n, "Include Custom Field Columns") == 0) {
	// Most flags reset to false, but a few, such as this one and Include Custom Record Tables, Map
	// To WVarchar, Proxy Auto Detect and Report Doubles As Decimal, reset to true.
	SettingFlag06 = true;
	return true;
}
if (NameComparer.Compare(n, "Include Custom List Tables") == 0) {
	SettingFlag07 = false;
	return true;
}
if (NameComparer.Compare(n, "Include Custom Record Tables") == 0) {
	SettingFlag08 = true;
	return true;
}
if (NameComparer.Compare(n, "Include Dual Table") == 0) {
	SettingFlag09 = false;
	return true;
}
if (NameComparer.Compare(n, "Include Long Text Columns") == 0) {
	SettingFlag10 = false;
	return true;
}
if (NameComparer.Compare(n, "Include Reference Columns") == 0) {
	SettingText19 = "InternalId, Name";
	return true;
}
if (NameComparer.Compare(n, "Initiate OAuth") == 0) {
	SettingText20 = "GETANDREFRESH";
	return true;
}
if (NameComparer.Compare(n, "JWT Scope") == 0) {
	SettingText21 = "";
	return true;
}
if (NameComparer.Compare(n, "Limit Key Size") == 0) {
	SettingNumber03 = 255;
	return true;
}
if (NameComparer.Compare(n, "Location") == 0) {
	// Like Cache Location, this path keeps its %APPDATA% token unexpanded and adds a further
	// subfolder.
	SettingText22 = "%APPDATA%\\EvdeFen\\NetSuite Data Provider\\Schema";
	return true;
}
if (NameComparer.Compare(n, "Logfile") == 0) {
	SettingText23 = "";
	return true;
}
if (NameComparer.Compare(n, "Log Modules") == 0) {
	SettingText24 = "";
	return true;
}
if (NameComparer.Compare(n, "Map Bigint To Varchar") == 0) {
	SettingFlag11 = false;
	return true;
}
if (NameComparer.Compare(n, "Map To Int") == 0) {
	SettingFlag12 = false;
	return true;
}
if (NameComparer.Compare(n, "Map To Long Varchar") == 0) {
	// The default is stored as the text "-1" in a string field, not as a number. Code reading
	// SettingText25 must parse it, which is unlike Max Rows, whose -1 goes into a numeric field.
	SettingText25 = "-1";
	return true;
}
if (NameComparer.Compare(n, "Map To WVarchar") == 0) {
	SettingFlag13 = true;
	return true;
}
if (NameComparer.Compare(n, "Maximum Column Size") == 0) {
	SettingNumber04 = 16000;
	return true;
}
if (NameComparer.Compare(n, "Maximum Concurrent Sessions") == 0) {
	SettingNumber05 = 0;
	return true;
}
if (NameComparer.Compare(n, "Max Log File Count") == 0) {
	// These negative defaults are stored as plain integers, and this code attaches no special
	// handling to them.
	SettingNumber06 = -1;
	return true;
}
if (NameComparer.Compare(n, "Max Log File Size") == 0) {
	SettingText26 = "100MB";
	return true;
}
if (NameComparer.Compare(n, "Max Rows") == 0) {
	SettingNumber07 = -1;
	return true;
}
if (NameComparer.Compare(n, "Netsuite Date Format") == 0) {
	SettingText27 = "MM-dd-yyyy";
	return true;
}
if (NameComparer.Compare(n, "Netsuite Long Date Format") == 0) {
	SettingText28 = "MMM dd, yyyy";
	return true;
}
if (NameComparer.Compare(n, "Netsuite Metadata Folder") == 0) {
	SettingText29 = "";
	return true;
}
if (NameComparer.Compare(n, "OAuth Access Token") == 0) {
	SettingText30 = "";
	return true;
}
if (NameComparer.Compare(n, "OAuth Access Token Secret") == 0) {
	SettingText31 = "";
	return true;
}
if (NameComparer.Compare(n, "OAuth Client Id") == 0) {
	SettingText32 = "";
	return true;
}
if (NameComparer.Compare(n, "OAuth Client Secret") == 0) {
	SettingText33 = "";
	return true;
}
if (NameComparer.Compare(n, "OAuth Expires In") == 0) {
	SettingText34 = "";
	return true;
}
if (NameComparer.Compare(n, "OAuth JWT Cert") == 0) {
	SettingText35 = "";
	return true;
}
if (NameComparer.Compare(n, "OAuth JWT Cert Password") == 0) {
	SettingText36 = "";
	return true;
}
if (NameComparer.Compare(n, "OAuth JWT Cert Subject") == 0) {
	// The default is a single asterisk, and this code stores it as plain text without interpreting
	// it.
	SettingText37 = "*";
	return true;
}
if (NameComparer.Compare(n, "OAuth JWT Cert Type") == 0) {
	SettingText38 = "USER";
	return true;
}
if (NameComparer.Compare(n, "OAuth JWT Encryption") == 0) {
	SettingText39 = "RS256";
	return true;
}
if (NameComparer.Compare(n, "OAuth JWT Encryption Key") == 0) {
	SettingText40 = "";
	return true;
}
if (NameComparer.Compare(n, "OAuth JWT Headers") == 0) {
	SettingText41 = "";
	return true;
}
if (NameComparer.Compare(n, "OAuth JWT Issuer") == 0) {
	SettingText42 = "";
	return true;
}
if (NameComparer.Compare(n, "OAuth JWT Validity Time") == 0) {
	SettingNumber08 = 3600;
	return true;
}
if (NameComparer.Compare(n, "OAuth Refresh Token") == 0) {
	SettingText43 = "";
	return true;
}
if (NameComparer.Compare(n, "OAuth Settings Location") == 0) {
	// The %DSN% placeholder is stored unexpanded, in the same way as the path defaults above.
	SettingText44 = "registry://%DSN%";
	return true;
}
if (NameComparer.Compare(n, "OAuth Token Timestamp") == 0) {
	SettingText45 = "";
	return true;
}
if (NameComparer.Compare(n, "OAuth Verifier") == 0) {
	SettingText46 = "";
	return true;
}
if (NameComparer.Compare(n, "OAuth Version") == 0) {
	SettingText47 = "AUTO";
	return true;
}
if (NameComparer.Compare(n, "Offline") == 0) {
	SettingFlag14 = false;
	return true;
}
if (NameComparer.Compare(n, "Other") == 0) {
	SettingText48 = "";
	return true;
}
if (NameComparer.Compare(n, "Pagesize") == 0) {
	SettingText49 = "";
	return true;
}
if (NameComparer.Compare(n, "Password") == 0) {
	SettingText50 = "";
	return true;
}
if (NameComparer.Compare(n, "Proxy Auth Scheme") == 0) {
	SettingText51 = "BASIC";
	return true;
}
if (NameComparer.Compare(n, "Proxy Auto Detect") == 0) {
	SettingFlag15 = true;
	return true;
}
if (NameComparer.Compare(n, "Proxy Exceptions") == 0) {
	SettingText52 = "";
	return true;
}
if (NameComparer.Compare(n, "Proxy Password") == 0) {
	SettingText53 = "";
	return true;
}
if (NameComparer.Compare(n, "Proxy Port") == 0) {
	SettingNumber09 = 80;
	return true;
}
if (NameComparer.Compare(n, "Proxy Server") == 0) {
	SettingText54 = "";
	return true;
}
if (NameComparer.Compare(n, "Proxy SSL Type") == 0) {
	SettingText55 = "AUTO";
	return true;
}
if (NameComparer.Compare(n, "Proxy User") == 0) {
	SettingText56 = "";
	return true;
}
if (NameComparer.Compare(n, "Pseudo Columns") == 0) {
	SettingText57 = "";
	return true;
}
if (NameComparer.Compare(n, "Readonly") == 0) {
	SettingFlag16 = false;
	return true;
}
if (NameComparer.Compare(n, "Report Doubles As Decimal") == 0) {
	SettingFlag17 = true;
	return true;
}
if (NameComparer.Compare(n, "Request Memorized Transactions") == 0) {
	SettingFlag18 = false;
	return true;
}
if (NameComparer.Compare(n, "Role Id") == 0) {
	SettingText58 = "";
	return true;
}
if (NameComparer.Compare(n, "Row Scan Depth") == 0) {
	// Row Scan Depth and Verbosity keep numeric-looking defaults ("1000" and "1") as strings, so
	// they go through the text field family rather than the number family.
	SettingText59 = "1000";
	return true;
}
if (NameComparer.Compare(n, "RTK") == 0) {
	SettingText60 = "";
	return true;
}
if (NameComparer.Compare(n, "Schema") == 0) {
	SettingText61 = "SuiteTalk";
	return true;
}
if (NameComparer.Compare(n, "Scope") == 0) {
	SettingText62 = "";
	return true;
}
if (NameComparer.Compare(n, "SSL Server Cert") == 0) {
	SettingText63 = "";
	return true;
}
if (NameComparer.Compare(n, "Suite QL Date Format") == 0) {
	SettingText64 = "";
	return true;
}
if (NameComparer.Compare(n, "Suite QL Datetime Format") == 0) {
	SettingText65 = "";
	return true;
}
if (NameComparer.Compare(n, "Suite QL Datetime Formula") == 0) {
	SettingText66 = "";
	return true;
}
if (NameComparer.Compare(n, "Tables") == 0) {
	SettingText67 = "";
	return true;
}
if (NameComparer.Compare(n, "Timeout") == 0) {
	SettingNumber10 = 300;
	return true;
}
if (NameComparer.Compare(n, "Upper Case Identifiers") == 0) {
	SettingFlag19 = false;
	return true;
}
if (NameComparer.Compare(n, "Use Async Services") == 0) {
	SettingFlag20 = false;
	return true;
}
if (NameComparer.Compare(n, "Use Internal Names For Customizations") == 0) {
	SettingText68 = "None";
	return true;
}
if (NameComparer.Compare(n, "User") == 0) {
	SettingText69 = "";
	return true;
}
if (NameComparer.Compare(n, "User Defined Views") == 0) {
	SettingText70 = "";
	return true;
}
if (NameComparer.Compare(n, "User Timezone Offset") == 0) {
	SettingText71 = "";
	return true;
}
if (NameComparer.Compare(n, "Use Simple Names") == 0) {
	SettingFlag21 = false;
	return true;
}
if (NameComparer.Compare(n, "Use Upserts") == 0) {
	SettingFlag22 = false;
	return true;
}
if (NameComparer.Compare(n, "Verbosity") == 0) {
	SettingText72 = "1";
	return true;
}
if (NameComparer.Compare(n, "Version") == 0) {
	// The default here is the fixed text shown, and nothing in this method checks or parses it.
	SettingText73 = "2022_2";
	return true;
}
if (NameComparer.Compare(n, "Views") == 0) {
	SettingText74 = "";
	return true;
}
if (NameComparer.Compare(n, "Web Service Host") == 0) {
	SettingText75 = "";
	return true;
}
// This is reached only when no listed name compared equal. It leaves every field as it was, so an
// unknown name has no side effect.
return false;
}
}
}
