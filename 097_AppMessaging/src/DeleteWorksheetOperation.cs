/*
 * Deletes a worksheet from a spreadsheet. Execute finds the worksheet's entry id through
 * FindWorksheetEntryUrl, matched on sheet name, and rewrites that id into a private full URL. It
 * then sends a delete with an If-Match header built from the optional etag. GetInfo returns the
 * descriptor of the inputs and outputs.
 */
using System;
using System.Data.Common;
using System.Xml.Serialization;
namespace App.Messaging {
internal class DeleteWorksheetOperation :  SheetsOperationBase,  IOperation {
public string GetInfo () {
XmlBuilder builder = new XmlBuilder();
builder.wN("<rsb:info desc='Delete an existing worksheet in a Google spreadsheet.'>");
builder.wN(ConnectorBase.P);
builder.wN(ConnectorBase.cfk);
builder.wN(ConnectorBase.F);
builder.wN(ConnectorBase.cfl);
builder.wN(ConnectorBase.L);
builder.wN("<input  name=name       desc='The spreadsheet name. If left blank the feedlink or id is required.' />");
builder.wN("<input  name=feedlink   desc='The feed link of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.' />");
builder.wN("<input  name=id         desc='The ID of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.'/>");
builder.wN("<input  name=worksheet  desc='The name of the worksheet to be deleted.'/>");
builder.wN(ConnectorBase.X);
builder.wN("<output name=success    desc='Whether the operation was successful or not.' />");
builder.wN("</rsb:info>");
string info = builder.ToString();
return info;
}
public void Execute (OperationContext context) {
bool flag = FormatHelpers.Y();
if (flag) {
 FormatHelpers.li(context, null);
}
cfh = context;
string authToken = i(context, SheetsOperationBase.ServiceName);
string worksheetUrl = "";
string feedLink = context.we("feedlink");
string id = context.we("id");
string name = context.we("name");
// A non-empty name, feedlink or id starts the lookup.
flag = FormatHelpers.jY(name) && FormatHelpers.jY(feedLink) && FormatHelpers.jY(id);
if (!flag) {
 // Passing true makes the lookup return the matching entry's id element rather than its content
 // src.
 worksheetUrl = FindWorksheetEntryUrl(context, authToken, true);
 flag = !FormatHelpers.jY(worksheetUrl);
 if (!flag) {
  throw ErrorFactory2.Y("AddWorksheetException", "The specified spreadsheet or worksheet cannot be found.");
 }
} else {
 throw ErrorFactory2.Y("AddWorksheetException", "The feed link, Id, or name must be specified.");
}
// The position of the last '/' is the split point given to both Y calls, and "/private/full" is
// placed between their results. LastIndexOf returns -1 when the URL has no '/'.
int slash = worksheetUrl.LastIndexOf('/');
worksheetUrl = StringHelper.Y(worksheetUrl, 0, slash) + "/private/full" + StringHelper.Y(worksheetUrl, slash, worksheetUrl.Length);
QueryParameters headers = new QueryParameters();
// As in DeleteRowOperation, "*" matches any current version, while a supplied etag makes the
// delete conditional on the worksheet being unchanged.
flag = FormatHelpers.jY(context.we("etag"));
if (flag) {
 headers.D("If-Match", "*");
} else {
 headers.D("If-Match", context.we("etag"));
}
String response = k(ConnectorBase.A, null, authToken, worksheetUrl, headers, "3.0");
// Success is reported only when jY(response) holds; any other reply text is thrown as the
// exception message.
flag = FormatHelpers.jY(response);
if (flag) {
 context.vL("success", "true");
 context.vI("Worksheet deleted.", null);
} else {
 throw new ConnectorException(response);
}
}
public static String OperationName = "sheetdeleteworksheet";
}
}
