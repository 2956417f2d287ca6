/*
 * Runs a select against an Excel Services workbook and writes the rows to a data context. Execute
 * sets the row limit, then either requests one page of a sheet range through the REST model API,
 * shrinking and retrying the page size on a 413 error, or sets select, filter, order-by and
 * skip-token properties for a search request. Result items come back through Receive, which
 * applies the limit and collects records in a shared list that MapColumns turns into rows with
 * headers. The rows@next value carries the resume position between pages.
 */
using System;

using MelmeTro;

namespace ExcelServices.ADO
{
internal class ExcelServicesQueryOps : QueryOperationsBase, IEntityReader, IDataStreamReceiver
{
  private ValueList records = new ValueList();
  private DataAccessOps parser = null;
  /// <summary>
  /// Records accepted so far; the non-REST path restores it from rows@next so the row limit spans
  /// pages.
  /// </summary>
  private int rowCount = 0;
  /// <summary>
  /// Effective row limit, where 0 means none.
  /// </summary>
  private int maxRows = 0;
  /// <summary>
  /// Rows skipped by the query's SKIP; getCellReference moves the first requested row by this
  /// amount.
  /// </summary>
  private int offset = 0;
  internal bool useRESTAPI = false;
  internal bool start = true;
  private int pageSize = 1000;
  /// <summary>
  /// Set when the table name maps to itself in the table ranges, meaning a whole sheet with no cell
  /// range.
  /// </summary>
  private bool wholeWorkbook = false;
  private int maxRowsSetting = 0;

	public string GetValue()
	{
  	string value="";

    return value;
	}
	
