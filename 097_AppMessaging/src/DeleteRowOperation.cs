/*
 * Deletes one row from a worksheet. Execute takes rowlink directly, or asks FindRowEditUrl for the
 * row's edit URL when given a row number plus an id or a name and sheetname. It then sends the
 * delete with an If-Match header: the etag input makes the delete conditional, and without it "*"
 * is sent. GetInfo returns the XML descriptor of these inputs.
 */
using System;
using System.Data.Common;
using System.Xml.Serialization;
namespace App.Messaging {
internal class DeleteRowOperation :  SheetsOperationBase,  IOperation {
public void Execute (OperationContext context) {
bool flag = FormatHelpers.Y();
if (flag) {
 FormatHelpers.li(context, null);
}
cfh = context;
string authToken = i(context, SheetsOperationBase.ServiceName);
string rowLink = context.we("rowlink");
string row = context.we("row");
string name = context.we("name");
string id = context.we("id");
string sheetName = context.we("sheetname");
string rowEditUrl = "";
flag = FormatHelpers.jY(rowLink);
if (!flag) {
 rowEditUrl = rowLink;
} else {
 // Because && binds tighter than ||, the error path is taken when jY(row) holds, or when jY(id)
 // holds together with jY(name) or jY(sheetName). Otherwise FindRowEditUrl resolves the URL from
 // id or from the name lookup.
 flag = FormatHelpers.jY(row) || FormatHelpers.jY(id) && (FormatHelpers.jY(name) || FormatHelpers.jY(sheetName));
 if (!flag) {
  // FindRowEditUrl reads row, id, name and sheetname from the context itself, so the local copies
  // above only steer the check.
  rowEditUrl = FindRowEditUrl(context, authToken);
  flag = !FormatHelpers.jY(rowEditUrl);
  if (!flag) {
   throw ErrorFactory2.Y("DeleteRowException", "The specified spreadsheet or worksheet cannot be found.");
  }
 } else {
  throw ErrorFactory2.Y("DeleteRowException", "You must specify (a) rowlink; (b) row and Id; or (c) row, name, and sheetname.");
 }
}
// Under HTTP If-Match, "*" matches whatever version the server holds. A specific ETag lets the
// server refuse the delete if the row has changed since that ETag was read.
QueryParameters headers = new QueryParameters();
flag = FormatHelpers.jY(context.we("etag"));
if (flag) {
 headers.D("If-Match", "*");
} else {
 headers.D("If-Match", context.we("etag"));
}
String response = null;
try {
 // A ConnectorException2 raised by the request is wrapped in a ConnectorException before it leaves
 // Execute.
 response = k(ConnectorBase.A, null, authToken, rowEditUrl, headers, "3.0");
} catch (ConnectorException2 ex) {
 flag = !FormatHelpers.jY(response);
 if (flag) {
  throw new ConnectorException(response);
 } else {
  throw new ConnectorException(ex);
 }
}
// Success is reported only when jY(response) holds; any other reply body is raised as the
// exception message.
flag = FormatHelpers.jY(response);
if (flag) {
 context.vL("success", "true");
 context.vI("Row deleted.", null);
} else {
 throw new ConnectorException(response);
}
}
public string GetInfo () {
XmlBuilder builder = new XmlBuilder();
builder.wN("<rsb:info desc='Delete a row from a Google worksheet. Note that this only works with worksheets containing column headers.'>");
builder.wN(ConnectorBase.P);
builder.wN(ConnectorBase.cfk);
builder.wN(ConnectorBase.F);
builder.wN(ConnectorBase.cfl);
builder.wN(ConnectorBase.L);
builder.wN("<input name=name       desc='The spreadsheet name. Not needed if specifying &apos;id&apos; or &apos;rowlink&apos;.' />");
builder.wN("<input name=sheetname  desc='The worksheet name. Not needed if specifying &apos;id&apos; or &apos;rowlink&apos;.' default='sheet1' />");
builder.wN("<input name=id         desc='The ID of the worksheet that you are updating. This can be obtained from the googleSheetListWorksheets operation. Not needed if specifying &apos;id&apos; or &apos;rowlink&apos;. Otherwise, if you know the ID, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; are required.'/>");
builder.wN("<input name=rowlink    desc='The link for the row to be deleted. The can be obtained from the googleSheetQuery operation. If you know rowlink enter it to avoid extra requests to the server. If left empty the &apos;name&apos;, &apos;sheetname&apos; (or &apos;id&apos;) and &apos;row&apos;  are required. '/>");
builder.wN("<input name=etag       desc='The ETag value for the row to be deleted. If provided, this will ensure that the row has not been subsequently updated. This can be obtained from the googleSheetQuery operation.' />");
builder.wN("<input name=row        desc='The row # to be deleted. The column headers cannot be deleted so the first row of data is row 1.' />");
builder.wN(ConnectorBase.X);
builder.wN("<output name=success   desc='Indicates the success of the operation.' />");
builder.wN("</rsb:info>");
string info = builder.ToString();
return info;
}
public static String OperationName = "deleterow";
}
}
