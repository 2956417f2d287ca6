/*
 * Breaks role inheritance, or adds or removes a role assignment, on a SharePoint list or on one
 * item of it, then POSTs the matching REST call through the base class. The operationName input
 * picks the action, and the ItemId check picks list or item scope; together they select one of six
 * URL templates.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace SharePointConnector {
internal class RoleAssignmentOperation : SharePointRequestBase, ICommand {
public void Execute(IRequestContext request) {
string operationName = request.YY("operationName");
string siteUrl = request.YY("Url");
string listName, itemId, roleId, principalId, copyRoleAssignments, requestUrl;
// The ODataHelper.PS check on "/" decides whether the last character of the site URL is cut off
// before the templates are filled.
bool flag = !ODataHelper.PS(siteUrl, "/", false);
if (!flag) {
siteUrl = StringUtil.H(siteUrl, 0, siteUrl.Length - 1);
}
// The list title sits inside quotes in GetByTitle('{1}'), which is why it goes through PJ with a
// single and a doubled quote before ht.
listName = ODataHelper.ht(ODataHelper.PJ(request.YY("List"), "'", "''"));
itemId = request.YY("ItemId");
roleId = request.YY("RoleId");
principalId = request.YY("PrincipalId");
copyRoleAssignments = request.YY("CopyRoleAssignments");
requestUrl = "";
// The hY check on ItemId chooses between the list-scoped templates in the first branch and the
// item-scoped ones in the second.
flag = !ODataHelper.hY(itemId);
string[] parts;
if (!flag) {
flag = !ODataHelper.Ko(operationName, "BreakRoleInheritance");
if (!flag) {
string format = listBreakInheritanceFormat;
parts = new string[3];
parts[0] = siteUrl;
parts[1] = listName;
// CopyRoleAssignments is inserted unquoted, as the boolean argument of the call, for example
// "true".
parts[2] = copyRoleAssignments;
requestUrl = ODataHelper.gg(format, parts);
} else {
flag = !ODataHelper.Ko(operationName, "AddRoleAssignment");
if (!flag) {
string format = this.listAddRoleFormat;
parts = new string[4];
parts[0] = siteUrl;
parts[1] = listName;
parts[2] = principalId;
parts[3] = roleId;
requestUrl = ODataHelper.gg(format, parts);
} else {
flag = !ODataHelper.Ko(operationName, "RemoveRoleAssignment");
if (!flag) {
string format = listRemoveRoleFormat;
parts = new string[4];
parts[0] = siteUrl;
parts[1] = listName;
parts[2] = principalId;
parts[3] = roleId;
requestUrl = ODataHelper.gg(format, parts);
}
}
}
} else {
flag = !ODataHelper.Ko(operationName, "BreakRoleInheritance");
if (!flag) {
string format = itemBreakInheritanceFormat;
parts = new string[4];
parts[0] = siteUrl;
parts[1] = listName;
parts[2] = itemId;
parts[3] = copyRoleAssignments;
requestUrl = ODataHelper.gg(format, parts);
} else {
flag = !ODataHelper.Ko(operationName, "AddRoleAssignment");
if (!flag) {
string format = itemAddRoleFormat;
parts = new string[5];
parts[0] = siteUrl;
parts[1] = listName;
parts[2] = itemId;
parts[3] = principalId;
parts[4] = roleId;
requestUrl = ODataHelper.gg(format, parts);
} else {
flag = !ODataHelper.Ko(operationName, "RemoveRoleAssignment");
if (!flag) {
string format = itemRemoveRoleFormat;
parts = new string[5];
parts[0] = siteUrl;
parts[1] = listName;
parts[2] = itemId;
parts[3] = principalId;
parts[4] = roleId;
requestUrl = ODataHelper.gg(format, parts);
}
}
}
}
// Initialize prepares the base request with the chosen URL, and Send issues it as a POST.
this.Initialize(request, requestUrl);
this.Send("POST");
}
public string GetDefaultOutput() {
string output = null;
return output;
}
/// <summary>
/// The list-level break also passes clearSubscopes=false; the item-level break has only
/// copyRoleAssignments.
/// </summary>
private readonly string listBreakInheritanceFormat = "{0}/_api/web/Lists/GetByTitle('{1}')/BreakRoleInheritance(copyRoleAssignments={2},clearSubscopes=false)";
private readonly string itemBreakInheritanceFormat = "{0}/_api/web/Lists/GetByTitle('{1}')/Items('{2}')/BreakRoleInheritance(copyRoleAssignments={3})";
/// <summary>
/// In the role templates, the principal id comes before the role definition id.
/// </summary>
private readonly string listAddRoleFormat = "{0}/_api/web/Lists/GetByTitle('{1}')/RoleAssignments/AddRoleAssignment(principalid={2},roledefid={3})";
private readonly string itemAddRoleFormat = "{0}/_api/web/Lists/GetByTitle('{1}')/Items('{2}')/RoleAssignments/AddRoleAssignment(principalid={3},roledefid={4})";
private readonly string listRemoveRoleFormat = "{0}/_api/web/Lists/GetByTitle('{1}')/RoleAssignments/RemoveRoleAssignment(principalid={2},roledefid={3})";
private readonly string itemRemoveRoleFormat = "{0}/_api/web/Lists/GetByTitle('{1}')/Items('{2}')/RoleAssignments/RemoveRoleAssignment(principalid={3},roledefid={4})";
}
}