	public void Execute(RequestADOContext context)
	{
	  base.Initialize(context);
    useRESTAPI = StringUtilities.ParseBool(connProps.GetValue("useRESTAPI"), true);
    string strTable = getTableName();
    string url = connProps.GetValue("url");
    if (StringUtilities.IsNullOrEmpty(url))
    {
      throw MELMETROExceptions.GetException("adoQuery", "The URL is required", new object[0]);
    }
    if (StringUtilities.IsNullOrEmpty(strTable))
    {
      throw MELMETROExceptions.GetException("adoQuery", "The table name is required", new object[0]);
    }
    // Example: TOP 500 with MaxRows 200 gives 200; with no TOP, MaxRows 200 also gives 200.
    maxRows = (queryInfo.GetQuery().GetTop() > -1 ? queryInfo.GetQuery().GetTop() : 0);
    maxRowsSetting = StringUtilities.ParseInt(queryProps.GetValue("MaxRows"), 0);
    if (maxRowsSetting > 0) {
      if (maxRows > 0) {
        maxRows = (maxRowsSetting < maxRows ? maxRowsSetting : maxRows);
      } else {
        maxRows = maxRowsSetting;
      }
    }
		if(useRESTAPI)
		{
      // Loops only to retry after a 413 error; each pass rereads the pagination state kept in the
      // state store under the query's state key, so a size learned on one page carries over to
      // later pages.
      while (true)
      {
        StateStore ss = (StateStore)base.ctx.Get("statestore");
        string chunkPositionKey = ((IStateKeyProvider)queryProps).GetStateKey();
        ExcelServicesPaginationState ps = (ExcelServicesPaginationState)ss.Get(chunkPositionKey);
        if(ps != null)
        {
          pageSize = ps.getPageSize();
        }
        else
        {
          pageSize = StringUtilities.ParseInt(connProps.GetValue("pageSize"), 1000);
          if(pageSize == 0)
            throw new QueryResultException("Excel Services Error", "PageSize has to be greater than 0");
        }
        offset = (queryInfo.GetQuery().GetSkip() > -1 ? queryInfo.GetQuery().GetSkip() : 0);
        // Rows already read by earlier pages.
        int rowsOffset = StringUtilities.ParseInt(connProps.GetValue("rows@next"), 0);

        string[] cellRange = null;
        if (ExcelRangeUtils.IsCellReference(strTable))
        {
          cellRange = StringUtilities.Split(StringUtilities.Replace(ExcelRangeUtils.ParseCellReference(strTable)[1], ":", "|"), "|");
        }
        else
        {
          PropertyMap ranges = getTableRanges();
          PropertyMapIterator itRanges = ranges.Iterator();
          string sheetName = null;
          while (itRanges.HasNext())
          {
            string name = itRanges.Next().ToString();
            if (StringUtilities.EqualsIgnoreCase(name, strTable))
            {
              sheetName = ranges.Get(name).ToString();
              break;
            }
          }

          // The user can pass in the name of the sheets we return in the Table schema. This means
          // we have to check the schema we return here.
          if (sheetName == null)
          {
            throw new QueryResultException("Query", "The table or spread sheet'" + strTable + "' does not exist.");
          }
          else if (StringUtilities.AreEqual(sheetName, strTable))
          {
            // A name mapped to itself is a whole sheet, so no cell range is parsed and the row
            // checks below are skipped.
            wholeWorkbook = true;
          }
          else
          {
            cellRange = StringUtilities.Split(StringUtilities.Replace(ExcelRangeUtils.ParseCellReference(sheetName)[1], ":", "|"), "|");
          }
        }
        if (!wholeWorkbook)
        {
          int cellTopRow = StringUtilities.ParseInt(ParseCellCoordinate(cellRange[0])[1], 0);
          int cellBottomRow = StringUtilities.ParseInt(ParseCellCoordinate(cellRange[1])[1], 0);
          bool requestHeaders = StringUtilities.ParseBool(connProps.GetValue("header"), true);
          // Row numbers are the digits of each corner cell. Example: A1:C10 with headers, no skip
          // and 9 rows read gives 0+9+1 = 10, which returns before MapColumns.
          if ((offset + rowsOffset + cellTopRow - (requestHeaders ? 0 : 1)) >= cellBottomRow)
            return;

          if (maxRows > 0 && rowsOffset >= maxRows)
            return;

          // Example: A1:C10 with a page size of 1000 cuts the page size to 10.
          if (pageSize >= cellBottomRow - cellTopRow)
            pageSize = cellBottomRow;
        }

        string queryUrl = getResultsURL(rowsOffset);
        connProps.SetValue("queryURL", queryUrl);
        connProps.SetValue("format", connProps.GetValue("format"));

        try{
          context.Request(new ExcelServicesRESTApiGetRequest(), connProps, this);
        }catch(QueryResultException qre)
        {
          // A whole sheet or a one-row page is not retried.
          if(wholeWorkbook || pageSize == 1)
            throw;

          // A 413 drives a search for the largest accepted page: Point2 holds the largest size
          // that worked and Point1 the smallest that failed. Once the search is done, the last
          // good size is restored. Otherwise Point1 takes the failed size and the retry uses the
          // midpoint, so Point2 1000 and a failure at 1500 retry at 1250. Without any state, half
          // the size is saved.
          if(qre.GetDetails().Contains("413 Request Entity Too Large"))
          {
            if(ps != null && ps.IsValid())
              ps.setPageSize(ps.GetPoint2());
            else if(ps != null && ps.GetPoint2() != -1)
            {
              ps.SetPoint1(pageSize);
              ps.setPageSize(ps.GetPoint2() + (ps.GetPoint1() - ps.GetPoint2()) / 2);
            }
            else
            {
              ss.Add(chunkPositionKey, new ExcelServicesPaginationState(pageSize/2));
            }
            continue;
          }
          else
            throw;
        }

        // After a success the size grows by half until a failure, then the midpoint narrows the
        // gap. With no state, a success at 1000 saves 1500 with Point2 1000. With Point1 1500, a
        // success at 1250 moves Point2 to 1250 and the next size to 1375. A gap under 50 ends the
        // search.
        if (ps != null)
        {
          if (!ps.IsValid())
          {
            if (ps.GetPoint1() != -1 && ps.GetPoint2() != -1)
            {
              ps.SetPoint2(pageSize);
              ps.setPageSize(ps.GetPoint2() + (ps.GetPoint1() - ps.GetPoint2())/2);

              if (ps.GetPoint1() - ps.GetPoint2() < 50)
                ps.SetValid(true);
            }
            else
            {
              ps.setPageSize(pageSize + pageSize / 2);
              ps.SetPoint2(pageSize);
            }
          }
        }
        else
        {
          // A page of 1 grows to 2, since 1/2 is 0.
          ExcelServicesPaginationState newPS = new ExcelServicesPaginationState(pageSize + (pageSize == 1 ? 1 : (pageSize / 2)));
          newPS.SetPoint2(pageSize);
          ss.Add(chunkPositionKey, newPS);
        }
        break;
      }
    }
    else
    {
      if (parser == null)
        parser = new DataAccessOps();

      // The parser is reset with the query's filters before its select, order-by, count and filter
      // values are read.
      parser.Reset(filtersToQueryString(context, ((IEncryptableQuery)queryInfo.GetQuery()).EncryptQueryString()));
      parser.Setup(queryInfo.GetQuery());
      string selVal = parser.GetSelect();
      connProps.SetValue("skip", queryInfo.GetQuery().GetSkip() > -1 ? queryInfo.GetQuery().GetSkip().ToString() : "");
      string tableHref = StringUtilities.CombineUrl(url, createEntitySetHref(strTable));
      if(!StringUtilities.IsNullOrEmpty(selVal) && (selVal.IndexOf('*') > -1))
        selVal="";
      connProps.SetValue("select", selVal);
      connProps.SetValue("orderby", parser.getOrderBy());
      connProps.SetValue("count", parser.getCount());
      connProps.SetValue("filter", parser.getFilter());
      connProps.SetValue("tablehref", tableHref);
      connProps.SetValue("entityset", createEntitySetHref(strTable));
      connProps.SetValue("urltype", "search");
      // rows@next has the form nextUrl|rowCount, as written by Receive; the URL gives the skip
      // token and the count restores rowCount.
      if (!StringUtilities.IsNullOrEmpty(ctx.GetConnectionValue("rows@next")))
      {
        string[] rows = StringUtilities.Split(ctx.GetConnectionValue("rows@next"), true, "|");
        connProps.SetValue("skiptoken", trimSkipToken(rows[0]));
        rowCount = StringUtilities.ParseInt(rows[1], 0);
      }
      if (maxRows > 0 && rowCount >= maxRows)
        return;

      string cookies = connProps.GetValue("cookies");
      if (!StringUtilities.IsNullOrEmpty(cookies))
      {
        // The cookie value is everything after the 9 characters of SPOIDCRL=, up to the end of the
        // cookie string.
        int fedauth = cookies.IndexOf("SPOIDCRL=");
        if (fedauth > -1)
        {
          connProps.SetValue("cookiename", "SPOIDCRL");
          connProps.SetValue("cookievalue", StringCompat.Substring(cookies, fedauth + 9));
        }
      }
      context.Request(new ExcelServicesGetReqRequest(), connProps, this);
    }
    MapColumns();
  }
	
