/*
 * Feeds character buffers to tokenReader, whose start, value and end callbacks turn a JSON
 * document into rows. rowBuilder collects column names under rootPath and rowPath, and valueWriter
 * collects values under columnPath; each is drained into document nodes passed to rowSink or to
 * document.Ni. Until emitRow is set, values are keyed by path and index. After that, WriteColumn
 * takes the column name from the columnNames entry at columnIndex. stateStack captures nested
 * subtrees as single column values. Callback failures are kept in dhd and later callbacks return
 * early, while Parse rethrows tokenizer failures as CdcException.
 */
using System;

namespace QueryEngine
{
  internal class JsonRowReader : JsonPathHelper, ITextBufferWriter, ILogWriter
  {
    public static string ColumnNameKey = "columnname";
    public static int RowCount = 0;
    /// <summary>
    /// Compared with rowState; FlushValues builds an index map only when they are equal.
    /// </summary>
    public static int RowStateMarker = 1;
    protected internal JsonColumnList<string> columnNames;
    protected internal string rootPath;
    protected internal string rowPath;
    protected internal string columnPath;
    protected internal string nestedColumn;
    protected internal ConnectionContext3 columnLookup;
    protected internal ConnectionContext3 reverseLookup;
    private string columnNameField;
    private string columnPrefix;
    protected internal bool isSimple;
    protected internal JsonRowWriter rowBuilder;
    protected internal JsonRowWriter valueWriter;
    protected internal string currentKey;
    private JsonStateStack stateStack = new JsonStateStack();
    private string lastValue;
    protected internal JsonPathBuilder pathBuilder;
    protected internal bool hasColumns;
    /// <summary>
    /// When true, WriteColumn renames a column through reverseLookup if the name is found there.
    /// </summary>
    protected internal bool rowOpen;
    /// <summary>
    /// Set to RowStateMarker when a column container opens before emitRow is set.
    /// </summary>
    private int rowState;
    /// <summary>
    /// False while column names are gathered; once true, values are written against columnNames by
    /// index, and FlushValues starts emitting.
    /// </summary>
    internal bool emitRow;
    /// <summary>
    /// Position of the current value within a row; reset to -1 when a value container closes and
    /// incremented once for each value.
    /// </summary>
    internal int columnIndex;
    /// <summary>
    /// Token depth where the current column container opened, one lower for an object; the
    /// nested-column padding in EndElement reads tokenReader.I at this depth.
    /// </summary>
    internal int depthMark;
    internal bool matchDotted;
    protected internal ConnectionContext3 aliasMap;
    protected internal bool pendingRow;
    protected internal IDocumentEditor document;
    protected internal JsonTokenReader tokenReader;
    protected internal IPacketWriter rowSink;
    protected internal bool isObjectStart;
    protected internal bool isArrayStart;

    public void Parse(char[] buffer, int offset, int count)
    {
      g();
      p();
      try
      {
        tokenReader.d(buffer, offset, count);
      }
      catch (Exception ex)
      {
        // Only a message containing "Invalid JSON" gets the formatted "Expected json" error; any
        // other failure becomes a CdcException with code "500" and the same message text.
        if (StringUtil.jE(ex).Contains("Invalid JSON"))
        {
          string code = "500";
          string format = "{0} Expected json, but could not parse the response.";
          object[] args = new object[1];
          args[0] = StringUtil.jE(ex);
          throw JsonErrorFactory.n(code, format, args);
        }
        else
        {
          throw new CdcException("500", StringUtil.jE(ex));
        }
      }
    }

    public void EndInput()
    {
      // valueWriter.T() runs before g(), in that order, once the input ends.
      valueWriter.T();
      g();
    }

    public virtual void SetColumns(ConnectionContext3 columns)
    {
      columnLookup = C(columns, f, isSimple);
      // hasColumns is true only for a non-null map for which g() is above 0, although C(...) is
      // called in every case.
      hasColumns = columns != null && columns.g() > 0;
    }

    public virtual void Value(string value)
    {
      if (dhd != null)
      {
        return;
      }

      try
      {
        // tokenReader.T() picks the key: 5 clears it, 2 passes the value through
        // StringUtil.wq(value, true), and any other type keeps the raw value.
        if (tokenReader.T() == 5)
        {
          this.currentKey = null;
        }
        else if (tokenReader.T() == 2)
        {
          this.currentKey = StringUtil.wq(value, true);
        }
        else
        {
          this.currentKey = value;
        }

        if (!stateStack.S())
        {
          lastValue = value;
        }

        pendingRow = false;
      }
      catch (Exception ex)
      {
        dhd = ex;
      }
    }

