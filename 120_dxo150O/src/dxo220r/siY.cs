/*
 * Requests one named report and emits its title row and then its body rows. lj validates the
 * inputs, builds a query string from the dates and the names in t, sends the request, and passes
 * the body to ReadTitle and then ReadRows. Both use an OC parser that calls back into this object,
 * and both write column values through SetColumnValues. SetColumnValues takes its width from
 * columnCount, which ReadTitle sets with CountColumns, so ReadTitle must run before ReadRows.
 */
using System;
using NtIo;
using Fmh;



namespace dxo220r {

internal class SiY : Snf, Jr, SY{
  /// <summary>
  /// Holds the number of report columns; it is -1 until ReadTitle counts them from the first parsed
  /// row.
  /// </summary>
  protected internal int columnCount; 
  /// <summary>
  /// Lists the input property names forwarded as query parameters; the three date names are
  /// formatted separately in lj and skipped in its loop.
  /// </summary>
  public static String[] t = new String[] { "Date", "fromDate", "toDate", 
    "PaymentsOnly", "contactId", "bankAccountId", "periods", "timeframe", 
    "standardlayout", "trackingOptionID", "trackingOptionID1", "trackingOptionID2", 
    "trackingCategoryID", "trackingCategoryID2"};


  public String Vq(){
    String result = "";
    return result;
  }


  public void lj(XWG data) {
    h(data);
    var queryParams = new DCO<String>();

    if (nG.FR(M)) {
      throw new BL("XeroOpsReceiveReport",
        "Resource must be set."); 
    }

    String url = "https://api.xero.com/" +
      "api.xro/2.0/Reports/" + M;

    XAX props = data.kq();
    props.nt(data.kA());

    if (nG.FI(M,"ProfitAndLoss")) {
      ValidateProfitAndLoss(props);
    }

    if (nG.FI(M, "BalanceSheet")) {
      // BalanceSheet accepts periods and timeframe only as a pair.
      var hasPeriods = !nG.FR(props.nS("periods"));
      var hasTimeframe = !nG.FR(props.nS("timeframe"));
      if ((hasPeriods && !hasTimeframe) || (hasTimeframe && hasPeriods == false)) {
        throw new BL("ReceiveReport", 
          "Periods and Timeframe must be provided together");
      }
    }

    // Each date is parsed and rewritten as yyyy-MM-dd before quoting.
    if (nG.FR(data.mA("Date"))==false)
      queryParams.Add("Date=" + nG.SQ(BW.W(props.nS("Date"), false, true)
        .fY("yyyy-MM-dd")));
    if (nG.FR(props.nS("fromDate")) == false)
      queryParams.Add("fromDate=" + nG.SQ(BW.W(props.nS("fromDate"), false, true)
        .fY("yyyy-MM-dd")));
    if (nG.FR(props.nS("toDate")) == false)
      queryParams.Add("toDate=" + nG.SQ(BW.W(props.nS("toDate"), false, true)
        .fY("yyyy-MM-dd")));
    // Every other name in t that has a value becomes name=value, in the order of t.
    foreach (var name in t) {
      var upperName = name.ToUpper();
      if (upperName.Equals("DATE") || upperName.Equals("FROMDATE") || upperName.Equals("TODATE"))
        continue;

      if (nG.FR(props.nS(name)) == false)
        queryParams.Add(name + "=" + nG.SQ(props.nS(name)));
    }

    if (queryParams.Ck() > 0) {
      url += "?";
      for (int i = 0; i < queryParams.Ck(); i++) {
        if (i > 0) url += "&";
        url += queryParams.Ge(i);
      }
    }

    J(props);

    var request = new SX(props);
    request.on(url);
    request.M("application/xml");
    request.dr(E());


    p(request, M, true);

    var client = new Xk(request);

    var output = new XE();
    client.U(output);
    // A failure sets y and goes to U but does not return, so whatever output captured is still
    // parsed below.
    try {
      client.K();
    } catch (BL e) {
      y = true;
      U(data, e, output, client.w());
    }
    finally {
      SiO.d(data,client.w());
      client.o();
    }
    var response = output.p();
    // The title is read first because it sets columnCount, which ReadRows needs.
    ReadTitle(response, data);
    ReadRows(response, data);

  }


  protected internal int rowCount = 0; 
  protected internal int page = -1; 
  protected internal int offset = -1; 

  public void ff(DCO<XAX> rows) {
  }


  public void fx(XWG data) {

    if (F==false)
      base.fx(data);
    else {
      rowCount++;

      // A page above 0 yields nextPage as page + 1; an offset of 0 or more replaces it with the
      // row's JournalNumber.
      if (page > 0) 
        data.SH("nextPage", nG.FY(page + 1));
      if (offset >= 0) 
        data.SH("nextPage", data.kB().nS("JournalNumber"));

      data.kI();
    }
  }