  /// <summary>
  /// Writes the collected records as rows to a new data context, with one column per defined range
  /// column plus any count or rows@next column, and rewraps any failure as a QueryResultException.
  /// </summary>
  private void MapColumns()
  {
    try
    {
      IDataContext cl = ctx.CreateConnection();

      bool ignoreCalcError = StringUtilities.ParseBool(ctx.GetConnectionValue("IgnoreCalcError"), true);

      LinkedHashMapDesigner<string,int> columnMap = new LinkedHashMapDesigner<string,int>();
      LinkedHashMapDesigner<int, string> reverseColumnMap = new LinkedHashMapDesigner<int, string>();
      cl.EnableRecords(true);

      string tableName = getTableName();
      ColumnValues[] columns = ExcelServicesConnection.getRangeValues(queryProps, queryProps.GetCatalog(), queryProps.GetSchema(), tableName);

      if (useRESTAPI)
      {
        // The header row is dropped only for a whole sheet, since a range page already starts
        // below the header.
        bool skipHeader = StringUtilities.ParseBool(connProps.GetValue("header"), true) && wholeWorkbook;
        for (int i = (skipHeader ? 1 : 0); i < records.Size(); i++)
        {
          ValueList reader = new ValueList();
          IRecord record = (IRecord)records.Get(i);

          for (int j = 0; j < columns.Length; j++)
          {
            ColumnValues column = columns[j];
            if (i == 0 || (skipHeader && i == 1)) {
              columnMap.Put(column.GetColumnReference(), j);
            }

            int type = column.GetColumnType();
            // Field names carry the column index: atom rows use c_j_v and c_j_fv, with c_v and
            // c_fv for column 0, while other formats use _j_v and _j_fv.
            string colName = j == 0 ? "_0_v" : "_" + j + "_v";
            string fColName = j == 0 ? "_0_fv" : "_" + j + "_fv";
            if (connProps.GetValue("format").Equals("atom"))
            {
              colName = j == 0 ? "c_v" : "c_" + j + "_v";
              fColName = j == 0 ? "c_fv" : "c_" + j + "_fv";
            }
            string val = record.GetValue(colName);
            if((val == null) || (type == 5) || (type == 6))
              val = record.GetValue(fColName);
            // With IgnoreCalcError on, which is its default, #REF! cells become null.
            if(ignoreCalcError && val != null && StringUtilities.AreEqual(val, "#REF!"))
              val=null;

            reader.PutColumn(j, val);
          }
          if (columnMap != null && reader != null) {
            // Only the last row of a range page gets the rows@next column, at the next free index,
            // holding rowCount plus the record's own rows@next value.
            if (i == records.Size() - 1 && !wholeWorkbook)
            {
              columnMap.Put("rows@next", columnMap.Size());
              reader.EnsureCapacity(columnMap.Size());
              int nextRows = StringUtilities.ParseInt(record.GetValue("rows@next"), 0);
              reader.SetColumn(columnMap.Get("rows@next"), (rowCount + nextRows).ToString());
            }
            cl.WriteHeaders(columnMap);
            cl.WriteRow(reader);
            ctx.KeepAlive();
          }
        }
      } else {
        string count = null;
        for (int u = 0; u < records.Size(); u++)
        {
          ValueList reader = new ValueList();
          IRecord record = (IRecord)records.Get(u);

          for (int i = 0; i < columns.Length; i++)
          {
            ColumnValues column = columns[i];
            if (u == 0)
            {
              columnMap.Put(column.GetColumnReference(), i);
              reverseColumnMap.Put(i, column.GetColumnReference());
              // The total count is read from the first record only, under count or odata:count.
              count = record.GetValue("count");
              if(StringUtilities.IsNullOrEmpty(count))
                count = record.GetValue("odata:count");
            }
            reader.Add(record.GetValue(reverseColumnMap.Get(i), 1));
          }
          // Added only when the query selects a count aggregate with an alias.
          if (!StringUtilities.IsNullOrEmpty(count) && !StringUtilities.IsNullOrEmpty(getCountField()))
          {
            if (u == 0) columnMap.Put(getCountField(), columnMap.Size());
            reader.Add(count);
          }
          if(u == records.Size() - 1 && record.GetValue("rows@next") != null)
          {
            int tmpInt = columnMap.Size();
            columnMap.Put("rows@next", tmpInt);
            reader.Add(record.GetValue("rows@next"));
          }
          if (columnMap != null && reader != null) {
            cl.WriteHeaders(columnMap);
            cl.WriteRow(reader);
            ctx.KeepAlive();
          }
        }
      }
    }catch(Exception ex)
    {
      throw new QueryResultException("Query", LogUtilities.GetMessage(ex));
    }
  }

