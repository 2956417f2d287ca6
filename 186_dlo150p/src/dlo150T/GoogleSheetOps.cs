/*
 * Holds the shared lookup and request-building helpers that the sheet operation classes inherit.
 * The lookup methods fetch an Atom feed through invokeMethod, load the reply into a GXp, and walk
 * /feed/entry elements by 1-based index, comparing each title with a broker attribute. The builder
 * methods produce the Atom XML bodies that the operations POST. getWorksheetInfo also leaves the
 * matched worksheet's row count, column count and edit link in instance fields, so those fields
 * are only meaningful after that call on the same instance. The remaining helpers convert between
 * spreadsheet-style column letters and numbers.
 */
namespace dlo150T
{
  using System;
  using System.Collections;
  using System.Text;
  using System.Net.Sockets;
  using System.Timers;

  internal class GoogleSheetOps : dlo150T.SNM {

  // Namespace for Atom feeds.
  public static string m_ATOM_NAMESPACE = "http://www.w3.org/2005/Atom";

  // Namespace for Google Spreadsheets Extended Properties.
  public static string m_GSX_NAMESPACE = "http://schemas.google.com/spreadsheets/2006/extended";

  // Namespace for Google Spreadsheets data and elements.
  public static string m_GS_NAMESPACE = "http://schemas.google.com/spreadsheets/2006";

  // Namespace for Google Spreadsheets Batch 
  public static string m_BATCH_NAMESPACE = "http://schemas.google.com/gdata/batch";

  // SQL for the Google Spreadsheets List feed extended properties.
  public static string m_SQL_GSX_SCHEMA = "<ns prefix='gsx' name='http://www.opsvendor.example/ns?GoogleOpsEx/v2/' />";

  // The Google spreadsheets URL.
  public static string m_SPREADSHEETS_URL = "https://spreadsheets.google.com/feeds/";


  /// <summary>
  /// Passed as the second argument to l in each operation's Execute, which yields the version
  /// string sent with every request.
  /// </summary>
  public static string m_INFO_FEED = "wise";

  /// <summary>
  /// Set by getWorksheetInfo from the matched entry's gs:rowCount. It stays null, or keeps an
  /// earlier call's value, when no title matches.
  /// </summary>
  public string m_wsRowCount = null;
  public string m_wsColCount = null;
  /// <summary>
  /// Receives the edit link href of the matched worksheet, not an ETag header value.
  /// </summary>
  public string m_wsEtag     = null;

  /// <summary>
  /// Lists the spreadsheets at spreadsheets/private/full and returns the content src of the entry
  /// whose title equals the broker's name attribute. It returns an empty string when none matches.
  /// The loop does not stop at a match, so with duplicate titles the last one wins.
  /// </summary>
  protected internal string findFeedLink(rsbBroker broker, string version)
  {
    string result = "";

    string sheetname = broker.GetAttr("name");
    string wsurl = m_SPREADSHEETS_URL + "spreadsheets/private/full";
    string url = invokeMethod(GoogleSheetOps.m_GET, null, version, wsurl, "3.0");

    GXp resp = new GXp(broker, url);

    int TotalItems = resp.CountNodes("/feed/entry");

    // XPath positions start at 1, so i runs from 1 up to and including the count.
    for (int i = 1; i <= TotalItems; i++)
    {
      string items = resp.getValue("/feed/entry[" + i + "]/title", null);
      if (items.Equals(sheetname))
      {
        result = resp.getValue("/feed/entry[" + i + "]/content", "src");
      }
    }
    return result;
  }

  /// <summary>
  /// Calls the three-argument overload with getId false, so it returns the matched worksheet's
  /// content src. SheetAddRow and getWorksheetListfeed use that link as the row feed.
  /// </summary>
  protected internal string getWorksheetFeedLink(rsbBroker broker, string version)
  {
    string worksheetfeedlink = getWorksheetFeedLink(broker, version, false);

    return worksheetfeedlink;

  }

