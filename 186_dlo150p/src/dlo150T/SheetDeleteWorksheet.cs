/*
 * Deletes a worksheet. Execute finds it by title through getWorksheetFeedLink with getId true and
 * turns the returned entry id into a private/full URL. It then sends DELETE with an If-Match
 * header, and an empty reply means success.
 */
namespace dlo150T
{
    using System;
    using System.Text.RegularExpressions;
    using System.Text;
    using System.Net.Sockets;
    using System.Timers;

    internal class SheetDeleteWorksheet : dlo150T.GoogleSheetOps,dlo150T.yU { 

  public static string m_op = "sheetdeleteworksheet";

  public string DonNot()
  {
    StringBuilder sb = new StringBuilder();

    sb.Append(
    "<rsb:info desc='Delete an existing worksheet in a Google spreadsheet.'>"
  + AUTH
  + UID
  + TOK
  + SEC
  + CNS
  + "<input  name=name       desc='The spreadsheet name. If left blank the feedlink or id is required.' />"
  + "<input  name=feedlink   desc='The feed link of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.' />"
  + "<input  name=id         desc='The ID of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.'/>"
  + "<input  name=worksheet  desc='The name of the worksheet to be deleted.'/>"
  + CT
  + "<output name=success    desc='Whether the operation was successful or not.' />"
  + "</rsb:info>"
  );

    string result = sb.ToString();

    return result;
  }


  public void Execute(rsbBroker broker)
  {
    if (Tools.isXpow())
      Tools.ParseSoap(broker, null);

    this.m_broker = broker;

    string version = l(broker, m_INFO_FEED);

    string feedlink = "";

    string worksheetfeedlink = broker.GetAttr("feedlink");
    string id = broker.GetAttr("id");
    string name = broker.GetAttr("name");

    // Name, feedlink or id is checked here. getWorksheetFeedLink also reads feedlink and sheetname.
    if (!String.IsNullOrEmpty(name) || !String.IsNullOrEmpty(worksheetfeedlink) || !String.IsNullOrEmpty(id))
    {
      // With getId true, the call returns the worksheet entry's id rather than its content link.
      feedlink = getWorksheetFeedLink(broker, version, true);                        
      if (String.IsNullOrEmpty(feedlink))
        throw GoogleOpsException.getError("AddWorksheetException", "The specified spreadsheet or worksheet cannot be found.");
    }
    else
      throw GoogleOpsException.getError("AddWorksheetException", "The feed link, Id, or name must be specified.");

    // Inserts /private/full before the last path segment, so .../worksheets/abc/w1 becomes
    // .../worksheets/abc/private/full/w1. A value with no slash would give -1 here and make
    // Substring throw.
    int indexOfhttp = feedlink.LastIndexOf('/');
    feedlink = feedlink.Substring(0, indexOfhttp) + "/private/full" + feedlink.Substring(indexOfhttp);

    DataList headerList = new DataList();
    string etag   = broker.GetAttr("etag");
    // Without an etag, If-Match * deletes the worksheet regardless of its current version.
    if (String.IsNullOrEmpty(etag))
       headerList.Add("If-Match", "*");
    else
       headerList.Add("If-Match", broker.GetAttr("etag"));

    string rsp = this.invokeMethod(m_DELETE, null, version, feedlink, headerList, "3.0");

    // A non-empty reply is rethrown as error text; an empty one means the worksheet was deleted.
    if (!String.IsNullOrEmpty(rsp))
      throw new rsbException(rsp);
    else
    {
      broker.SetAttr("success", "true");
      broker.SetRetVal("Worksheet deleted.", null);
    }
  } // Execute

  // SheetDeleteWorksheet
 }
}