    /// <summary>
    /// Returns the lower-cased alias of the first count aggregate that has one, or null; the
    /// iterator is disposed even if reading throws.
    /// </summary>
    private String getCountField() {
        if (queryInfo == null)
            return null;
        SelectionList<Selection> selections = queryInfo.GetQuery().GetSelections();
        SelectionIterator<Selection> selects = selections.Iterator();
        try {
            while (selects.MoveNext()) {
                Selection selection = selects.Current;
                if (selection is AggregateSelection)
                {
                    string function = selection.GetFunctionName();
                    if (!StringUtilities.IsNullOrEmpty(function) && StringUtilities.AreEqual(function, "count")
                        && !StringUtilities.IsNullOrEmpty(selection.GetAlias()))
                        return selection.GetAlias().ToLower();
                }
            }
        } finally {
            if (selects != null)
                ((IDisposable)selects).Dispose();
        }
        return null;
    }

  /// <summary>
  /// Accepts a result item while the row limit allows; on the REST path, rows read by earlier pages
  /// (taken from rows@next) count toward the limit.
  /// </summary>
  public void Receive(IDataContext item)
  {
    IRecord record = ((IRecordSource)item).GetRecord();
    int rows = 0;
    if(useRESTAPI) {
    	rows = rowCount + StringUtilities.ParseInt((string)ctx.Get("rows@next"), 0);
    } else {
    	rows = rowCount;
    }
    // A whole sheet accepts one row more, matching the header row that MapColumns drops: maxRows
    // 10 with nothing read before accepts 10 records for a range and 11 for a whole sheet.
    if (maxRows <= 0 || (wholeWorkbook ? rows <= maxRows : rows < maxRows))
    {
      rowCount++;
      if(!useRESTAPI)
      {
        if (start)
        {
          // We don't know ahead of time what names the columns will be, until we look at the
          // results.
          if(item.HasAttributes())
          {
            PropertyMap attributes = (PropertyMap)item.GetAttributeMap();
            string[] keys = item.GetAttributeNames();
            foreach (string key in keys)
            {
              // On the first item only, attributes named content_properties_x are copied under x.
              if (key.StartsWith("content_properties_"))
              {
                attributes.Put(StringCompat.Substring(key, 19), attributes.Get(key));
              }
            }
          }
          start = false;
        }
        string nextUrl = item.GetValue("meta:nextpage");
        if(!StringUtilities.IsNullOrEmpty(nextUrl))
        {
          item.SetValue("rows@next", nextUrl + "|" + rowCount);
        }
      }
      records.Add(record);
    }
  }