    public virtual void StartElement(string token)
    {
      if (dhd != null)
      {
        return;
      }

      pendingRow = false;
      try
      {
        isObjectStart = false;
        isArrayStart = false;
        if (token.Equals("{"))
        {
          isObjectStart = true;
        }
        else if (token.Equals("["))
        {
          isArrayStart = true;
        }
        else
        {
          pathBuilder.I(token);
        }

        if (isObjectStart || isArrayStart)
        {
          // Opening a container first flushes pending column-name rows while emitRow is false, or
          // pending value rows when valueWriter.x() is false.
          if (!rowBuilder.x() && !emitRow)
          {
            this.FlushRows();
          }
          else if (!valueWriter.x())
          {
            FlushValues();
          }

          string path = pathBuilder.ToString();
          // Before emitRow, a container on rootPath starts a column-name row; every other
          // container may start a value row if it matches columnPath, after alias resolution when
          // matchDotted is set.
          if (!emitRow && JsonPathBuilder.C(rootPath, path))
          {
            rowBuilder.e(path);
          }
          else
          {
            if (matchDotted)
            {
              path = ResolveAlias(path);
            }

            if (JsonPathBuilder.C(columnPath, path))
            {
              valueWriter.e(path);
              depthMark = tokenReader.I() - 1;
              if (isObjectStart)
              {
                depthMark--;
              }

              // A container that starts a capture also advances columnIndex, so the captured
              // subtree fills one column.
              if (stateStack.S() && JsonPathHelper.Y(tokenReader, tokenReader.I() - 1))
              {
                stateStack.R(path);
                this.columnIndex++;
              }

              if (!emitRow)
              {
                rowState = RowStateMarker;
              }
            }
          }

          if (isArrayStart)
          {
            pendingRow = true;
          }

          if (!stateStack.S())
          {
            if (isArrayStart)
            {
              stateStack.Q(JsonPathHelper.W(tokenReader, tokenReader.I() - 2, null));
            }
            else if (isObjectStart)
            {
              stateStack.g(JsonPathHelper.W(tokenReader, tokenReader.I() - 2, null));
            }
          }
        }

        this.currentKey = null;
      }
      catch (Exception ex)
      {
        dhd = ex;
      }
    }

