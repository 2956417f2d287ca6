/*
 * Streams row changes for one table out of a MySQL binary log as a data reader. It asks the
 * connection to run SYS_COM_BINLOG_DUMP for the current file, opens a BinlogReader on that file in
 * the download folder, and turns each matching rows event into result rows tagged I, U or D.
 * HasRows drives a state machine that downloads, scans events, steps through the rows of a batch
 * and follows rotate events to the next file. GetValue converts each row value to its output
 * column type and adds a log_pos cursor column, plus a _cdatasync_deleted flag when any source
 * column's Xy() is true. SetPosition must be called before the first HasRows, since the first dump
 * uses its values.
 */
namespace QueryEngine
{
internal class CdcResultSet : DataReader
{
  /// <summary>
  /// Builds the output schema: one definition per requested column, then log_pos, then
  /// _cdatasync_deleted only when a source column reports Xy(). The added columns copy fields from
  /// columns[0], so columns must not be empty.
  /// </summary>
  public CdcResultSet(DialectBase connection, TableInfo table, IColumnInfo[] columns, IColumnInfo[] sourceColumns)
  {
    foreach (IColumnInfo column in sourceColumns)
    {
      if (column.Xy())
      {
        this.includeDeleted = true;
        break;
      }
    }
    // Example: 4 requested columns give 5 definitions, or 6 with the deleted flag.
    var columnCount = this.includeDeleted ? (columns.Length + 2) : (columns.Length + 1);
    var definitions = new ColumnDefinition3[columnCount];
    var maxIndex = columns[0].mJ();
    this.columnMap = new int[columns.Length];
    for (var i = 0; i < columns.Length; i++)
    {
      var type = columns[i].mm();
      var precision = columns[i].mr();
      // Type 3 columns are declared as type 12, so GetMappedValue converts them through the long
      // branch, and they take their precision from mv() instead of mr().
      if (type == 3)
      {
        type = 12;
        precision = columns[i].mv();
      }
      definitions[i] = new ColumnDefinition3(columns[i].mJ(), columns[i].mw(), columns[i].mK(), columns[i].mc(), columns[i].mc(), columns[i].mf(), columns[i].mf(), type, columns[i].mX(), precision, columns[i].mv(), columns[i].mG(), false, false, false, true, false, false, false, columns[i].Xs(), columns[i].Xh(), ColumnMetadata.O(columns[i]));
      // Tracks the largest mJ() so the added columns get values past every real one; a maximum of
      // 7 gives log_pos 8 and the deleted flag 9.
      maxIndex = ((columns[i].mJ() > maxIndex) ? columns[i].mJ() : maxIndex);
      // Maps output column i to the first source column whose mf() matches under StringUtil.Ay;
      // with no match the entry stays 0.
      for (var j = 0; j < sourceColumns.Length; j++)
      {
        if (StringUtil.Ay(sourceColumns[j].mf(), columns[i].mf()))
        {
          this.columnMap[i] = j;
          break;
        }
      }
    }
    definitions[columns.Length] = new ColumnDefinition3(maxIndex + 1, columns[0].mw(), columns[0].mK(), columns[0].mc(), columns[0].mc(), "log_pos", "log_pos", 16, 0, 10, 0, 0, false, false, false, true, false, false, false, "", null, null);
    if (this.includeDeleted)
    {
      definitions[columns.Length + 1] = new ColumnDefinition3(maxIndex + 2, columns[0].mw(), columns[0].mK(), columns[0].mc(), columns[0].mc(), "_cdatasync_deleted", "_cdatasync_deleted", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
    }
    this.columnDefinitions = definitions;
    this.connection = connection;
    this.table = table;
  }

  /// <summary>
  /// Sets where the first dump starts and must precede HasRows. A position above 4 makes the reader
  /// resume there; otherwise it opens with -1.
  /// </summary>
  public void SetPosition(int serverId, string fileName, int position)
  {
    this.serverId = serverId;
    this.binlogFileName = fileName;
    this.binlogPosition = position;
  }

  public bool Read()
  {
    var result = false;
    return result;
  }

  /// <summary>
  /// Advances to the next row and reports whether there is one. State 1 downloads and opens the
  /// current file, 2 scans events for a matching non-empty rows event, and 3 steps through that
  /// event's rows. State 4 means the log is exhausted, and every later call returns false. Rotate
  /// events and batch ends recurse into HasRows, so the new state is handled within the same call.
  /// </summary>
  public bool HasRows()
  {
    if (this.state == 1)
    {
      // After a rotate the position is 4, so resume is false and the reader opens with -1.
      var resume = this.binlogPosition > 4;
      var request = new DbRequest(CommandParameter.A("SYS_COM_BINLOG_DUMP"), 4);
      var packetContext = new ConnectionContext2(null, request);
      var parameters = new ExecutionContext();
      parameters.Add(new IParameterItem("server_id", 11, this.serverId));
      parameters.Add(new IParameterItem("binlog_filename", 16, this.binlogFileName));
      parameters.Add(new IParameterItem("binlog_pos", 11, this.binlogPosition));
      parameters.Add(new IParameterItem("download_folder", 16, this.downloadFolder));
      DataReader dumpResult = null;
      try
      {
        // Only the success of this call matters here: its reader is closed in finally, and events
        // are then read from the file through BinlogReader.
        dumpResult = this.connection.lu(packetContext, parameters, 0);
      }
      catch (System.Exception ex)
      {
        // The wrapped error lists every dump parameter. Because state is still 1 when this throws,
        // a later call runs the dump again.
        throw new CdcException("[MySQLCDCResultSet]", StringUtil.wn("Failed to call SYS_COM_BINLOG_DUMP, error: {0}. Parameters: server_id={1}, binlog_filename={2}, binlog_pos={3}, download_folder={4}.", new[]
        {
          StringUtil.jE(ex),
          this.serverId.ToString(),
          this.binlogFileName,
          this.binlogPosition.ToString(),
          this.downloadFolder
        }), ex);
      }
      finally
      {
        if (dumpResult != null)
        {
          dumpResult.Close();
        }
      }
      this.reader = new BinlogReader();
      this.reader.Open(StringUtil.H(this.downloadFolder, this.binlogFileName), resume ? this.binlogPosition : -1);
      this.reader.SetParseRows(true);
      this.state = 2;
    }
    if (this.state == 2)
    {
      BinlogEvent binlogEvent;
      while ((binlogEvent = this.reader.ReadEvent()) != null)
      {
        if (binlogEvent is RowsEvent)
        {
          // The table map is looked up by TableIdValue and compared with table.A() and table.V().
          // Rows events for other tables are skipped without reading their row values.
          var tableMap = this.reader.GetTableMap(((RowsEvent)binlogEvent).TableIdValue);
          if (!(tableMap.TableName.Equals(this.table.A()) && tableMap.SchemaName.Equals(this.table.V())))
          {
            this.reader.SkipRemainingEvent();
          }
          else
          {
            this.reader.ReadRowValues();
            var rowsEvent = (RowsEvent)binlogEvent;
            // Codes 20, 23 and 30 become inserts, 21, 24 and 31 updates, and 22, 25 and 32
            // deletes; any other rows event code throws.
            switch (rowsEvent.EventType)
            {
              case 20:
              case 23:
              case 30:
                this.isDeleted = false;
                this.rows = rowsEvent.InsertRows;
                // Event timestamps are in seconds, so multiplying by 1000 gives the millisecond
                // text for UNIXMILIS; a timestamp of 5 becomes "5000".
                this.timestamp = TimeValueBox.n(string.Concat((rowsEvent.Timestamp * 1000L)), "UNIXMILIS");
                this.operation = "I";
                break;
              case 21:
              case 24:
              case 31:
                this.isDeleted = false;
                this.rows = rowsEvent.UpdateRows;
                this.timestamp = TimeValueBox.n(string.Concat((rowsEvent.Timestamp * 1000L)), "UNIXMILIS");
                this.operation = "U";
                break;
              case 22:
              case 25:
              case 32:
                // Without the deleted column, delete events are dropped; in C# this continue
                // resumes the while loop, not the switch.
                if (!this.includeDeleted)
                {
                  continue;
                }
                this.isDeleted = true;
                this.rows = rowsEvent.InsertRows;
                this.timestamp = TimeValueBox.n(string.Concat((rowsEvent.Timestamp * 1000L)), "UNIXMILIS");
                this.operation = "D";
                break;
              default:
                throw new CdcException("[MySQLCDCResultSet]", "The type of ROW_EVENT is unknown.");
            }
            // Events with no rows are passed over, so HasRows never returns true without a current
            // row.
            if (this.rows == null || this.rows.CountItems() == 0)
            {
              continue;
            }
            // Every row of the batch shares one cursor, built from the reader's next position
            // after this event.
            this.cursor = CdcResultSet.BuildCursor(this.binlogFileName, StringUtil.mQ(this.reader.GetNextPosition()));
            this.rowIndex = 0;
            this.rowCount++;
            this.state = 3;
            return true;
          }
        }
        else if (binlogEvent is RotateEvent)
        {
          // Closes the current file before passing its path to StringUtil.mK. It then points at
          // the next file at position 4 and returns to state 1 to download it. Each rotate adds
          // one nested HasRows call.
          this.reader.Close();
          StringUtil.mK(StringUtil.H(this.downloadFolder, this.binlogFileName));
          var rotateEvent = (RotateEvent)binlogEvent;
          this.binlogFileName = rotateEvent.NextFileName;
          this.binlogPosition = 4;
          this.state = 1;
          if (this.connection != null)
          {
            this.connection.W("This is a ROTATE_EVENT, will download the next binlog file: " + rotateEvent.NextFileName, 2);
          }
          return this.HasRows();
        }
      }
      // No events remain: state 4 makes this and every later call return false.
      this.state = 4;
    }
    if (this.state == 3)
    {
      // Example with 3 rows: successive calls return rows 0, 1 and 2; the next call finds rowIndex
      // 2 equal to 3 - 1 and goes back to scanning.
      if (this.rowIndex == this.rows.CountItems() - 1)
      {
        this.state = 2;
        return this.HasRows();
      }
      this.rowIndex++;
      this.rowCount++;
      return true;
    }
    return false;
  }

  public bool IsNull(int index)
  {
    var result = false;
    return result;
  }

  /// <summary>
  /// Closes the reader, if one was opened, and passes the current file's path to StringUtil.mK, as
  /// a rotate does.
  /// </summary>
  public void Close()
  {
    if (this.reader != null)
    {
      this.reader.Close();
      StringUtil.mK(StringUtil.H(this.downloadFolder, this.binlogFileName));
    }
  }

  /// <summary>
  /// Returns the definitions array itself, not a copy.
  /// </summary>
  public IColumnInfo[] GetColumns()
  {
    var result = this.columnDefinitions;
    return result;
  }

  /// <summary>
  /// Uses the definition's mm() value as the conversion type for GetMappedValue.
  /// </summary>
  public object GetValue(int index)
  {
    var result = this.GetMappedValue(index, this.columnDefinitions[index].mm());
    return result;
  }

  /// <summary>
  /// The last one or two indexes are synthetic. With the deleted column, the last returns isDeleted
  /// and the one before it returns the cursor; otherwise the last returns the cursor. Other indexes
  /// go through columnMap to the source row and are converted by type, and a null source value
  /// stays null.
  /// </summary>
  public object GetMappedValue(int index, int type)
  {
    object result;
    if (this.includeDeleted && index == this.columnDefinitions.Length - 1)
    {
      result = this.isDeleted;
    }
    else if ((this.includeDeleted && index == this.columnDefinitions.Length - 2) || (!this.includeDeleted && index == this.columnDefinitions.Length - 1))
    {
      result = this.cursor;
    }
    else
    {
      // This bound check uses the output index, before columnMap translates it.
      if (index >= this.rows.GetAt(this.rowIndex).Length)
      {
        result = null;
      }
      else
      {
        index = this.columnMap[index];
        var value = this.rows.GetAt(this.rowIndex)[index];
        if (value == null)
        {
          result = null;
        }
        else
        {
          switch (type)
          {
            case 2:
              result = this.helpers.hN(value, 0);
              break;
            case 10:
              result = (short)this.helpers.hG(value, 0);
              break;
            case 11:
              result = this.helpers.hG(value, 0);
              break;
            case 12:
              if (value is byte[])
              {
                var bytes = (byte[])value;
                // Byte arrays are read big-endian into a long; {0x01, 0x02} gives (1 << 8) + 2 =
                // 258.
                var number = 0L;
                var shift = 0;
                for (var position = bytes.Length - 1; position >= 0; position--)
                {
                  number += (long)bytes[position] << shift * 8;
                  shift++;
                }
                result = number;
                break;
              }
              result = this.helpers.hv(value, 0L);
              break;
            case 7:
            case 21:
              result = this.helpers.tl(value, default(decimal));
              break;
            case 15:
              result = this.helpers.tE(value, 0f);
              break;
            case 8:
              result = this.helpers.ta(value, 0.0);
              break;
            case 16:
            case 23:
              if (value is byte[])
              {
                result = StringUtil.jU((byte[])value);
                break;
              }
              result = this.helpers.hr(value, null);
              break;
            // Byte arrays are returned unchanged; strings go through StringUtil.jb.
            case 1:
              if (value is byte[])
              {
                result = value;
                break;
              }
              if (value is string)
              {
                result = StringUtil.jb((string)value);
                break;
              }
              result = this.helpers.F(value, null);
              break;
            case 17:
              {
                // The value must be a TimeParts here; any other type throws InvalidCastException.
                var time = (TimeParts)value;
                result = TimeValue.FromHmsFraction(time.Hours, time.Minutes, time.Seconds, time.Fraction);
                break;
              }
            case 5:
              if (value is DateTimeParts)
              {
                var parts = (DateTimeParts)value;
                var date = new TimeValueBox(parts.Year, parts.Month, parts.Day);
                date.z(1);
                result = date;
                break;
              }
              // An int is taken as a year, with month and day set to 1.
              if (value is int)
              {
                var date = new TimeValueBox((int)value, 1, 1);
                date.z(1);
                result = date;
                break;
              }
              result = this.helpers.ty(value, null);
              break;
            case 6:
              if (value is DateTimeParts)
              {
                var parts = (DateTimeParts)value;
                var dateTime = new TimeValueBox(parts.Year, parts.Month, parts.Day, parts.Hour, parts.Minute, parts.Second, parts.Microsecond);
                dateTime.n(dateTime.Ja());
                result = dateTime;
                break;
              }
              if (value is TimestampParts)
              {
                var stamp = (TimestampParts)value;
                // Example: Seconds 2 and Nanos 500 give epochTicks + 20,000,000 + 5,000 ticks.
                var epochTicks = 621355968000000000L;
                var ticksPerMillisecond = 10000L;
                // The fraction holds microseconds, the same value DATETIME keeps as Microsecond;
                // each microsecond is 10 ticks.
                result = new TimeValueBox(epochTicks + stamp.Seconds * 1000L * ticksPerMillisecond + stamp.Nanos * 10L);
                break;
              }
              result = this.helpers.ty(value, null);
              break;
            case 3:
              result = this.helpers.hZ(value, false);
              break;
            // Unlisted types return the source value as is.
            default:
              result = value;
              break;
          }
        }
      }
    }
    return result;
  }

  public int FieldCount()
  {
    var result = this.columnDefinitions.Length;
    return result;
  }

  public int RowCount()
  {
    var result = this.rowCount;
    return result;
  }

  public void ApplyFilter(IVisitor2 filter)
  {
  
  }

  /// <summary>
  /// Timestamp and operation belong to the event of the current batch and change only when HasRows
  /// moves on to another event.
  /// </summary>
  public object GetTimestamp()
  {
    var result = this.timestamp;
    return result;
  }

  public object GetOperation()
  {
    var result = this.operation;
    return result;
  }

  /// <summary>
  /// Example: file f and position 120 give "mysql_cdc,f,120".
  /// </summary>
  public static string BuildCursor(string fileName, string position)
  {
    var result = "mysql_cdc," + fileName + "," + position;
    return result;
  }

  /// <summary>
  /// Splits on the same comma that BuildCursor joins with.
  /// </summary>
  public static string[] SplitCursor(string cursor)
  {
    var result = LikeMatcher.C(cursor, ",");
    return result;
  }

  /// <summary>
  /// 1 download, 2 scan events, 3 inside a batch, 4 done.
  /// </summary>
  private int state = 1;

  private string downloadFolder = StringUtil.A();

  private int serverId;

  private string binlogFileName;

  private int binlogPosition;

  /// <summary>
  /// Set only in the constructor; it decides both whether the deleted column exists and whether
  /// delete events are returned.
  /// </summary>
  private bool includeDeleted = false;

  private BinlogReader reader;

  /// <summary>
  /// Rows of the current event; rowIndex points into this list.
  /// </summary>
  private ItemList<object[]> rows;

  private int rowIndex;

  private DialectBase connection;

  private TableInfo table;

  private ColumnDefinition3[] columnDefinitions;

  private string cursor;

  private FunctionHelpers helpers = new FunctionHelpers();

  private bool isDeleted;

  /// <summary>
  /// Counts rows returned by HasRows across all events and files.
  /// </summary>
  private int rowCount;

  /// <summary>
  /// Maps each output column index to its source row index.
  /// </summary>
  private int[] columnMap;

  private object timestamp;

  private string operation;
}
}
