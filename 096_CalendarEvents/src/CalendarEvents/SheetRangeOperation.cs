/*
 * Fetches cells from one worksheet and writes them out row by row. Execute first sets the row and
 * column bounds from minrow/maxrow, from an A1-style range, or leaves them open with RowFiltered
 * when neither is given. It then works out a cells feed address from cellsfeed, id, or sheetname
 * with name or feedlink, adds a row or range query, and sends a version "3.0" GET request with
 * this object as the final argument. Kind-1 chunks reach OnBinaryChunk and go through
 * responseBuffer into feedRequest. ProcessCell stores each gs:cell value in Cells under an
 * R{row}C{col} key and, when RowFiltered is set, raises MaxRow and MaxColumn. After the request, a
 * saved pendingError is rethrown, and then the grid is walked from the first row and column up to
 * MaxRow and MaxColumn.
 */
using System;

namespace CalendarEvents {
  internal class SheetRangeOperation : SheetOperationBase, ICommand, IResponseReceiver, IOperationHandler {

    public static string SheetRange = "sheetrange";


    /// <summary>
    /// Keys look like "R2C3" for row 2, column 3. ProcessCell writes them with Cells.B and Execute
    /// reads them back with Cells.L.
    /// </summary>
    protected internal ConnectionStringReader  Cells = new ConnectionStringReader();
    protected internal bool ShowFormula = false;
    protected internal bool RowFiltered = false;
    /// <summary>
    /// A value of -1 means no upper bound yet. While MaxRow or MaxColumn is still -1, the output
    /// loops run zero times, unless ProcessCell raises them from the cells it receives.
    /// </summary>
    protected internal int  MaxRow = -1;
    protected internal int  MaxColumn = -1;

    private ResponseBuffer     responseBuffer = null;
    private FeedRequest        feedRequest = null;
    /// <summary>
    /// Holds a ServiceException caught inside OnBinaryChunk, so that Execute can rethrow it after
    /// SendRequestWithParams returns.
    /// </summary>
    private ServiceException   pendingError = null;

