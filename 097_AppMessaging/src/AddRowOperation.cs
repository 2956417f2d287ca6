/*
 * Adds one row to a worksheet's list feed. Execute resolves the list feed URL from listfeed, else
 * from id, else through the sheetname lookup in SheetsOperationBase. It gathers every new:*
 * attribute as a column value, posts the entry built by BuildRowEntryXml, and reads the new row's
 * edit link from the reply. GetInfo returns the matching input and output descriptor as an XML
 * string.
 */
using System;
using System.Data.Common;
using System.Xml.Serialization;
namespace App.Messaging {
internal class AddRowOperation :  SheetsOperationBase,  IOperation {
public void Execute (OperationContext context) {
bool flag = FormatHelpers.Y();
if (flag) {
 FormatHelpers.li(context, null);
}
// The context is stored in cfh before the auth call and before any request helper runs.
cfh = context;
string authToken = i(context, SheetsOperationBase.ServiceName);
string listFeedUrl = "";
string id = context.we("id");
string name = context.we("name");
string sheetName = context.we("sheetname");
string listFeed = context.we("listfeed");
string feedLink = context.we("feedlink");
flag = !FormatHelpers.jY(listFeed);
if (flag) {
 listFeedUrl = listFeed;
} else {
 flag = !FormatHelpers.jY(id);
 if (flag) {
  // A worksheet id becomes its list feed by swapping the path segment, so ".../worksheets/k/w"
  // becomes ".../list/k/w/private/full". Replace changes every occurrence of "/worksheets/", not
  // just the first.
  listFeedUrl = id.Replace("/worksheets/", "/list/") + "/private/full";
 } else {
  // Because && binds tighter than ||, this reads jY(sheetName) || (jY(name) && jY(feedLink)). The
  // lookup runs only when that is false, and GetWorksheetUrl reads feedlink itself before it falls
  // back to the name search.
  flag = FormatHelpers.jY(sheetName) || FormatHelpers.jY(name) && FormatHelpers.jY(feedLink);
  if (!flag) {
   listFeedUrl = GetWorksheetUrl(context, authToken);
   flag = !FormatHelpers.jY(listFeedUrl);
   if (!flag) {
    throw ErrorFactory2.Y("AddRowException", "The specified spreadsheet or worksheet cannot be found.");
   }
  } else {
   throw ErrorFactory2.Y("AddRowException", "You must specify (a) listfeed, (b) row Id, (c) Id, (d) both the name and sheetname, or (e) sheetname and feedlink.");
  }
 }
}
QueryParameters values = new QueryParameters();
// Each matched attribute name still carries its four-character "new:" prefix, which Substring(4)
// drops. For example, "new:price" is stored under the column key "price".
string[] attributes = context.CB().ListAttrs("new:*");
bool allEmpty = true;
// Every matched attribute is added to values, but allEmpty becomes false only for a value that
// fails the jY test. When no attribute matches, the loop never runs and the empty-row error is
// thrown.
for (int index = 0;index < attributes.Length; index++) {
 flag = FormatHelpers.jY(context.we(attributes[index]));
 if (!flag) {
  allEmpty = false;
 }
 values.D(attributes[index].Substring(4), context.we(attributes[index]));
}
if (allEmpty) {
 throw ErrorFactory2.Y("AddRowException", "You cannot insert a row of empty data into a spreadsheet.");
}
string entryXml = BuildRowEntryXml(values);
string response = n(ConnectorBase.cfn, entryXml, authToken, listFeedUrl, "3.0");
// A reply counts as success only if it begins with an XML declaration; any other reply text
// becomes the ConnectorException message.
flag = response.StartsWith("<?xml");
if (flag) {
 AtomFeedReader reader = null;
 reader = new AtomFeedReader(context, response);
 // The edit href of the returned entry is handed back under rowlink, and DeleteRowOperation
 // accepts this value as its rowlink input.
 context.vL("rowlink", reader.F("/entry/link[@rel='edit']", "href"));
 context.vL("success", "true");
 context.vI("Row added.", null);
} else {
 throw new ConnectorException(response);
}
}
public string GetInfo () {
XmlBuilder builder = new XmlBuilder();
builder.wN("<rsb:info desc='Add a new row to a Google worksheet. Note that this only works with worksheets containing column headers.'>");
builder.wN(ConnectorBase.P);
builder.wN(ConnectorBase.cfk);
builder.wN(ConnectorBase.F);
builder.wN(ConnectorBase.cfl);
builder.wN(ConnectorBase.L);
builder.wN("<input name=name         desc='The spreadsheet name. Required if id and listfeed are not specified.' />");
builder.wN("<input name=sheetname    desc='The worksheet name. Required if id and listfeed are not specified.' default='sheet1' />");
builder.wN("<input name=id           desc='The ID of the worksheet that you are updating. This can be obtained from the googleSheetListWorksheets operation. If you know the ID, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; or listfeed are required.'/>");
builder.wN("<input name=listfeed     desc='The listfeed of the worksheet that you are updating. This can be obtained from the googleSheetListWorksheets operation. If you know the listfeed, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; or id are required.'/>");
builder.wN("<input name=new:*        desc='The column values to add.' required=true />");
builder.wN(ConnectorBase.X);
builder.wN("<output name=rowlink     desc='The link for the new row. This can be used for updating/deleting the row.'/>");
builder.wN("<output name=success     desc='Indicates the success of the operation.' />");
builder.wN("</rsb:info>");
string info = builder.ToString();
return info;
}
public static String OperationName = "sheetaddrow";
}
}