  /// <summary>
  /// Takes the worksheets feed from the feedlink attribute, or from findFeedLink by spreadsheet
  /// name, and scans its entries for a title equal to sheetname. getId chooses whether the entry's
  /// id or its content src is returned. The result is an empty string when no worksheet matches, or
  /// the empty or null feedlink when the spreadsheet itself was not found.
  /// </summary>
  protected internal string getWorksheetFeedLink(rsbBroker broker, string version, bool getId) 
  {
    string feedlink = broker.GetAttr("feedlink");

    if (String.IsNullOrEmpty(feedlink))
    {
        feedlink = findFeedLink(broker, version);

        if (String.IsNullOrEmpty(feedlink))
            return feedlink;
    }

    string url = invokeMethod(GoogleSheetOps.m_GET, null, version, feedlink, "3.0");
    string id = "";
    string sheetname = broker.GetAttr("sheetname");

    GXp resp = new GXp(broker, url);

    int WSCount = resp.CountNodes("/feed/entry");

    for (int i = 1; i <= WSCount; i++)
    {
      string items = resp.getValue("/feed/entry[" + i + "]/title", null);
      if (items.Equals(sheetname))
      {
        if (getId)
        {
          id = resp.getValue("/feed/entry[" + i + "]/id", null);
        }
        else
        {
          id = resp.getValue("/feed/entry[" + i + "]/content", "src");
        }
      }
    }
    return id;
  }

  /// <summary>
  /// Does the same lookup as getWorksheetFeedLink but returns the matched worksheet's cellsfeed
  /// href. As a side effect it fills m_wsRowCount, m_wsColCount and m_wsEtag.
  /// </summary>
  protected internal string getWorksheetInfo(rsbBroker broker, string version)
  {
    string result = "";

    string feedlink = broker.GetAttr("feedlink");

    if (String.IsNullOrEmpty(feedlink))
    {
        feedlink = findFeedLink(broker, version);

        if (String.IsNullOrEmpty(feedlink))
            return result;
    }

    string url = invokeMethod(GoogleSheetOps.m_GET, null, version, feedlink, "3.0");
    string sheetname = broker.GetAttr("sheetname");

    GXp resp = new GXp(broker, url);

    int WSCount = resp.CountNodes("/feed/entry");

    for (int i = 1; i <= WSCount; i++)
    {
      string items = resp.getValue("/feed/entry[" + i + "]/title", null);
      if (items.Equals(sheetname))
      {
        result = resp.getValue("/feed/entry[" + i + "]/link[@rel='http://schemas.google.com/spreadsheets/2006#cellsfeed']", "href");
        m_wsRowCount = resp.getValue("/feed/entry[" + i + "]/gs:rowCount", null);
        m_wsColCount = resp.getValue("/feed/entry[" + i + "]/gs:colCount", null);
        m_wsEtag     = resp.getValue("/feed/entry[" + i + "]/link[@rel='edit']", "href");
      }
    }
    return result;
  }

  /// <summary>
  /// Returns the edit link of one row. The list feed comes either from the id attribute (with
  /// /worksheets/ swapped for /list/ and /private/full appended) or from getWorksheetFeedLink. The
  /// query then asks for a single entry starting at the row attribute, so row=3 requests
  /// ?start-index=3&amp;max-results=1 and gets the third data row.
  /// </summary>
  protected internal string getWorksheetListfeed(rsbBroker broker, string version)
  {
    string id = broker.GetAttr("id");
    string url = "";

    if (String.IsNullOrEmpty(id))
    {
      url = getWorksheetFeedLink(broker, version);
    }
    else
    {
      url = id.Replace("/worksheets/", "/list/") + "/private/full";
    }

    // Holds the entry's edit href, not an ETag. It stays empty when the feed returns no entry, for
    // example when row is past the last row.
    string etag = "";

    url = url + "?start-index=" + broker.GetAttr("row") + "&max-results=1&orderby=";
    string wsInvokeUrl = invokeMethod(GoogleSheetOps.m_GET, null, version, url);

    GXp resp = new GXp(broker, wsInvokeUrl);

    int TotalItems = resp.CountNodes("/feed/entry");


    for (int i = 1; i <= TotalItems; i++)
    {
      etag = resp.getValue("/feed/entry[" + i + "]/link[@rel='edit']", "href");
    }


   return etag;
  }

