/*
 * Creates a new worksheet in an existing spreadsheet. Execute takes the worksheets feed URL from
 * feedlink, else builds it from id, else finds it by spreadsheet name. It then posts the entry
 * from BuildWorksheetEntryXml, which carries the title and the row and column counts. A reply
 * starting with an XML declaration is treated as success, and GetInfo describes the inputs and
 * outputs.
 */
using System;
using System.Data.Common;
using System.Xml.Serialization;
namespace App.Messaging {
internal class AddWorksheetOperation :  SheetsOperationBase,  IOperation {
public string GetInfo () {
XmlBuilder builder = new XmlBuilder();
builder.wN("<rsb:info desc='Add a worksheet to an exisitng Google spreadsheet.'>");
builder.wN(ConnectorBase.P);
builder.wN(ConnectorBase.cfk);
builder.wN(ConnectorBase.F);
builder.wN(ConnectorBase.cfl);
builder.wN(ConnectorBase.L);
builder.wN("<input  name=name       desc='The spreadsheet name. If left blank the feedlink or id is required.' />");
builder.wN("<input  name=feedlink   desc='The feed link of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.' />");
builder.wN("<input  name=id         desc='The ID of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.'/>");
builder.wN("<input  name=numColumns desc='Indicates the number of columns to be created in the worksheet.' default='10'/>");
builder.wN("<input  name=numRows    desc='Indicates the number of rows to be created in the worksheet.' default='10'/>");
builder.wN("<input  name=worksheet  desc='The name for the newly created worksheet.'/>");
builder.wN(ConnectorBase.X);
builder.wN("<output name=success    desc='Whether the operation was successful or not.' />");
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
string worksheetsFeedUrl = "";
string feedLink = context.we("feedlink");
string id = context.we("id");
string name = context.we("name");
flag = FormatHelpers.jY(feedLink);
if (!flag) {
 worksheetsFeedUrl = feedLink;
} else {
 flag = FormatHelpers.jY(id);
 if (!flag) {
  // The index just past the last '/' in id is passed to W, or 0 if id has no '/'. W's result is
  // placed between "worksheets/" and "/private/full", after FeedsBaseUrl.
  worksheetsFeedUrl = SheetsOperationBase.FeedsBaseUrl + "worksheets/" + StringHelper.W(id, id.LastIndexOf("/") + 1) + "/private/full";
 } else {
  flag = FormatHelpers.jY(name);
  if (!flag) {
   // The name lookup returns the content src of the last spreadsheet whose title equals name. When
   // no title matches it returns an empty string, which leads to the not-found error below.
   worksheetsFeedUrl = FindSpreadsheetUrlByName(context, authToken);
   flag = !FormatHelpers.jY(worksheetsFeedUrl);
   if (!flag) {
    throw ErrorFactory2.Y("AddWorksheetException", "The specified spreadsheet or worksheet cannot be found.");
   }
  } else {
   throw ErrorFactory2.Y("AddWorksheetException", "The feed link, Id, or name must be specified.");
  }
 }
}
// numRows and numColumns are passed on as raw strings without any numeric check; the defaults of
// 10 appear only in the GetInfo descriptor.
string numRows = context.we("numRows");
string numColumns = context.we("numColumns");
string worksheet = context.we("worksheet");
String entryXml = BuildWorksheetEntryXml(worksheet, numRows, numColumns);
String response = n(ConnectorBase.cfn, entryXml, authToken, worksheetsFeedUrl, "3.0");
flag = response.StartsWith("<?xml");
if (flag) {
 AtomFeedReader reader = null;
 reader = new AtomFeedReader(context, response);
 context.vL("success", "true");
 context.vI("Worksheet added.", null);
} else {
 // Any reply that does not start with an XML declaration becomes the exception message.
 throw new ConnectorException(response);
}
}
public static String OperationName = "sheetaddworksheet";
}
}
