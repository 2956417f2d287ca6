/*
 * Turns a stream of logical-replication log lines into typed change rows. An upstream reader
 * supplies rows holding an "xid" and a "data" column. HasRows hands each data line to a
 * ChangeDecoder, queues the ChangeRecords it returns, stamps each with the row's xid and, when
 * requested, a deleted flag, and filters them by Kind before exposing one as CurrentRecord.
 * GetValue then converts that record's raw values by the type code of the output column. The
 * constructor gives the decoder this reader's schema as its Columns, so decoder output and reader
 * ordinals share one layout.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
  internal class ChangeStreamReader : DataReader
  {
    /// <summary>
    /// Record most recently accepted by HasRows; GetValue and GetMappedValue index its Values by
    /// output ordinal.
    /// </summary>
    public ChangeRecord CurrentRecord;
    /// <summary>
    /// Counts accepted records, leaving out commit records (Kind 4) unless the decoder is a
    /// Wal2JsonDecoder.
    /// </summary>
    private int _rowCount;
    private ColumnDefinition3[] _schema;
    private IResultCursor _logCursor;
    public DataReader upstream;
    public ChangeDecoder decoder;
    public string label;
    /// <summary>
    /// Records decoded from the current upstream line that have not been handed out yet.
    /// </summary>
    private Queue<ChangeRecord> _pending = new Queue<ChangeRecord>();
    /// <summary>
    /// True when any requested column answers Xy(). It adds the deleted-flag column and lets delete
    /// records pass through HasRows.
    /// </summary>
    private bool _hasDeletedColumn = false;
    /// <summary>
    /// Ordinals of the upstream xid and data columns, -1 until HasRows looks them up by name on its
    /// first row.
    /// </summary>
    public int xidSourceIndex = -1;
    public int dataSourceIndex = -1;
    /// <summary>
    /// Positions of the appended xid and deleted-flag columns in _schema and in every record's
    /// Values; the deleted index stays -1 when that column is absent.
    /// </summary>
    public int xidOutputIndex = -1;
    public int syncDeleteOutputIndex = -1;
    public FunctionHelpers converter = new FunctionHelpers();

    public ChangeStreamReader(IColumnInfo[] outputSchema, IColumnInfo[] requestedSchema, IResultCursor logCursor, DataReader source, ChangeDecoder logDecoder)
    {
      foreach (IColumnInfo requested in requestedSchema)
      {
        if (requested.Xy())
        {
          _hasDeletedColumn = true;
          break;
        }
      }

      // The output columns plus one xid column, plus one more for the deleted flag: 4 output
      // columns give 5 slots, or 6 with the flag.
      int length = _hasDeletedColumn ? outputSchema.Length + 2 : outputSchema.Length + 1;
      ColumnDefinition3[] schema = new ColumnDefinition3[length];
      // Reads outputSchema[0], so at least one output column is needed. The loop finds the highest
      // source ordinal so the appended columns can be numbered after it.
      int maxOrdinal = outputSchema[0].mJ();
      for (int i = 0; i < outputSchema.Length; i++)
      {
        IColumnInfo col = outputSchema[i];
        schema[i] = new ColumnDefinition3(col.mJ(), col.mw(), col.mK(), col.mc(), col.mc(), col.mf(), col.mf(), col.mm(), col.mX(), col.mr(), col.mv(), col.mG(), false, false, false, true, false, false, false, col.Xs(), col.Xh(), ColumnMetadata.O(col));
        maxOrdinal = col.mJ() > maxOrdinal ? col.mJ() : maxOrdinal;
      }

      xidOutputIndex = outputSchema.Length;
      // The xid column takes ordinal maxOrdinal + 1 and type code 16, which GetMappedValue routes
      // through converter.hr; output ordinals 0 to 3 put xid at ordinal 4.
      schema[xidOutputIndex] = new ColumnDefinition3(maxOrdinal + 1, outputSchema[0].mw(), outputSchema[0].mK(), outputSchema[0].mc(), outputSchema[0].mc(), "xid", "xid", 16, 0, 10, 0, 0, false, false, false, true, false, false, false, "", null, null);
			if (_hasDeletedColumn)
			{
				syncDeleteOutputIndex = outputSchema.Length + 1;
				// The deleted flag takes the next ordinal and type code 3, which GetMappedValue
				// converts with converter.hZ and a false default.
				schema[syncDeleteOutputIndex] = new ColumnDefinition3(maxOrdinal + 2, outputSchema[0].mw(), outputSchema[0].mK(), outputSchema[0].mc(), outputSchema[0].mc(), "_cdatasync_deleted", "_cdatasync_deleted", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
			}

      _schema = schema;
      _logCursor = logCursor;
      upstream = source;
      decoder = logDecoder;
      // Makes the decoder size each record's Values to this full schema, so the xid and deleted
      // slots written in HasRows exist.
      decoder.Columns = schema;
    }

    public bool Read()
    {
      return false;
    }

    public bool HasRows()
    {
      if (upstream == null)
        return false;

      while (true)
      {
      // A new upstream line is decoded only once every record from the previous line has been
      // returned.
      if (_pending == null || _pending.Count == 0)
      {
        if (upstream.HasRows())
        {
          if (xidSourceIndex < 0 || dataSourceIndex < 0)
          {
            ColumnMetadataCollection sourceColumns = new ColumnMetadataCollection(upstream.GetColumns());
            xidSourceIndex = sourceColumns.IndexOfColumnByName("xid", null);
            dataSourceIndex = sourceColumns.IndexOfColumnByName("data", null);
          }
          string line = (string)upstream.GetValue(dataSourceIndex);
          // One upstream line may give several records, or none, in which case it moves on to the
          // next line.
          _pending = decoder.ParseLine(line);
          if (_pending.Count == 0)
            continue;
        }
      }

      // Reached when upstream reports no more rows and nothing is queued.
      if (_pending == null || _pending.Count == 0)
        return false;

      ChangeRecord record = _pending.Dequeue();
      // The xid comes from the upstream row that is still current, so all records parsed from one
      // line share the same xid.
      record.Values[xidOutputIndex] = upstream.GetValue(xidSourceIndex);
      if (_hasDeletedColumn)
        record.Values[syncDeleteOutputIndex] = record.Kind == 2;

      // Without the deleted column only kinds 0, 1 and 4 pass, so delete records (Kind 2) are
      // dropped. With it, Kind 2 records pass and carry true in the flag column.
      if (!_hasDeletedColumn && record.Kind != 0 && record.Kind != 1 && record.Kind != 4)
        continue;

      // Kind 3 records are never returned, whether or not the deleted column exists.
      if (record.Kind == 3)
        continue;

      if (record.Kind != 4 || decoder is Wal2JsonDecoder)
        _rowCount++;

      CurrentRecord = record;
      return true;
      }
    }

    public bool IsNull(int ordinal)
    {
      return false;
    }

    /// <summary>
    /// Closes the upstream reader and resets the log cursor, ignoring exceptions from either so
    /// that a failure in the first still lets the second run.
    /// </summary>
    public void Close()
    {
      if (upstream != null)
      {
        try
        {
          upstream.Close();
        }
        catch (Exception)
        {
        }
      }
      if (_logCursor != null)
      {
        try
        {
          _logCursor.Reset();
        }
        catch (Exception)
        {
        }
      }
    }

    public IColumnInfo[] GetColumns()
    {
      return _schema;
    }

		public object GetValue(int ordinal)
		{
			return GetMappedValue(ordinal, _schema[ordinal].mm());
		}

		/// <summary>
		/// A null value stays null. Otherwise the type code picks a converter method and its
		/// default, and codes not listed return the stored object unchanged. Codes 7 and 21 first
		/// strip the text around the number with TrimNumericText.
		/// </summary>
		public object GetMappedValue(int ordinal, int typeCode)
		{
			object value = this.CurrentRecord.Values[ordinal];
			if (value == null)
				return null;

			switch (typeCode)
			{
				case 10:
					return (short)this.converter.hG(value, 0);
				case 11:
					return this.converter.hG(value, 0);
				case 12:
					return this.converter.hv(value, 0L);
				case 7:
				case 21:
					if (value is string)
						value = ChangeStreamReader.TrimNumericText((string)value);
					return this.converter.tl(value, new decimal(0));
				case 15:
					return this.converter.tE(value, 0f);
				case 8:
					return this.converter.ta(value, 0d);
				case 16:
				case 23:
					return this.converter.hr(value, null);
				case 17:
					return this.converter.j(value, null);
				case 5:
				case 6:
					return this.converter.ty(value, null);
				case 3:
					return this.converter.hZ(value, false);
			}
			return value;
		}

		public int FieldCount()
		{
			if (this._schema != null)
				return this._schema.Length;
			else
				return 0;
		}

    public int RowCount()
    {
      return _rowCount;
    }

    public void ApplyFilter(IVisitor2 filter)
    {
    }

		/// <summary>
		/// Finds the span from the first to the last character in the set + , - . 0-9 and passes
		/// its bounds to LikeMatcher.R. For "$1,234.50 USD" the forward scan stops at index 1 and
		/// the backward scan at index 8, giving p0 = 1 and p1 = 9 around "1,234.50".
		/// </summary>
		public static string TrimNumericText(string str)
		{
			int p = 0;
			bool digits = true;
			while (digits && p < str.Length)
			{
				char ch = str[p];
				switch (ch)
				{
					case '+':
					case ',':
					case '-':
					case '.':
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						digits = false;
						break;
					default:
						p++;
						break;
				}
			}

			int p0 = p;

			p = str.Length - 1;
			digits = true;
			// The backward scan stops at index 1 and never tests index 0. For an empty string it
			// is skipped and p1 becomes 0.
			while (digits && p > 0)
			{
				char ch = str[p];
				switch (ch)
				{
					case '+':
					case ',':
					case '-':
					case '.':
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						digits = false;
						break;
					default:
						p--;
						break;
				}
			}

			int p1 = p + 1;

			return LikeMatcher.R(str, p0, p1);
		}
	}
}