  private void ReadTitle(String response, XWG data) {
    var repeatElement = nG.FT(data.mA("TitleRepeatElement"), "");
    var parser = new OC(data);
    parser.N(this);

    try {
      parser.W(response, null, repeatElement, true);
    } catch (BL e) {
      throw e;
    }

    columnCount = -1;

    var rows = parser.R().N();
    XAX row;
    try {
      while (rows.MoveNext()) {
        row = rows.Current;
        // The column count is taken once, from the first row, whatever its row type.
        if (columnCount == -1) CountColumns(row);
        // Only the first Header row is emitted, tagged TitleData, and the loop then stops; pushRow
        // is set only when SkipReportHeader is 'false'.
        if (nG.FI(row.nS("rowtype"), "Header")) {
          SetColumnValues(row);
          data.SH("rowtype", "TitleData");
          if (nG.FI(data.mA("SkipReportHeader")
                         , "false")) 
            data.SH("pushRow", "true");
          var copyColumn = data.mA("CopyInputColumn");
          if (nG.FR(copyColumn) == false) 
            data.SH(copyColumn, data.mA(copyColumn));
          data.kI();
          break;
        }
      }
    }
    finally {
      // The enumerator is disposed whether the loop ends, breaks or throws.
      if (rows != null)
        rows.Dispose();  
    }
  }

  private void ReadRows(String response, XWG data) {
    var repeatElement = nG.FT(data.mA("RowsRepeatElement"), "");
    var parser = new OC(data);
    parser.N(this);

    try {
      parser.W(response, null, repeatElement, true);
    } catch (BL e) {
      throw e;
    }

    var rows = parser.R().N();
    XAX row;
    try {
      while (rows.MoveNext()) {
        row = rows.Current;

        // Each body row carries its column values, attribute id and value, row type and
        // pushRow=true; CopyInputColumn names an input value that is copied onto it.
        SetColumnValues(row);
        data.SH("attribute_id", row.nS("cells_cell_attributes_attribute_id"));
        data.SH("attribute_value", row.nS("cells_cell_attributes_attribute_value"));
        data.SH("rowtype", row.nS("rowtype"));
        data.SH("pushRow", "true");
        var copyColumn = data.mA("CopyInputColumn");
        if (nG.FR(copyColumn) == false)
          data.SH(copyColumn, data.mA(copyColumn));
        data.kI();
      }
    }
    finally {
      if (rows != null)
        rows.Dispose();
    }
  }

  /// <summary>
  /// Reads index digits from names such as 'cells_cell_3_value': the text from position 11 (just
  /// after 'cells_cell_') up to the last underscore is '3', so columnCount becomes 4. A BL thrown
  /// while parsing an index is ignored, and with no matching names columnCount is 1.
  /// </summary>
  private void CountColumns(XAX row) {

    var names = row.nH("cells_cell_*_value");
    int maxIndex = 0;
    foreach (String name in names) {
      int lastUnderscore = name.LastIndexOf('_');
      String index = name.Substring(11, lastUnderscore - 11); 
      try {
        int number = nG.FB(index, 0);
        if (number > maxIndex) maxIndex = number;
      } catch (BL) { }
    }

    columnCount = maxIndex + 1;
  }

  private void SetColumnValues(XAX row) {
    for (int i = 0; i < columnCount; i++) {
      // Column 0 has no index in its name, and the others use cells_cell_{i}_value; each value
      // goes to Q.Df under column_value with index i.
      var name = i == 0 ? "cells_cell_value" : "cells_cell_" + i + "_value";
      var value = row.nS(name);
      Q.Df("column_value", value, i);
    }
  }

  /// <summary>
  /// Checks only whether each value is non-null: periods and timeframe must come together, and
  /// toDate without fromDate passes only when periods is given.
  /// </summary>
  private void ValidateProfitAndLoss(XAX props) {
    var fromDate = props.nS("fromDate");
    var toDate = props.nS("toDate");
    var periods = props.nS("periods");
    var timeframe = props.nS("timeframe");

    var hasFromDate = fromDate != null;
    var hasToDate = toDate != null;
    var hasPeriods = periods != null;
    var hasTimeframe = timeframe != null;
    if ((hasPeriods && !hasTimeframe) || (hasTimeframe && hasPeriods == false)) {
      throw new BL("XeroReceiveReport",
        "Periods and Timeframe must be provided together.");
    }
    if (hasFromDate == false && hasToDate && hasPeriods == false) {
      throw new BL("XeroReceiveReport",
        "When using ToDate, FromDate must be provided too");
    }
  }

}



}
