/*
 * Adds one row to a worksheet through its list feed. Execute picks the target feed from listfeed,
 * then id, then a sheetname lookup, and builds gsx column elements from the map:* inputs with
 * constructRow. It then POSTs them and returns the new row's edit link as rowlink. DonNot supplies
 * the operation's input and output description.
 */
namespace dlo150T
{
    using System;
    using System.Text;
    using System.Net.Sockets;
    using System.Timers;

    internal class SheetAddRow : dlo150T.GoogleSheetOps,dlo150T.yU { 

  // The name of this operation.
  public static string m_op = "sheetaddrow";

  public void Execute(rsbBroker broker)
  {
    if (Tools.isXpow())
      Tools.ParseSoap(broker, null);

    // The broker is stored on the instance before any request helper runs.
    this.m_broker = broker;

    string version = l(broker, m_INFO_FEED);

    string feedlink = "";

    string id = broker.GetAttr("id");
    string name = broker.GetAttr("name");
    string sheetname = broker.GetAttr("sheetname");
    string listfeed = broker.GetAttr("listfeed");
    string worksheetfeedlink = broker.GetAttr("feedlink");
    // A listfeed takes precedence over id, and id over the sheetname lookup. An id becomes its
    // list feed by swapping /worksheets/ for /list/ and appending /private/full.
    if (!String.IsNullOrEmpty(listfeed))
      feedlink = listfeed;
    else if (!String.IsNullOrEmpty(id))
      feedlink = id.Replace("/worksheets/", "/list/") + "/private/full";
    else if (!String.IsNullOrEmpty(sheetname) && (!String.IsNullOrEmpty(name) || !String.IsNullOrEmpty(worksheetfeedlink)))
    {
      feedlink = getWorksheetFeedLink(broker, version);                        
      if (String.IsNullOrEmpty(feedlink))
        throw GoogleOpsException.getError("AddRowException", "The specified spreadsheet or worksheet cannot be found.");
    }
    else
      throw GoogleOpsException.getError("AddRowException", "You must specify (a) listfeed, (b) row Id, (c) Id, (d) both the name and sheetname, or (e) sheetname and feedlink.");

    DataList headerList = new DataList();
    // Each map:X attribute's value names a column, lowercased and with _id renamed to id, and
    // attribute X supplies the cell value. For example, map:fname='Name' with fname='Ann' yields
    // <gsx:name>Ann</gsx:name>.
    string[] headers = broker.Definition.ListAttrs("map:*");
    // This flag stays true only while every mapped value is empty; a single non-empty value clears
    // it and lets the row be sent.
    bool foundNonEmpty = true;
    for (int i = 0; i < headers.Length; i++)
    {
      string hdrItem = broker.GetAttr(headers[i]).ToLower();
      if (hdrItem.Equals("_id"))
          hdrItem = "id";
      string hdrItemVal = broker.GetAttr(headers[i].Substring("map:".Length));
      if (!(String.IsNullOrEmpty(hdrItemVal)))
        foundNonEmpty = false;
      headerList.Add(hdrItem, hdrItemVal);
    }

    if (foundNonEmpty)
      throw GoogleOpsException.getError("AddRowException", "You cannot insert a row of empty data into a spreadsheet.");

    String vertexData = this.constructRow(headerList);

    string rsp = invokeMethod(GoogleSheetOps.m_POST, vertexData, version, feedlink, "3.0");

    // Any reply that is not an XML document is treated as error text and rethrown unchanged.
    if (rsp.StartsWith("<?xml") == false)
      throw new rsbException(rsp);

    GXp respDoc = null;

    respDoc = new GXp(broker, rsp);

    // The edit link of the created entry is what SheetDeleteRow accepts as rowlink.
    broker.SetAttr("rowlink", respDoc.getValue("/entry/link[@rel='edit']", "href"));

    broker.SetAttr("success", "true");
    broker.SetRetVal("Row added.", null);
  }

  /// <summary>
  /// Returns the rsb:info block describing the operation. The AUTH, UID, TOK, SEC, CNS and CT
  /// fragments are spliced in around the operation-specific inputs and outputs.
  /// </summary>
  public string DonNot()
  {
    StringBuilder sb = new StringBuilder();

    sb.Append(
    "<rsb:info desc='Add a new row to a Google worksheet. Note that this only works with worksheets containing column headers.'>"
  + AUTH
  + UID
  + TOK
  + SEC
  + CNS
  + "<input name=name         desc='The spreadsheet name. Required if id and listfeed are not specified.' />"
  + "<input name=sheetname    desc='The worksheet name. Required if id and listfeed are not specified.' default='sheet1' />"
  + "<input name=id           desc='The ID of the worksheet that you are updating. This can be obtained from the googleSheetListWorksheets operation. If you know the ID, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; or listfeed are required.'/>"
  + "<input name=listfeed     desc='The listfeed of the worksheet that you are updating. This can be obtained from the googleSheetListWorksheets operation. If you know the listfeed, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; or id are required.'/>"
  + "<input name=map:*        desc='The column values to add.' required=true />"
  + CT
  + "<output name=rowlink     desc='The link for the new row. This can be used for updating/deleting the row.'/>"
  + "<output name=success     desc='Indicates the success of the operation.' />"
  + "</rsb:info>"
    );

    string result = sb.ToString();

    return result;
  }

  } // SheetAddRow
}
