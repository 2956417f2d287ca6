/*
 * Reads worksheet rows page by page through a row iterator kept in the state store between calls.
 * A cursor-type page provider hands the whole request to PagedRowsHandler instead. On the first
 * call it builds a worksheet range URL from the used column count, header row, id column and any
 * LIMIT or OFFSET, then creates and stores the iterator. Later calls that carry rows@next resume
 * the stored iterator at that offset. ProcessElements emits or skips up to PageSize rows per call
 * and sets the next page when a page fills.
 */
using System;
using System.Data;
using System.Dynamic;
using System.Collections.Generic;


namespace ExcelOnline.Settings {
  internal class WorksheetRowPager : WorkbookReader, IExecutor {

    private RowIterator _iterator;
    private int _idColumnIndex;
    private PageProvider _provider;
    private StateStore _stateStore;

    public void ExecuteRowQuery(ConnectorContext context) {
      Initialize(context);
      // Column 0 carries the table-level properties read below (other:lastColumn and
      // OTHER:HEADERINDEX).
      FieldDescriptor table = TableSchema.GetColumn(0);
      _provider = (PageProvider) Context.GetSetting("PageProvider");
      if (_provider is PageCursor) {
        Context.RunExecutor(new PagedRowsHandler(), RequestNode);
        return;
      }

      _stateStore = (StateStore) context.GetSetting("statestore");
      IteratorHolder resource = (IteratorHolder) _stateStore.Get("iterator");
      if (resource != null) {
        _iterator = resource.Iterator;
      }
      // Work happens only when no iterator exists yet or a next-page token is present; a stored
      // iterator with no token does nothing.
      if (_iterator == null || !ValueHelper.IsNullOrEmpty(RequestNode.GetValue("rows@next"))) {
        if (_iterator != null) {
          if (_iterator.HasNext()) {
            // The token is the row offset written by ProcessElements (_count + PageSize), so
            // numbering resumes where the previous page stopped.
            _count = ValueHelper.ToInt(RequestNode.GetValue("rows@next"));
            _offset = _count;
            ProcessElements();
          }
        } else {
          string baseUrl = GetDrivePath(null) + "/items/" + WorkbookId + "/workbook/worksheets/";
          int total = ReadUsedColumnCount(Context, RequestNode, baseUrl, SheetId);

          string lastColumn = table.GetProperty("other:lastColumn");
          ColumnIdMap = SqlBuilder.GetFilterValues();
          ConfigureRequest();

          // Header row index defaults to 1 when the property is missing or unparsable.
          HeaderRowIndex = ValueHelper.ParseInt(table.GetProperty("OTHER:HEADERINDEX"), 1);
          _idColumnIndex = FindIdColumnIndex();

          TextWriter uri = new TextWriter();
          uri.Append(baseUrl).Append(SheetId);
          string range = BuildRangeAddress(lastColumn, table);

          AppendRangeAddress(uri, range, _idColumnIndex, lastColumn, "" + total, table);
          RequestNode.SetValue("url", uri.ToString());
          // Maps each response's rowIndex to __startrow.
          RequestNode.SetValue("elementmap:path#", "json/rowIndex");
          RequestNode.SetValue("elementmap:name#", "__startrow");

          IExecutor request = new ODataRequestHandler();
          SetExternalToken(RequestNode, Sheet);
          _iterator = Context.CreateIterator(request, RequestNode);

          // Timeout defaults to 60; the iterator fetches five times PageSize per request while
          // ProcessElements emits PageSize per call.
          _iterator.SetBufferSize(1);
          _iterator.SetTimeout(ValueHelper.ParseInt(RequestNode.GetValue("Timeout"), 60));
          _iterator.SetPageSize(PageSize * 5);
          resource = new IteratorHolder();
          resource.Iterator = _iterator;
          // Stored so the next call with rows@next reuses the same iterator instead of reissuing
          // the request.
          _stateStore.Put("iterator", resource);
          ProcessElements();
        }
      }
    }