    public void  Execute(ContactWriter input) {
      if (StringUtil2.V()) {
        StringUtil2.xx(input, null);
      }
      this.Context = input; // Set map.

      string           authToken   = this.GetAuthToken(input, SheetOperationBase.S);
      string           range       = input.kJ("range");   // i.e. A1:C4
      string           minRow      = input.kJ("minrow");
      string           maxRow      = input.kJ("maxrow");
      int              firstRow    = 1;
      int              firstColumn = 1;
      bool             byRows      = false;
         // ShowFormula is shared with ProcessCell and decides whether cells keep their input value
         // or their shown value.
         ShowFormula =              StringUtil2.Nx(input.kJ("showformula"), false);

      // A minrow or maxrow input switches on row mode, and range is then ignored entirely.
      if (StringUtil2.LC(maxRow) == false ||
          StringUtil2.LC(minRow) == false) {
        byRows   = true;
        // Nv gets 1 and -1 as second arguments, the same as the firstRow and MaxRow starting
        // values.
        firstRow = StringUtil2.Nv(minRow, 1);
        MaxRow   = StringUtil2.Nv(maxRow, -1);
      }
      else {
      if (StringUtil2.LC(range) == false) {
        if (range.IndexOf(':') > -1) {
          // "a1:c4" splits into "A1" and "C4" after upper-casing. Any parts after the second one,
          // as in "A1:B2:C3", are not read.
          string[] parts     = range.Split(new char[]{':'});
          char[]   startCell = parts[0].ToUpper().ToCharArray();
          char[]   endCell   = parts[1].ToUpper().ToCharArray();

          // Both ends are checked before s and p read them, so a malformed reference stops with
          // GetRangeException before any request is sent.
          this.ValidateCellReference(startCell);
          this.ValidateCellReference(endCell);

          firstRow    = this.s(startCell);
          firstColumn =      p(startCell);
          MaxRow      = this.s(endCell);
          MaxColumn   =      p(endCell);
        }
        else{
          this.ValidateCellReference(range.ToCharArray());

          firstRow    = this.s(range.ToCharArray());
          firstColumn =      p(range.ToCharArray());
          // A single cell gives matching bounds, so "B3" produces exactly one row holding one
          // column.
          MaxRow      = firstRow;
          MaxColumn   = firstColumn;
        }
      }
      else{
        // With no range and no row limits, the bounds stay at -1 and are taken entirely from the
        // cells that arrive.
        RowFiltered = true;
      }
      }

      string   feedUri   = "";
      string   id        = input.kJ("id");
      string   name      = input.kJ("name");
      string   sheetName = input.kJ("sheetname");
      string   cellsFeed = input.kJ("cellsfeed");
      string   feedLink  = input.kJ("feedlink");

      // The address is chosen in this order: cellsfeed, then id, then sheetname together with name
      // or feedlink.
      if (StringUtil2.LC(cellsFeed) == false) {
        feedUri = cellsFeed;
      }
      else {
        if (StringUtil2.LC(id) == false) {
          feedUri = id.Replace("/worksheets/", "/cells/") + "/private/full";
        }
        else {
          if(StringUtil2.LC(sheetName) == false &&
             (StringUtil2.LC(name) == false || StringUtil2.LC(feedLink) == false)) {
            // An empty result means the spreadsheet or worksheet was not found, and the code
            // throws.
            feedUri = this.E(input, authToken); // Get the sheet URI.

            if (StringUtil2.LC(feedUri) == true) {
              throw ErrorFactory2.A("GetRangeException", "The specified spreadsheet or worksheet cannot be found.");
            }
          }
          else {
            throw ErrorFactory2.A("GetRangeException", "You must specify (a) Id, (b) sheetname and name,  or (c) sheetname and feedlink.");
          }
        }
      }

      if (byRows == true){
        // A maxrow larger than base.t is lowered to it. For example, maxrow "500" with base.t
        // "100" gives maxRow "100" and MaxRow 100, and that lowered value goes into the query.
        if (StringUtil2.Nv(maxRow, 0) > StringUtil2.Nv(base.t, 0)) {
          maxRow = base.t;
          MaxRow = StringUtil2.Nv(maxRow, -1);
        }

        // With minrow 2 and maxrow 10 this gives "?min-row=2&max-row=10". With only minrow it
        // gives "?min-row=2", and otherwise only the max-row part is added.
        if (StringUtil2.LC(minRow) == false &&
            StringUtil2.LC(maxRow) == false) {
          feedUri = feedUri + "?min-row=" + minRow + "&max-row=" + maxRow;
        }
        else {
        if (StringUtil2.LC(minRow) == false) {
          feedUri = feedUri + "?min-row=" + minRow;
        }
        else {
          feedUri = feedUri + "?max-row=" + maxRow;
        }
        }
        // In row mode MaxColumn is still -1, so setting RowFiltered lets ProcessCell raise it,
        // along with MaxRow, from the cells received. Columns still start from 1.
        RowFiltered = true;
      }
      else {
      // Add range restriction, if any.
      if (StringUtil2.LC(range) == false) {
        feedUri = feedUri + "?range=" + StringUtil2.Lu(range);
      }
      }

      // Create a SAX parser to call our handlers.
      feedRequest = new FeedRequest(input);
      feedRequest.A       (this);
      feedRequest.u       (null, "/feed/entry/", true);
      feedRequest.B       (true);

      // Both feedRequest and responseBuffer have to exist before the request is sent, because
      // OnBinaryChunk uses both of them.
      responseBuffer = new ResponseBuffer();

      string response = null;
      try {
        // This object is passed as the final argument, and it implements both IResponseReceiver
        // and IOperationHandler.
        response = this.SendRequestWithParams(GoogleServiceBase.GetMethod, null, authToken, feedUri, "3.0", this);  // Send get request to the cell feed URL.
      }
      catch (ServiceException e) {
        if (StringUtil2.LC(response) == false) {
          throw new ConnectorException(response);
        }
        else {
          throw new ConnectorException(e);
        }
      }

      // Any error saved during chunk handling stops Execute here, before any row is written.
      if (pendingError != null) {
        throw pendingError;
      }

      feedRequest.x();

      // Every coordinate inside the bounds produces an output, and a missing cell becomes "". For
      // A1:B2 with only A1 filled, row 1 gives A1's value and "", and row 2 gives two "" values.
      // Each row ends with a tY call labelled "row: n".
      for (int row = firstRow; row <= MaxRow; row++) {
        for (int column = firstColumn; column <= MaxColumn; column++) {
          string key   = "R" + row + "C" + column;
          object value = Cells.L(key);
          input.tD (W(column-1), value == null ? "" : value.ToString());
        }
        input.tY("row: " + row, null);
      }
    }

    public void   ProcessCell(ContactWriter input) {
      AttributeItemBase attrs = input.kl(); // Get the include parsed XML, if any.
      string row = attrs.GetAttr("gs:cell@row");
      string column = attrs.GetAttr("gs:cell@col");

      // Bounds are only raised in open or row mode. For example, cells at R5C2 and R3C7 give
      // MaxRow 5 and MaxColumn 7. In range mode, cells outside the range are still stored but
      // never written out.
      if (RowFiltered == true) {
        int rowNumber = StringUtil2.kQ(row);
        int columnNumber = StringUtil2.kQ(column);

        MaxRow = rowNumber > MaxRow ? rowNumber : MaxRow; // Last row read.
        MaxColumn = columnNumber > MaxColumn ? columnNumber : MaxColumn;
       }

      string key = "R" + row + "C" + column;
      string value = "";
      // With ShowFormula on and a non-empty inputValue, the input value is stored. With
      // ShowFormula on and inputValue empty, the value stays "". With ShowFormula off, the gs:cell
      // text is stored.
      if (StringUtil2.LC(attrs.GetAttr("gs:cell@inputValue")) == false &&
          ShowFormula == true) {
        value = attrs.GetAttr("gs:cell@inputValue"); // To get formulas
      }
      else {
        if (ShowFormula == false) {
          value = attrs.GetAttr("gs:cell"); // To evaluate formulas
        }
      }

      Cells.B       (key, value);
      attrs.ClearAttrs("*"); // Clear attrs after use.
    }

