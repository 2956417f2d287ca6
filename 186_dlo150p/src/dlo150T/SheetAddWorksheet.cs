/*
 * Creates a worksheet inside an existing spreadsheet. Execute resolves the spreadsheet's
 * worksheets feed from feedlink, id or name, then POSTs an entry built by
 * ConstructXmlUpdateRequest with the requested title and dimensions. It reports success once an
 * XML reply comes back.
 */
namespace dlo150T
{
    using System;
    using System.Text;
    using System.Net.Sockets;
    using System.Timers;

    internal class SheetAddWorksheet : dlo150T.GoogleSheetOps,dlo150T.yU { 

  // The name of this operation.
  public static string m_op = "sheetaddworksheet";

  /// <summary>
  /// Describes the inputs, including defaults of 10 rows and 10 columns; Execute itself applies no
  /// default.
  /// </summary>
  public string DonNot()
  {
    StringBuilder sb = new StringBuilder();

    sb.Append(
    "<rsb:info desc='Add a worksheet to an exisitng Google spreadsheet.'>"
  + AUTH
  + UID
  + TOK
  + SEC
  + CNS
  + "<input  name=name       desc='The spreadsheet name. If left blank the feedlink or id is required.' />"
  + "<input  name=feedlink   desc='The feed link of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.' />"
  + "<input  name=id         desc='The ID of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.'/>"
  + "<input  name=numColumns desc='Indicates the number of columns to be created in the worksheet.' default='10'/>"
  + "<input  name=numRows    desc='Indicates the number of rows to be created in the worksheet.' default='10'/>"
  + "<input  name=worksheet  desc='The name for the newly created worksheet.'/>"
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

    if (!String.IsNullOrEmpty(worksheetfeedlink))
      feedlink = worksheetfeedlink;
    else if (!String.IsNullOrEmpty(id))
      feedlink = m_SPREADSHEETS_URL + "worksheets/" + id.Substring(id.LastIndexOf("/") + 1) + "/private/full";
    else if (!String.IsNullOrEmpty(name))
    {
      feedlink = findFeedLink(broker, version);                        
      if (String.IsNullOrEmpty(feedlink))
        throw GoogleOpsException.getError("AddWorksheetException", "The specified spreadsheet or worksheet cannot be found.");
    }
    else
      throw GoogleOpsException.getError("AddWorksheetException", "The feed link, Id, or name must be specified.");

    string numRows = broker.GetAttr("numRows");
    string numColumns = broker.GetAttr("numColumns");
    string worksheet = broker.GetAttr("worksheet");

    // numRows and numColumns are passed as strings and only XML-encoded, so their format is up to
    // the caller. An empty worksheet name drops the title element.
    string vertexData = this.ConstructXmlUpdateRequest(worksheet, numRows, numColumns);

    string rsp = invokeMethod(GoogleSheetOps.m_POST, vertexData, version, feedlink, "3.0");

    // A non-XML reply is taken as error text and rethrown.
    if (rsp.StartsWith("<?xml") == false)
      throw new rsbException(rsp);

    GXp respDoc = null;

    respDoc = new GXp(broker, rsp);

    broker.SetAttr("success", "true");
    broker.SetRetVal("Worksheet added.", null);
  }

  } // SheetAddWorksheet
}