    /// <summary>
    /// Returns the range address or "" when no case applies. With a header, a used range has its
    /// start row moved down one in place to skip the header row. Without a used range and with no
    /// WHERE: offset 10 with limit 20 gives "10:30", offset alone runs to the sheet RowCount, and
    /// limit 50 with header row 1 and last column D gives "A1:D51". Without a header, the used
    /// range is returned as is, or LIMIT and OFFSET give "A1:" plus last column and row.
    /// </summary>
    protected internal string BuildRangeAddress(string lastColumn, FieldDescriptor table) {
      string range = "";
      int rangeLen, offsetLen;

      if (HasHeader) {
        if (UsedRange != null) {
          UsedRange.SetStartRow(UsedRange.GetStartRow() + 1);
          range = UsedRange.GetAddress();
        }
        
        if (UsedRange == null && Query.GetSelect().GetWhere() == null) {
          rangeLen = Query.GetSelect().GetLimit();
          offsetLen = Query.GetSelect().GetOffset();

          if (offsetLen > 0 && rangeLen > 0) {
            rangeLen = GetMaxRange(rangeLen + offsetLen);
            range = offsetLen + ":" + rangeLen;
          }
          else if (offsetLen > 0) {
            range = "" + offsetLen + ":" + Sheet.GetProperty("other:RowCount");
          }
          else if (rangeLen > 0) {
            range = "A" + HeaderRowIndex + ":" + table.GetProperty("other:lastcolumn") + GetMaxRange(HeaderRowIndex + rangeLen);
          }
        }
      }
      else {
        if (UsedRange != null) {
          range = UsedRange.GetAddress();
        }
        else if (Query.GetSelect().GetWhere() == null) {
          rangeLen = Query.GetSelect().GetLimit();
          offsetLen = Query.GetSelect().GetOffset();
          if (offsetLen > 0 || rangeLen > 0) {
            if (offsetLen > 0 && rangeLen > 0) {
              rangeLen += offsetLen;
            }
            else if (offsetLen > 0) {
              // With only an offset, the row bound is the sheet RowCount, or 400000 when that is
              // missing.
              rangeLen = ValueHelper.ParseInt(Sheet.GetProperty("other:RowCount"), 400000);
            }
            rangeLen = GetMaxRange(rangeLen);
            range = "A1:" + lastColumn + rangeLen;
          }
        }
      }
      return range;
    }

    /// <summary>
    /// Caps a row bound at 400000 and logs a warning when a log file is configured; smaller values
    /// pass through.
    /// </summary>
    private int GetMaxRange(int v) {
      if (v > 400000) {
        string logPath = Connection.GetSetting("logfile");
        if (!ValueHelper.IsNullOrEmpty(logPath)) {
          LogWriter.GetWriter(logPath).Log(LogWriter.Severity.WARNING, "The LIMIT and OFFSET of " + v + " exceeds the maximum Range supported by Excel Online. Setting Range to 400000 instead.");
        }
        return 400000;
      } else {
        return v;
      }
    }

    private int _offset = 0;
    private int _count = 0;

    /// <summary>
    /// Header mode increments _offset after each row and skips fully empty rows when there is no id
    /// column. Without a header, _offset is incremented first, so the first row is passed as 1.
    /// Rows rejected by FillRowRequest are skipped. A ConnectorException drops the stored iterator
    /// so the next call rebuilds it.
    /// </summary>
    private void ProcessElements() {
      int writes = 0;
      try {
        while (_iterator.HasNext() && writes < PageSize) {
          RowData element = _iterator.Next();
          writes++;

          if (HasHeader) {
            if (AreAllColumnsEmpty(element) && _idColumnIndex < 0) {
              _iterator.Skip();
            } else if (FillRowRequest(element, _offset, _idColumnIndex, HeaderRowIndex)) {
              _iterator.Emit(Context);
            } else {
              _iterator.Skip();
            }
            _offset++;
          } else {
            _offset++;
            if (FillRowRequest(element, _offset, _idColumnIndex, HeaderRowIndex)) {
              _iterator.Emit(Context);
            } else {
              _iterator.Skip();
            }
          }
          // A full page sets the next token; for example _count 0 and PageSize 100 give "100".
          if (writes == PageSize) {
            _provider.SetNextPage(ValueHelper.FormatInt(_count + PageSize));
          }
        }
      } catch (ConnectorException) {
        _stateStore.Remove("iterator");
        throw;
      }
    }


    public string GetDefaultValue() {
      return null;
    }
  }
}