  /// <summary>
  /// Builds a list-feed Atom entry with one gsx element per key of row, in the order row.Ids()
  /// yields them. Keys become element names and values become text, and both go through
  /// Tools.Encode. SheetAddRow passes lowercased column headers as the keys.
  /// </summary>
  public string constructRow(DataList row)
  {
    StringBuilder vertexdata = new StringBuilder();

    vertexdata.Append("<?xml version='1.0' encoding='UTF-8'?>");
    vertexdata.Append("<entry  xmlns='" + m_ATOM_NAMESPACE + "' xmlns:gsx='" + m_GSX_NAMESPACE + "'>");

    for (IEnumerator e = row.Ids(); e.MoveNext(); )
    {
      string key = (string)e.Current;
      vertexdata.Append("<gsx:" + Tools.Encode(key) + ">" + Tools.Encode(row.Get(key).ToString()) + "</gsx:" + Tools.Encode(key) + ">");
    }

    vertexdata.Append("</entry>");

    string result = vertexdata.ToString();

    return result;
  }

  /// <summary>
  /// Builds a single cell entry whose id and edit link are both the given id, with row, col and
  /// newValue on its gs:cell element.
  /// </summary>
  public string CreateBatchEntry(string id, string col, string row, string newValue)
  {
    StringBuilder vertexdata = new StringBuilder();
    vertexdata.Append("<?xml version='1.0' encoding='UTF-8'?>");
    vertexdata.Append("<entry  xmlns='" + m_ATOM_NAMESPACE + "' xmlns:gs='" + m_GS_NAMESPACE + "'>\n");
    vertexdata.Append("<id>");
    vertexdata.Append(Tools.Encode(id));
    vertexdata.Append("</id>\n");
    vertexdata.Append("<link rel=\"edit\" type=\"application/atom+xml\" href=\"" + Tools.Encode(id) + "\"/>\n");
    vertexdata.Append("<gs:cell row='" + Tools.Encode(row) + "' col='" + Tools.Encode(col) + "' inputValue='" + Tools.Encode(newValue) + "'/>\n");
    vertexdata.Append("</entry>\n");
    string result = vertexdata.ToString();
    return result;
  }

  /// <summary>
  /// Wraps each item of updateList (a DataList holding row, col and value strings) in a batch
  /// update entry, under a feed whose id is url. Each cell id is url plus /R{row}C{col}, so row 2,
  /// col 3 gives url/R2C3 and batch id 'Row2 Column3'.
  /// </summary>
  public string constructBatchPayload(string url, ArrayList updateList)
  {
    StringBuilder vertexdata = new StringBuilder();
    vertexdata.Append("<?xml version='1.0' encoding='UTF-8'?>");
    vertexdata.Append("<feed xmlns='" + m_ATOM_NAMESPACE + "' xmlns:batch='" + m_BATCH_NAMESPACE + "' xmlns:gs='" + m_GS_NAMESPACE + "'>");
    vertexdata.Append("<id>");
    vertexdata.Append(Tools.Encode(url));
    vertexdata.Append("</id>");
    for (int i = 0; i < updateList.Count; i++) {
        DataList cell = (DataList)updateList[i];
        string row = (String)cell.Get("row");
        string col = (String)cell.Get("col");
        string val = (String)cell.Get("value");
        string id = url + "/" + "R" + row + "C" + col;
        vertexdata.Append("<entry>");
        vertexdata.Append("<batch:id>Row" + row + " Column" + col + "</batch:id>");
        vertexdata.Append("<batch:operation type=\"update\"/>");
        vertexdata.Append("<id>");
        vertexdata.Append(Tools.Encode(id));
        vertexdata.Append("</id>");
        vertexdata.Append("<link rel=\"edit\" type=\"application/atom+xml\" href=\"");
        vertexdata.Append(Tools.Encode(id));
        vertexdata.Append("\"/>");
        vertexdata.Append("<gs:cell row='" + row + "' col='" + col + "' inputValue='" + Tools.Encode(val) + "'/>\n");
        vertexdata.Append("</entry>");
    }
    vertexdata.Append("</feed>");

    string result = vertexdata.ToString();

    return result;
  }