  /// <summary>
  /// Returns the next-page URL from $skiptoken= to its end.
  /// </summary>
  private static string trimSkipToken(string nextUrl)
  {
    string url="";
    int skipToken = nextUrl.IndexOf("$skiptoken=");
    url = StringCompat.Substring(nextUrl, skipToken);
    return url;
  }

  /// <summary>
  /// Builds the REST URL of the next page. A name found case-insensitively in the table ranges
  /// gives a Model/Ranges URL for the rows chosen by getCellReference, or a Model/Tables URL when
  /// it has no cell range. Otherwise a Ranges URL is built from the name's own range or from
  /// A1|Z100 of the sheet.
  /// </summary>
  private string getResultsURL(int rows)
  {
    string url = null;
  	string workbook = ctx.GetConnectionValue("tableName");
  	if (workbook == null)
  	{
    	workbook = getTableName();
  	}
  	if(ExcelRangeUtils.IsCellReference(workbook))
  	{
    	string[] sheet = ExcelRangeUtils.ParseCellReference(workbook);
    	workbook = sheet[0] + "!" + sheet[1];
  	}
	PropertyMap workbooks = getTableRanges();
	string range = null;
	if (workbooks != null && workbooks.Size() > 0) {
		PropertyMapIterator it = workbooks.Iterator();
		while (it.HasNext()) {
			string key = it.Next().ToString();
			if (StringUtilities.EqualsIgnoreCase(key, workbook)) {
				range = workbooks.Get(key).ToString();
				break;
			}
		}

		if(!StringUtilities.IsNullOrEmpty(range))
		{
		    string[] sheet = ExcelRangeUtils.ParseCellReference(range);
		    if(sheet[1] != null)
		    {
		        sheet[0] = ExcelRangeUtils.CleanTableName(sheet[0], true);
		        string ref1 = getCellReference(rows,
        	        	StringUtilities.Replace(sheet[1], ":", "|"));
			    string format = connProps.GetValue("url") + "/Model/Ranges({0})?$format={1}";
			    url = StringUtilities.FormatString(format, new string[] { ExcelRangeUtils.CleanTableName(sheet[0] + "!" + StringUtilities.UrlEncode(ref1), false), connProps.GetValue("format") });
	        }
            else
            {
			    string format = connProps.GetValue("url") + "/Model/Tables({0})?$format={1}";
			    url = StringUtilities.FormatString(format, new string[] { ExcelRangeUtils.CleanTableName(workbook, true), connProps.GetValue("format") });
		    }
	    }
	}
  	if (url == null) {
		if (!StringUtilities.IsNullOrEmpty(workbook) && ExcelRangeUtils.IsCellReference(workbook)) {
        	string[] sheet = ExcelRangeUtils.ParseCellReference(workbook);
          	sheet[0] = ExcelRangeUtils.CleanTableName(sheet[0], true);
          	string ref2 = getCellReference(rows,
                StringUtilities.Replace(sheet[1], ":", "|"));
          	string format = connProps.GetValue("url") + "/Model/Ranges({0})?$format={1}";
          	url = StringUtilities.FormatString(format, new string[] { ExcelRangeUtils.CleanTableName(sheet[0] + "!" + StringUtilities.UrlEncode(ref2), false), connProps.GetValue("format") });
		} else {
          	String tableName = ExcelRangeUtils.CleanTableName(workbook, true);
          	String ref3 = getCellReference(rows, "A1|Z100");
          	string format = connProps.GetValue("url") + "/Model/Ranges({0})?$format={1}";
          	url = StringUtilities.FormatString(format, new string[] { ExcelRangeUtils.CleanTableName(tableName + "!" + StringUtilities.UrlEncode(ref3), false), connProps.GetValue("format") });
		}
  	}
    return url;
  }