    public virtual void EndElement(string token)
    {
      if (dhd != null)
      {
        return;
      }

      bool isValue = false;
      // The depth is read before any handling, and depth 0 marks the end of the top-level value.
      int depth = tokenReader.I() - 1;
      try
      {
        if (!stateStack.S())
        {
          if (token.Equals("]"))
          {
            stateStack.W();
            // When a capture completes, its text is written as one column and the method returns,
            // skipping the path handling below; the finally block still clears lastValue.
            if (stateStack.B())
            {
              WriteColumn(stateStack.C(), stateStack.F());
              stateStack.O();
              return;
            }
          }
          else if (token.Equals("}"))
          {
            stateStack.d();
            if (stateStack.B())
            {
              WriteColumn(stateStack.C(), stateStack.F());
              stateStack.O();
              return;
            }
          }
          else if (StringUtil.wF(token) || tokenReader.T() != 0 && tokenReader.T() != 1)
          {
            if (!stateStack.B())
            {
              stateStack.I(token, lastValue);
            }
          }
        }
      }
      catch (Exception ex)
      {
        dhd = ex;
      }
      finally
      {
        lastValue = null;
      }

      string path = pathBuilder.ToString();
      if (token.Equals("}") || token.Equals("]") || depth == 0)
      {
        try
        {
          if (rowBuilder.x() && JsonPathBuilder.C(path, rowBuilder.n()))
          {
            rowBuilder.d();
            // The column-name row ends here. If an array is pending and JsonPathHelper.H is false
            // at this depth, emitRow is set and rowBuilder.W() runs before the flush.
            if (pendingRow && !rowBuilder.x() && rowBuilder.I() && !JsonPathHelper.H(tokenReader, depth))
            {
              emitRow = true;
              rowBuilder.W();
            }

            this.FlushRows();
            if (StringUtil.wF(rowPath) || JsonPathBuilder.C(rowPath, rootPath))
            {
              emitRow = true;
            }
          }
          else if (valueWriter.x() && (matchDotted && StringUtil.TL(valueWriter.n(), path + "/" + JsonPathHelper.X, true) || JsonPathBuilder.C(valueWriter.n(), path)))
          {
            if (StringUtil.wF(nestedColumn) || !token.Equals("}"))
            {
              valueWriter.d();
              this.columnIndex = -1;
              if (pendingRow && !valueWriter.x() && valueWriter.I() && !JsonPathHelper.H(tokenReader, depth))
              {
                valueWriter.W();
              }
            }
            else
            {
              // Example: with columnIndex 1 and tokenReader.I(depthMark) equal to 3, null values
              // are written at indexes 2 and 3 so short rows keep their width.
              while (this.columnIndex < tokenReader.I(depthMark))
              {
                this.columnIndex++;
                WriteColumn(nestedColumn, null);
              }
            }
          }
          else if (rowBuilder.I())
          {
            this.FlushRows();
          }

          pendingRow = false;
          // At the end of the top-level value, value rows are flushed and the path is reset.
          if (depth == 0)
          {
            FlushValues();
            pathBuilder.R();
          }
        }
        catch (Exception ex)
        {
          dhd = ex;
        }
      }
      else
      {
        if (StringUtil.wF(token))
        {
          isValue = true;
          // A scalar inside the row path ends one column-name row and opens the next at the same
          // path.
          if (rowBuilder.x() && JsonPathBuilder.C(path, rowBuilder.n()))
          {
            try
            {
              rowBuilder.d();
              this.FlushRows();
              rowBuilder.e(path);
            }
            catch (Exception ex)
            {
              dhd = ex;
            }
          }
          else if (valueWriter.x() && (stateStack.S() || stateStack.B()))
          {
            this.columnIndex++;
          }
        }
        else if (valueWriter.x() && !StringUtil.wF(nestedColumn))
        {
          if (matchDotted && StringUtil.TL(nestedColumn, path, true))
          {
            this.columnIndex++;
          }
          else if (JsonPathBuilder.C(nestedColumn, path))
          {
            this.columnIndex++;
          }
          else
          {
            // A key that matches neither form of nestedColumn is dropped from the path without
            // being written.
            pathBuilder.R();
            return;
          }
        }

        if (!emitRow && !isValue && JsonPathBuilder.C(path, rootPath))
        {
          // With no row open and no names gathered, rootPath is cut with LikeMatcher.R at its last
          // '/' and a row starts there; otherwise values start being emitted.
          if (!rowBuilder.x() && columnNames.O() == 0)
          {
            rootPath = LikeMatcher.R(rootPath, 0, rootPath.LastIndexOf('/'));
            rowBuilder.e(rootPath);
          }
          else
          {
            emitRow = true;
          }
        }

        if (!isValue && (tokenReader.T() == 1 || tokenReader.T() == 0))
        {
          pathBuilder.R();
        }
        else
        {
          try
          {
            // When a column is written while stateStack holds something, stateStack.O() runs.
            bool written = Emit();
            if (written && !stateStack.S())
            {
              stateStack.O();
            }
          }
          catch (Exception ex)
          {
            dhd = ex;
          }

          this.currentKey = null;
          // A value sitting directly in an array keeps the array's path for the next element.
          if (!(isValue && tokenReader.C(depth).Equals("[")))
          {
            pathBuilder.R();
          }
        }
      }
    }

    public void OnComment(int code, string text)
    {
    }

    public void OnWhitespace(string text)
    {
    }

    public void OnBoolean(string text)
    {
    }

    public void OnStartObject()
    {
    }

    public void OnEndOfInput()
    {
    }

    protected internal virtual bool Emit()
    {
      bool written = WriteColumn(pathBuilder.ToString(), this.currentKey);
      return written;
    }

