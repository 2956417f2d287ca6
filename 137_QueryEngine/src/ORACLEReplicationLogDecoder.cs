/*
 * Decodes logical-decoding output into ChangeRecords for ChangeStreamReader. TestDecodingDecoder
 * reads text lines in the test_decoding format one character at a time. Wal2JsonDecoder receives
 * callbacks from a ProviderSession walking wal2json JSON and builds one record per change entry.
 * Both place values by column name into a Values array laid out like the Columns set by the
 * reader, and both convert each text value by its reported type through ConvertValueFor. Kind is 0
 * for insert, 1 for update, 2 for delete and 4 for a commit line.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
  /// <summary>
  /// Columns must be set before ParseLine, since both decoders size Values and build their name
  /// lookups from it.
  /// </summary>
  internal abstract class ChangeDecoder
  {
		public IColumnInfo[] Columns;
    public abstract Queue<ChangeRecord> ParseLine(string str);
    public abstract object ConvertValueFor(string value, string typeName);
    public FunctionHelpers converter = new FunctionHelpers();
  }

  internal class ChangeRecord
  {
    internal int Kind;
    internal string TableName;
    /// <summary>
    /// One slot per entry in Columns; slots with no parsed value stay null.
    /// </summary>
    internal object[] Values;
  }

  internal class TestDecodingDecoder : ChangeDecoder
  {
    private int _offset;

    public TestDecodingDecoder(int offset)
    {
      _offset = offset;
    }

    private void AppendTo(bool toName, char ch, SqlBuilder name, SqlBuilder value)
    {
      if (toName)
        name.Py(ch);
      else
        value.Py(ch);
    }

    /// <summary>
    /// For a line whose LikeMatcher.F result is "INSERT: id[integer]:1 name[text]:'O''Brien'", it
    /// yields one record with id converted from "1" as integer and name set to O'Brien. It returns
    /// a queue of one record, or an empty queue for (no-tuple-data).
    /// </summary>
    public override Queue<ChangeRecord> ParseLine(string str)
    {
      Queue<ChangeRecord> records = new Queue<ChangeRecord>();
      ChangeRecord record = new ChangeRecord();
      int start;
      bool noTupleData = false;
      string insertPrefix = "INSERT: ";
      string updatePrefix = "UPDATE: ";
      string deletePrefix = "DELETE: ";
      string commitPrefix = "COMMIT";

      // COMMIT lines are checked before LikeMatcher.F is applied and carry no column data, so
      // their Values stay all null until the reader fills the xid.
      if (str.StartsWith(commitPrefix))
      {
        start = updatePrefix.Length;
        record.Kind = 4;
      }
      else
      {
        str = LikeMatcher.F(str, _offset);
        if (str.StartsWith(insertPrefix))
        {
          start = insertPrefix.Length;
          record.Kind = 0;
        }
        else if (str.StartsWith(updatePrefix))
        {
          start = updatePrefix.Length;
          record.Kind = 1;
        }
        else if (str.StartsWith(deletePrefix))
        {
          // "DELETE: " has the same 8-character length as the "UPDATE: " prefix used here.
          start = updatePrefix.Length;
          record.Kind = 2;
        }
        else
          throw new Exception("Unknown operation type, data: " + str);
      }

      record.Values = new object[base.Columns.Length];
      SyncHashtable<string, int> indexes = new SyncHashtable<string, int>();

      if (record.Kind == 0 || record.Kind == 1 || record.Kind == 2)
      {
        bool inSingleQuote = false;
        bool inDoubleQuote = false;
        bool inType = false;
        SqlBuilder nameBuf = new SqlBuilder();
        SqlBuilder valueBuf = new SqlBuilder();
        SqlBuilder typeBuf = new SqlBuilder();
        bool readingName = true;
        bool inOldKey = false;
        bool hadType = false;
        bool quoted = false;

        // Maps each column name to its slot. Names not in Columns are parsed but dropped.
        for (int i = 0; i < base.Columns.Length; i++)
          indexes.Put(base.Columns[i].mf(), i);

        try
        {
          // Runs one position past the end and reads a space there, so the last name:value pair is
          // flushed like the others.
          for (int pos = start; pos < str.Length + 1; pos++)
          {
            char ch = pos < str.Length ? str[pos] : ' ';
            // Single quotes open and close a value. Inside brackets they belong to the type name,
            // and inside double quotes they are literal.
            if (ch == '\'')
            {
              if (!inDoubleQuote)
              {
                if (inType && !inSingleQuote)
                  typeBuf.Py(ch);
                else if (inSingleQuote && pos + 1 < str.Length && str[pos + 1] == '\'')
                {
                  // A doubled quote inside a quoted value is one literal quote.
                  AppendTo(readingName, '\'', nameBuf, valueBuf);
                  pos++;
                }
                else
                  inSingleQuote = !inSingleQuote;
                // Marks the value as quoted, so a value written as 'null' is kept as text instead
                // of becoming a null.
                if (!readingName && inSingleQuote)
                  quoted = true;
              }
              else if (!inType)
                AppendTo(readingName, '\'', nameBuf, valueBuf);
            }
            else if (ch == '"')
            {
              if (!inSingleQuote)
              {
                if (inType && !inDoubleQuote)
                  typeBuf.Py(ch);
                else
                  inDoubleQuote = !inDoubleQuote;
              }
              else if (!inType)
                AppendTo(readingName, '"', nameBuf, valueBuf);
            }
            else if (ch == '[')
            {
              // Brackets outside quotes delimit the type, as in name[text]; a [ met inside a type
              // is kept as type text.
              if (!inDoubleQuote && !inSingleQuote)
              {
                if (inType)
                  typeBuf.Py(ch);
                else
                  inType = true;
              }
              else
                AppendTo(readingName, '[', nameBuf, valueBuf);
            }
            else if (ch == ']')
            {
              if (!inDoubleQuote && !inSingleQuote)
              {
                inType = false;
                if (readingName)
                  hadType = true;
              }
              else
                AppendTo(readingName, ']', nameBuf, valueBuf);
            }
            else if (ch == ' ')
            {
              // An unquoted space outside a type ends one pair. The value is stored if its column
              // is known and the pair is not in the old-key section, then all buffers reset for
              // the next name.
              if (!inDoubleQuote && !inSingleQuote && !inType)
              {
                string columnName = nameBuf.ToString();
                if (!hadType && columnName.Equals("(no-tuple-data)"))
                {
                  noTupleData = true;
                  break;
                }
                string value = valueBuf.ToString();
                string typeName = typeBuf.ToString();
                // Unquoted null is a SQL null, and a null value leaves its slot empty.
                if (!quoted && value.Equals("null"))
                  value = null;
                if (value != null && !inOldKey)
                {
                  if (indexes.ContainsKey(columnName))
                  {
                    int index = indexes.Get(columnName);
                    if (index == -1)
                      continue;
                    record.Values[index] = ConvertValueFor(value, typeName);
                  }
                }
                nameBuf.W(0);
                valueBuf.W(0);
                typeBuf.W(0);
                readingName = true;
                hadType = false;
                quoted = false;
              }
              else if (!inType)
                AppendTo(readingName, ' ', nameBuf, valueBuf);
            }
            else if (ch == ':')
            {
              if (!inDoubleQuote && !inSingleQuote && !inType)
              {
                // old-key: starts a section whose pairs are parsed but not stored, until
                // new-tuple: ends it. pos++ skips the character after the colon.
                if (!hadType && nameBuf.ToString().Equals("old-key"))
                {
                  inOldKey = true;
                  nameBuf.W(0);
                  pos++;
                }
                else if (inOldKey && !hadType && nameBuf.ToString().Equals("new-tuple"))
                {
                  inOldKey = false;
                  nameBuf.W(0);
                  pos++;
                }
                else
                  readingName = false;
              }
              else if (!inType)
                AppendTo(readingName, ':', nameBuf, valueBuf);
            }
            else if (inType)
              typeBuf.Py(ch);
            else if (readingName)
              nameBuf.Py(ch);
            else
              valueBuf.Py(ch);
          }
        }
        catch (Exception e)
        {
          // Any failure inside the scan is rethrown as a CdcException carrying the raw line.
          throw new CdcException("[TestDecoding]", "Failed to parse log data, raw value: " + str, e);
        }
      }

      if (!noTupleData)
        records.Enqueue(record);
      return records;
    }

    /// <summary>
    /// Maps the type name through MetaHelper.x to a type code and converts the text with the
    /// matching FunctionHelpers method. Codes not listed return the text unchanged, and a null
    /// value returns null.
    /// </summary>
    public override object ConvertValueFor(string value, string typeName)
    {
      int typeCode = MetaHelper.x(typeName);
      object raw = value;
      if (raw == null)
        return null;

      switch (typeCode)
      {
        case 10:
          return (short)converter.hG(raw, 0);
        case 11:
          return converter.hG(raw, 0);
        case 12:
          return converter.hv(raw, 0L);
        case 7:
        case 21:
          if (raw is string)
            raw = ChangeStreamReader.TrimNumericText((string)raw);
          return converter.tl(raw, new decimal(0));
        case 15:
          return converter.tE(raw, 0f);
        case 8:
          return converter.ta(raw, 0d);
        case 16:
          return converter.hr(raw, null);
        case 17:
          return converter.j(raw, null);
        case 5:
        case 6:
          return converter.ty(raw, null);
        case 3:
          return converter.hZ(raw, false);
      }
      return raw;
    }
  }

  /// <summary>
  /// Builds records from wal2json output through parser callbacks. Field holds the current nesting
  /// depth, raised in StartElement and lowered in EndElement. tmp collects the text passed to Value
  /// until the element ends.
  /// </summary>
  internal class Wal2JsonDecoder : ChangeDecoder, SessionOptions, ILogWriter
  {
    /// <summary>
    /// One queue for the decoder's lifetime. ParseLine returns this same object, so records still
    /// in it from an earlier line remain when the next line is parsed.
    /// </summary>
    private Queue<ChangeRecord> _records;
		private ChangeRecord _record;
    private int Field;
    private SqlBuilder tmp;
    public string Timestamp;
    private string root;
    private string kind;
    private ItemList<string> _columnNames;
    private ItemList<string> _columnValues;
    private ItemList<string> _columnTypes;
    private ItemList<string> _keyNames;
    private ItemList<string> _keyValues;
    private ItemList<string> _keyTypes;

    public Wal2JsonDecoder()
    {
      _records = new Queue<ChangeRecord>();
      Field = 0;
      _columnValues = new ItemList<string>();
      _columnNames = new ItemList<string>();
      _columnTypes = new ItemList<string>();
      _keyNames = new ItemList<string>();
      _keyValues = new ItemList<string>();
      _keyTypes = new ItemList<string>();
      tmp = new SqlBuilder();
    }

    /// <summary>
    /// Returns _records, into which EndElement enqueues a record each time a change entry closes.
    /// </summary>
    public override Queue<ChangeRecord> ParseLine(string str)
    {
			ProviderSession session = new ProviderSession((SessionOptions)this);
			session.e(str);
			session.H();
			return _records;
    }

    public void Value(string value)
    {
      tmp.Py(value);
    }

    public void OnStartObject()
    {
    }

    /// <summary>
    /// Handles the element that just ended by its depth: 2 keeps a timestamp, 3 finishes a change
    /// entry, 4 keeps its kind, 5 appends to the column list named by root, and 6 appends to the
    /// key list named by root. The depth then drops and tmp is cleared.
    /// </summary>
    public void EndElement(string name)
    {
      switch (Field)
      {
        case 2:
          if (StringUtil.Ay(name, "timestamp"))
            Timestamp = ReadField(tmp);
          break;
        case 3:
          try
          {
            // Builds the record from the collected lists. The lists are cleared afterwards so the
            // next entry starts empty, and a null result is not queued.
            _record = ParseLog(Columns, kind, _columnNames, _columnTypes, _columnValues, _keyTypes, _keyValues);
          }
          catch (Exception e)
          {
            throw new Exception("Failed to parse log data, raw value: ", e);
          }
          _columnValues.Clear();
          _columnNames.Clear();
          _columnTypes.Clear();
          _keyNames.Clear();
          _keyValues.Clear();
          _keyTypes.Clear();
          if (_record != null)
            _records.Enqueue(_record);
          _record = null;
          break;
        case 4:
          if (StringUtil.Ay(name, "kind"))
            kind = ReadField(tmp);
          break;
        case 5:
          if (StringUtil.Ay(root, "columnnames"))
          {
            _columnNames.Add(ReadField(tmp));
          }
          else if (StringUtil.Ay(root, "columnvalues"))
          {
            _columnValues.Add(ReadField(tmp));
          }
          else if (StringUtil.Ay(root, "columntypes"))
          {
            _columnTypes.Add(ReadField(tmp));
          }
          break;
        case 6:
          if (StringUtil.Ay(root, "keynames"))
          {
            _keyNames.Add(ReadField(tmp));
          }
          else if (StringUtil.Ay(root, "keyvalues"))
          {
            _keyValues.Add(ReadField(tmp));
          }
          else if (StringUtil.Ay(root, "keytypes"))
          {
            _keyTypes.Add(ReadField(tmp));
          }
          break;
      }
      Field--;
      tmp.W(0);
    }

    public void OnComment(int line, string text)
    {
    }

    public void OnWhitespace(string text)
    {
    }

    public void OnBoolean(string value)
    {
    }

    public void OnEndOfInput()
    {
    }

    /// <summary>
    /// Entering depth 3 starts a new entry. Depth 4 records the field name, while depth 5 records
    /// it only for the key arrays, so column-array items keep root as their parent name.
    /// </summary>
    public void StartElement(string name)
    {
      Field++;
			if (Field == 3)
				_record = new ChangeRecord();
			else if (Field == 4)
				root = name;
			else if (Field == 5 && (StringUtil.Ay(name, "keynames") || StringUtil.Ay(name, "keyvalues") || StringUtil.Ay(name, "keytypes")))
				root = name;
    }

    // wal2json
    private ChangeRecord ParseLog(IColumnInfo[] columns, string operation, ItemList<string> columnNames, ItemList<string> columnTypes, ItemList<string> columnValues, ItemList<string> keyTypes, ItemList<string> keyValues)
    {
      // Places values by column name into a Values array laid out like Columns. Deletes use the
      // key lists and other kinds use the column lists; either way the method returns null when
      // the relevant value list is empty.
      ChangeRecord record = new ChangeRecord();
      SyncHashtable<string, int> activeColumns = new SyncHashtable<string, int>();
      record.Values = new object[columns.Length];
      for (int index = 0; index < columns.Length; index++)
        activeColumns.Put(columns[index].mf(), index);

      // Any other kind string leaves Kind at its default 0.
      if (StringUtil.Ay(operation, "insert"))
        record.Kind = 0;
      else if (StringUtil.Ay(operation, "update"))
        record.Kind = 1;
      else if (StringUtil.Ay(operation, "delete"))
        record.Kind = 2;

      if (record.Kind == 2)
      {
        if (keyValues.CountItems() == 0)
          return null;
        // Key name, value and type are read at the same index of three parallel lists, with the
        // names taken from the _keyNames field. Keynames [id], keyvalues [5] and keytypes
        // [integer] put the converted 5 into the id slot.
        for (int i = 0; i < keyValues.CountItems(); i++)
        {
          object value = ConvertValueFor(keyValues.GetAt(i), keyTypes.GetAt(i));
          // Key values are placed by key column name, so the Values slots follow the Columns order.
          string keyName = _keyNames.GetAt(i);
          if (keyName != null && activeColumns.ContainsKey(keyName))
          {
            int target = activeColumns.Get(keyName);
            if (target != -1)
              record.Values[target] = value;
          }
        }
      }
      else
      {
        // Each column whose name appears in columnnames gets the value and type found at that
        // name's index. Names [name, id] with values [x, 5] fill the id slot with 5 and the name
        // slot with x; columns missing from the entry stay null.
        foreach (IColumnInfo column in columns)
        {
          if (columnValues.CountItems() == 0)
            return null;
          int target = activeColumns.Get(column.mf());
          if (target != -1 && columnNames.Contains(column.mf()))
          {
            int source = columnNames.IndexOf(column.mf());
            object value = ConvertValueFor(columnValues.GetAt(source), columnTypes.GetAt(source));
            record.Values[target] = value;
          }
        }
      }
      return record;
    }

    public override object ConvertValueFor(string value, string typeName)
    {
      int typeCode = MetaHelper.x(typeName);
      object raw = value;
      if (raw == null)
        return null;

      switch (typeCode)
      {
        case 10:
          return (short)base.converter.hG(raw, 0);
        case 11:
          return base.converter.hG(raw, 0);
        case 12:
          return base.converter.hv(raw, 0L);
        case 7:
        case 21:
          if (raw is string)
            raw = ChangeStreamReader.TrimNumericText((string)raw);
          return base.converter.tl(raw, new decimal(0));
        case 15:
          return base.converter.tE(raw, 0f);
        case 8:
          return base.converter.ta(raw, 0d);
        case 16:
          return base.converter.hr(raw, null);
        case 17:
          return base.converter.j(raw, null);
        case 5:
        case 6:
          return base.converter.ty(raw, null);
        case 3:
          return base.converter.hZ(raw, false);
      }
      return raw;
    }

    /// <summary>
    /// Returns null for an empty buffer or the bare word null. Text starting with a double quote
    /// goes through StringUtil.wq, and anything else is returned as it is.
    /// </summary>
    private static string ReadField(SqlBuilder buffer)
    {
      if (buffer == null || buffer.C() == 0)
        return null;
      string word = buffer.ToString();
      if (word.StartsWith("\""))
        return StringUtil.wq(word, true);
      if (StringUtil.Ay("null", word))
        return null;
      return word;
    }
	}
}