  /// <summary>
  /// Returns the page's corner cells as first|last. Example: A1|C100 with headers, no skip,
  /// rowOffset 0 and page size 1000 gives A2|C100; rowOffset 40, page size 20 and maxRows 50 give
  /// A42|C51, since 10 rows remain under the limit.
  /// </summary>
  private String getCellReference(int rowOffset, String cellRefs) {
     String[] refs = StringUtilities.Split(cellRefs, "|");
     String[] a = ParseCellCoordinate(refs[0]);
     String[] b = ParseCellCoordinate(refs[1]);
     int r1 = StringUtilities.ParseInt(a[1], -1);
     int r2 = StringUtilities.ParseInt(b[1], -1);
     String c1 = a[0];
     String c2 = b[0];

     int minRow = r1 + rowOffset;
     int maxRow = 0;
     bool header = StringUtilities.ParseBool(connProps.GetValue("header"), true);

     if (header)
       minRow ++;

     if (offset > 0)
       minRow += offset;

     if (maxRows > 0 && minRow + pageSize > r2)
     {
        maxRow = r2;
     }
     else
     {
        int temp = pageSize;
    	if (maxRows > 0)
	      temp = maxRows - rowOffset;

    	maxRow = minRow + (temp < pageSize ? temp : pageSize) - 1;

    	if (maxRow >= r2)
    	  maxRow = r2;
    }

    String rowRange = c1 + minRow + "|" + c2 + maxRow;
    return rowRange;
  }

  /// <summary>
  /// Splits a cell into letters and digits, ignoring other characters: $B$12 gives B and 12, and
  /// null gives null.
  /// </summary>
  private static String[] ParseCellCoordinate(String coordinate) {
	if (coordinate == null) {
	  return null;
	}
	TextBuffer characters = new TextBuffer();
	TextBuffer numbers = new TextBuffer();
	for (int i = 0; i < coordinate.Length; i++)
	{
		char character = coordinate[i];

		if (character >= 'a' && character <= 'z')
		{
			characters.Append(character);
		}
		else if (character >= 'A' && character <= 'Z')
		{
			characters.Append(character);
		}
		else if (character >= '0' && character <= '9')
		{
			numbers.Append(character);
		}
	}
	String[] range = new String[2];
	range[0] = characters.ToString();
	range[1] = numbers.ToString();
	return range;
  }
}
}