    private void ValidateCellReference(char[] cell) {
      // A reference must be letters followed by digits, and once a digit is seen only digits may
      // follow. "AB12" passes, "A1B" fails at B, and "1A" fails at A. Letters alone, such as "AB",
      // and an empty reference both pass.
      bool inLetters = true;

      for (int index = 0; index < cell.Length; index++) {
        char current = cell[index];

        if (inLetters == true) {
          if (char.IsDigit(current) == true) {
            inLetters = false;
          }
          else {
          if (char.IsLetter(current) == false) {
            throw ErrorFactory2.A("GetRangeException", "The range format was invalid. Use the format A1:C4 to specify a range.");
          }
          }
        }
        else {
        if (char.IsDigit(current) == false) {
          throw ErrorFactory2.A("GetRangeException", "The range format was invalid. Use the format A1:C4 to specify a range.");
        }
        }
      }
    }

    // IResponseReceiver
    public void  OnIntString(int code, string text) {
    }
    /// <summary>
    /// These IResponseReceiver callbacks, like OnIntString, have empty bodies, so nothing that
    /// arrives through them reaches Cells or the bounds.
    /// </summary>
    public void  OnStringIntString(string first, int code, string second) {
    }
    public void  OnIntWithText(int code, string text) {
    }
    public void  OnInt(int code) {
    }
    public void  OnIntTextPair(int code, string text) {
    }
    public void  OnTextPair(string first, string second) {
    }
    public void  OnTextFlags(string text, bool[] flags) {
    }
    public void  OnBytesAndFlags(byte[] data, string first, string second, string third, bool[] flags) {
    }
    public void  OnText(string text) {
    }
    public void  OnSixFields(string first, string second, string third, string fourth, string fifth, bool flag) {
    }
    public void  OnIntFlag(int code) {
    }
    public void  OnTextIntText(string first, int code, string second) {
    }

    // IOperationHandler.

    public void  OnBinaryChunk(int kind, long offset, int length, byte[] data) {
      // Chunks of any other kind are ignored. A ServiceException is kept in pendingError instead
      // of being thrown, and a later one replaces an earlier one.
      if (kind == 1) { // Metadata.
        try {
          responseBuffer.m(data);
          feedRequest.j(responseBuffer.u());
        }
        catch (ServiceException e) {
          pendingError = e;
        }
      }
    }

    public string   Describe() {
      XmlBuilder       builder = new XmlBuilder();
      builder.XG("<rsb:info desc='Get a specified range of cells from a Google worksheet.'>");
      builder.XG(GoogleServiceBase.NamespaceDeclaration);
      builder.XG(GoogleServiceBase.AuthTokenInputDesc);
      builder.XG(GoogleServiceBase.EmailInputDesc);
      builder.XG(GoogleServiceBase.PasswordInputDesc);
      builder.XG(GoogleServiceBase.CommonInputsDesc);
      builder.XG("<input name=name        desc='The spreadsheet name.' />");
      builder.XG("<input name=sheetname   desc='The worksheet name.' default='sheet1' />");
      builder.XG("<input name=id          desc='The ID of this worksheet. This can be obtained from the googleSheetListWorksheets operation. If you know the ID, enter it to avoid the extra requests to the server. If left empty, the spreadsheet and worksheet names are required.' />");
      builder.XG("<input name=cellsfeed   desc='The cells feed of the worksheet. This can be obtained from the googleSheetListWorksheets operation. If you know the cellsfeed, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; or id are required.'/>");
      builder.XG("<input name=range       desc='The cell range you want to get (i.e. &apos;A1:C4&apos;, &apos;A1&apos). If the range is not specified, all cells will be returned.' />");
      builder.XG("<input name=minrow      desc='Specifies a minumum row number to return.'/>");
      builder.XG("<input name=maxrow      desc='Specifies a maximum row number to return.'/>");
      builder.XG("<input name=showformula desc='Whether to return the formula in a cell, or the cell&apos;s value.' />");
      builder.XG(GoogleServiceBase.ShareAuthTokenInputDesc);
      // The output is declared as *, because each row writes one value per column in the bounds
      // and not a fixed set of names.
      builder.XG("<output name=*          desc='Values of the cells within the specified range. Names of the output parameters will be the columns (i.e. a,b,c...aa,ab,ab...).' />");
      builder.XG("</rsb:info>");

      string           description = builder.ToString();
      return              description;
    }

  }
}