  /// <summary>
  /// Builds a worksheet entry carrying gs:rowCount and gs:colCount, leaving out the title element
  /// when title is null or empty. SheetAddWorksheet posts this entry to create a worksheet.
  /// </summary>
  public string ConstructXmlUpdateRequest(string title, string rowCount, string colCount)
  {
     StringBuilder vertexdata = new StringBuilder();
    vertexdata.Append("<entry xmlns=\"http://www.w3.org/2005/Atom\" xmlns:gs=\"http://schemas.google.com/spreadsheets/2006\">");    
      if(!String.IsNullOrEmpty(title)) vertexdata.Append("<title>" + Tools.Encode(title) + "</title>");    
    vertexdata.Append("<gs:rowCount>" + Tools.Encode(rowCount) + "</gs:rowCount>");
    vertexdata.Append("<gs:colCount>" + Tools.Encode(colCount) + "</gs:colCount>");
    vertexdata.Append("</entry>");
    string result = vertexdata.ToString();
    return result;
  }

  /// <summary>
  /// Keeps only the digits of chars and parses them, so 'B12' gives 12. When there are no digits,
  /// Int32.Parse receives an empty string and throws FormatException.
  /// </summary>
  public int getIntFromChars(char[] chars)
  {
    string s = "";

    for(int i=0;i<chars.Length;i++)
    {
      if(Char.IsDigit(chars[i]))
      {
        s += chars[i];
      }
    }
    return Int32.Parse(s);
  }

  /// <summary>
  /// Reads the letters of chars as a base-26 number with A=1 and ignores every other character. For
  /// 'AB12', arr becomes {1,2} and n=2, so the result is 1*26 + 2 = 28.
  /// </summary>
  public int getIntFrmLetters(char[] chars)
  {
    int[] arr;
    int num=0;
    int n = 0;

    arr = new int[chars.Length];
   
    for(int i=0;i<chars.Length;i++)
    {
      if(Char.IsLetter(chars[i]))
      { 
        // Subtracting 64 maps uppercase A..Z to 1..26.
        arr[n] = chars[i] - 64;
        n++;
      }
    }

    for(int j=0;j<n;j++)
    {
       num = num + (int)(arr[j]*Math.Pow(26,n-(j+1)));
    }
    return num;
  }

  /// <summary>
  /// Turns a zero-based column index into letters. The increment makes the index 1-based, then each
  /// pass takes (n-1)%26 as the next letter from the right and divides by 26. For 27, n becomes 28,
  /// which yields 'B' and then 'A', giving 'AB'; 0 gives 'A'.
  /// </summary>
  public string getExcelColLabel(int columnNumber)
  {
    StringBuilder dividend = new StringBuilder();
    columnNumber++;
    while (columnNumber > 0) {
        // Subtracting 1 before the modulo and the division lets 26 map to 'Z' rather than carrying
        // into a second letter.
        dividend.Insert(0, (char)('A' + ((columnNumber - 1) % 26)));
        columnNumber = (columnNumber - 1) / 26;
    }
   
    string result = dividend.ToString();

    return result;
  }

} // GoogleSheetOps
}
