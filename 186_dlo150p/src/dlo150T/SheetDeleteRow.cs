/*
 * Deletes one worksheet row. Execute uses rowlink directly as the target, or otherwise asks
 * getWorksheetListfeed for the edit link of the row at the given position. It then sends DELETE
 * with an If-Match header and treats an empty reply as success.
 */
namespace dlo150T
{
    using System;
    using System.Text.RegularExpressions;
    using System.Text;
    using System.Net.Sockets;
    using System.Timers;

    internal class SheetDeleteRow : dlo150T.GoogleSheetOps,dlo150T.yU { 

  // The name of this operation.
  public static string m_op = "deleterow";

  public void Execute(rsbBroker broker)
  {
    if (Tools.isXpow())
      Tools.ParseSoap(broker, null);

    this.m_broker = broker;

    string version = l(broker, m_INFO_FEED);

    string feedlink = "";

    string rowlink = broker.GetAttr("rowlink");
    string row = broker.GetAttr("row");
    // sheetname holds the spreadsheet's name attribute, and worksheetname holds the sheetname
    // attribute.
    string sheetname = broker.GetAttr("name");
    string id = broker.GetAttr("id");
    string worksheetname = broker.GetAttr("sheetname");

    // Without rowlink, row is required together with either id or both names. getWorksheetListfeed
    // reads those same attributes from the broker itself.
    if (!String.IsNullOrEmpty(rowlink))
      feedlink = rowlink;
    else if (!String.IsNullOrEmpty(row) && (!String.IsNullOrEmpty(id) || (!String.IsNullOrEmpty(sheetname) && !String.IsNullOrEmpty(worksheetname))))
    {
      feedlink = getWorksheetListfeed(broker, version); 
      if (String.IsNullOrEmpty(feedlink))
        throw GoogleOpsException.getError("DeleteRowException", "The specified spreadsheet or worksheet cannot be found.");
    }
    else
      throw GoogleOpsException.getError("DeleteRowException", "You must specify (a) rowlink; (b) row and Id; or (c) row, name, and sheetname.");

    DataList headerList = new DataList();
    // A supplied etag makes the delete conditional on the row being unchanged; otherwise If-Match
    // * deletes whatever version is there.
    string etag = broker.GetAttr("etag");
    if (String.IsNullOrEmpty(etag))
      headerList.Add("If-Match", "*");
    else 
      headerList.Add("If-Match", broker.GetAttr("etag"));

    string wsInvokeUrl = null;
    try
    {
      // Any exception from the request is rethrown wrapped in rsbException.
      wsInvokeUrl = invokeMethod(GoogleSheetOps.m_DELETE, null, version, feedlink, headerList, "3.0");
    } catch (Exception ex)
    {
      if (!String.IsNullOrEmpty(wsInvokeUrl))
         throw new rsbException(wsInvokeUrl);
      else 
         throw new rsbException(ex);
    }   

    // Any non-empty reply body is treated as an error message; only an empty reply counts as
    // success.
    if (!String.IsNullOrEmpty(wsInvokeUrl))
      throw new rsbException(wsInvokeUrl);
    else
    {
      broker.SetAttr("success", "true");
      broker.SetRetVal("Row deleted.", null);
    }
  }

  /// <summary>
  /// Describes the inputs, with row numbers starting at 1 below the header row.
  /// </summary>
  public string DonNot()
  {
    StringBuilder sb = new StringBuilder();

    sb.Append(
    "<rsb:info desc='Delete a row from a Google worksheet. Note that this only works with worksheets containing column headers.'>"
  + AUTH
  + UID
  + TOK
  + SEC
  + CNS
  + "<input name=name       desc='The spreadsheet name. Not needed if specifying &apos;id&apos; or &apos;rowlink&apos;.' />"
  + "<input name=sheetname  desc='The worksheet name. Not needed if specifying &apos;id&apos; or &apos;rowlink&apos;.' default='sheet1' />"
  + "<input name=id         desc='The ID of the worksheet that you are updating. This can be obtained from the googleSheetListWorksheets operation. Not needed if specifying &apos;id&apos; or &apos;rowlink&apos;. Otherwise, if you know the ID, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; are required.'/>"
  + "<input name=rowlink    desc='The link for the row to be deleted. The can be obtained from the googleSheetQuery operation. If you know rowlink enter it to avoid extra requests to the server. If left empty the &apos;name&apos;, &apos;sheetname&apos; (or &apos;id&apos;) and &apos;row&apos;  are required. '/>"
  + "<input name=etag       desc='The ETag value for the row to be deleted. If provided, this will ensure that the row has not been subsequently updated. This can be obtained from the googleSheetQuery operation.' />"
  + "<input name=row        desc='The row # to be deleted. The column headers cannot be deleted so the first row of data is row 1.' />"
  + CT
  + "<output name=success   desc='Indicates the success of the operation.' />"
  + "</rsb:info>"
    );

    string result = sb.ToString();

    return result;
  }
  } // SheetDeleteRow
}