    protected internal virtual bool WriteColumn(string path, string value)
    {
      if (rowBuilder.x())
      {
        // While a column-name row is open, a key on rowPath becomes a column name, renamed through
        // reverseLookup or prefixed with columnPrefix and ":" and added to columnNames.
        if (JsonPathBuilder.C(rowPath, path))
        {
          string column = this.currentKey;
          if (rowOpen && reverseLookup.ContainsKey(column))
          {
            column = (string)reverseLookup.U(column);
          }
          else if (!StringUtil.wF(columnPrefix))
          {
            column = columnPrefix + ":" + column;
          }

          columnNames.Add(column);
          rowBuilder.R(path, columnNameField, column);
          return true;
        }

        rowBuilder.x(path, value);
        return true;
      }

      // A path in columnLookup takes precedence over positional columns.
      if (hasColumns && columnLookup.ContainsKey(path))
      {
        valueWriter.R(path, (string)columnLookup.U(path), value);
        return true;
      }

      if (!valueWriter.x() || !stateStack.S() && !stateStack.B())
      {
        return false;
      }

      if (!emitRow)
      {
        valueWriter.x(path + "[" + this.columnIndex + "]", value);
      }
      else
      {
        // Example: with three names gathered, columnIndex 3 throws "Invalid column index (3) for
        // the identified columns (size = 3)."
        if (this.columnIndex < 0 || this.columnIndex >= columnNames.O())
        {
          throw new CdcException("JsonStreamRow", "Invalid column index (" + this.columnIndex + ") for the identified columns (size = " + columnNames.O() + ").");
        }

        if (matchDotted && !StringUtil.wF(nestedColumn))
        {
          valueWriter.R(nestedColumn + "[" + this.columnIndex + "]", columnNames.Ph(this.columnIndex), value);
        }
        else
        {
          valueWriter.R(path + "[" + this.columnIndex + "]", columnNames.Ph(this.columnIndex), value);
        }
      }

      return true;
    }

    private void FlushRows()
    {
      while (rowBuilder.I())
      {
        IDocumentNode node = document.NE();
        node.Gc(true);
        node.Gm(rowBuilder.W());
        node.Gf(rowBuilder.k());
        if (rowSink == null)
        {
          document.Ni();
        }
        else
        {
          rowSink.U(document);
        }
      }
    }

    private void FlushValues()
    {
      if (!emitRow)
      {
        return;
      }

      // Nothing is emitted before emitRow is set, so value rows pile up in valueWriter until then.
      while (valueWriter.I())
      {
        IDocumentNode node = document.NE();
        node.Gc(true);
        node.Gm(valueWriter.W());
        // The index map pairs each gathered column name with its position, then adds mapped
        // columns when valueWriter.k() holds more entries than columnNames; f lowercases those
        // mapped names.
        if (rowState == RowStateMarker)
        {
          ConnectionContext3 indexes = new ConnectionContext3();
          for (int i = 0; i < columnNames.O(); i++)
          {
            indexes.R(columnNames.Ph(i), (object)i);
          }

          if (hasColumns && valueWriter.k().g() > columnNames.O())
          {
            KeyEnumerator keys = columnLookup.e();
            while (keys.NN())
            {
              string key = (string)keys.NP();
              string column = f ? ((string)columnLookup.U(key)).ToLower() : (string)columnLookup.U(key);
              if (valueWriter.k().ContainsKey(column))
              {
                indexes.R(column, (object)(int)valueWriter.k().U(column));
              }
            }
          }

          node.Gf(indexes);
          valueWriter.A(indexes);
        }

        node.Gf(valueWriter.k());
        if (rowSink == null)
        {
          document.Ni();
        }
        else
        {
          rowSink.x(document);
        }
      }
    }

    private string ResolveAlias(string path)
    {
      // Matches are cached in aliasMap, and a path with no match resolves to an empty string.
      if (aliasMap.ContainsKey(path))
      {
        return (string)aliasMap.U(path);
      }

      if (StringUtil.TL(columnPath, path, true))
      {
        // A columnPath ending in JsonPathHelper.X is accepted only when JsonPathBuilder.A also
        // matches the path.
        if (!(columnPath.EndsWith(JsonPathHelper.X) && !JsonPathBuilder.A(path, columnPath, isSimple)))
        {
          aliasMap.R(path, columnPath);
          return columnPath;
        }
      }

      return "";
    }

    public void WriteChars(char[] buffer)
    {
      this.Parse(buffer, 0, buffer.Length);
    }

    public void WriteRange(char[] buffer, int offset, int count)
    {
      this.Parse(buffer, offset, count);
    }

    public void BeginDocument()
    {
    }

    public void EndDocument()
    {
      // Ending the document runs the same final flush as EndInput.
      EndInput();
    }
  }
}
