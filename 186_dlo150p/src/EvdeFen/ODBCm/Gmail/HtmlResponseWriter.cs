/*
 * Renders written items as an HTML page streamed to the response: the first call writes the head,
 * each item becomes a table row, and every call flushes the buffered HTML. Columns are fixed by
 * the first item, sorted by name, and looked up again for each later row, so attributes that only
 * later items carry are not shown. WriteError appends an error table row, and Close ends the table
 * and page, writing the head too when nothing was written before. Initialize reads the ex_non_rss
 * option and must run before items arrive to affect the columns.
 */
using System;

namespace EvdeFen.ODBCm.Gmail
{
  /// <summary>
  /// Writes items to the response as an HTML table.
  /// </summary>
  internal sealed class HtmlResponseWriter : IResponseWriter, IItemWriter
  {
    #region Fields
    /// <summary>Whether a table is open.</summary>
    private bool tableOpen = false;

    /// <summary>Count of columns in the current row.</summary>
    private int columnCount = 0;

    /// <summary>Whether columns in the rss namespace are treated apart.</summary>
    private bool excludeNonRss = false;

    /// <summary>Whether the HTML head has been written.</summary>
    private bool headWritten = false;

    /// <summary>Names of the columns.</summary>
    private ItemList columns = null;

    /// <summary>HTML not yet written to the response.</summary>
    private TextBuffer buffer = new TextBuffer();

    /// <summary>Count of rows written.</summary>
    private int rowCount = 0;

    /// <summary>Header row of the table.</summary>
    private string headerRow = "";

    /// <summary>Current data row.</summary>
    private string dataRow = "";
    #endregion

    #region Constructors
    public HtmlResponseWriter()
    {
    }
    #endregion

    #region Methods
    /// <summary>
    /// The first item decides the column list and also fills the header row; later items only fill
    /// a data row from that same list.
    /// </summary>
    private void AppendRow(Item item)
    {
      if (columns == null)
      {
        columns = new ItemList();
        var names = item.GetAttributeNames(null, false);

        if (names.Size() > 0)
          names.Sort();

        for (var i = 0; i < names.Size(); i++)
        {
          var name = (string)names.ElementAt(i);
          var qualifiedName = ScriptUtil.ParseQualifiedName(name);

          // Names that do not parse as qualified names are left out; with ex_non_rss set, names
          // whose prefix is rss are left out as well.
          if (qualifiedName != null && (qualifiedName.Prefix == null || !qualifiedName.Prefix.Equals("rss") || !excludeNonRss))
          {
            columns.Add(name);
            headerRow = headerRow + "<th>" + ScriptUtil.HtmlEncode(qualifiedName.LocalName) + "</th>";
            dataRow = dataRow + "<td>" + FormatValues(item.GetValues(name, true)) + "</td>";
            columnCount++;
          }
        }
      }
      else
      {
        // Each later row reuses the first item's columns in the same order, so cells line up under
        // the header.
        for (var i = 0; i < columns.Size(); i++)
        {
          var name = (string)columns.ElementAt(i);
          dataRow = dataRow + "<td>" + FormatValues(item.GetValues(name, true)) + "</td>";
        }
      }
    }

    private void WriteHead(ScriptContext context)
    {
      string styleSheet = null;
      buffer.Append("<html>\n");
      buffer.Append("<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />");
      var useDefaultStyle = true;

      if (context != null)
      {
        var profile = context.FindItem("_profile");

        if (profile != null)
        {
          try
          {
            // The _profile item's value is HTML-encoded and used as a stylesheet link; any
            // exception while reading it is ignored.
            styleSheet = ScriptUtil.HtmlEncode(profile.GetValue(""));

            if (styleSheet != null)
            {
              useDefaultStyle = false;
              buffer.Append("<link href=\"" + styleSheet + "\" rel=\"stylesheet\" type=\"text/css\"></link>");
            }
          }
          catch (Exception)
          {
          }
        }
      }

      if (useDefaultStyle)
        buffer.Append("<style>table, td, th { font-family:verdana, arial; font-size:.85em; padding: 3; border:1px solid gainsboro; border-collapse: collapse} </style>\n");

      buffer.Append("</head>\n");
      buffer.Append("<body>\n");
    }

    /// <summary>
    /// Row text is rebuilt from scratch for each item, and only the header row of the first item is
    /// ever written.
    /// </summary>
    public void WriteItem(ScriptContext context, Item item)
    {
      columnCount = 0;
      rowCount++;
      headerRow = "<tr>";
      dataRow = "<tr>";

      if (!headWritten)
      {
        WriteHead(context);
        headWritten = true;
      }

      AppendRow(item);
      headerRow += "</tr>\n";
      dataRow += "</tr>\n";

      // Only the first item opens a table; if WriteError already opened one before any item, that
      // table is closed first so the data gets its own table with a header row.
      if (rowCount == 1)
      {
        if (tableOpen)
          buffer.Append("</table>");

        buffer.Append("<table>");
        buffer.Append(headerRow);
        tableOpen = true;
      }

      buffer.Append(dataRow);
      Flush(context);
    }

    /// <summary>
    /// The head is written here when no item or error came first, so an empty result still yields a
    /// complete HTML page.
    /// </summary>
    public void Close(ScriptContext context)
    {
      if (!headWritten)
      {
        WriteHead(context);
        headWritten = true;
      }

      if (tableOpen)
        buffer.Append("</table>");

      tableOpen = false;
      buffer.Append("</body>\n");
      buffer.Append("</html>\n");
      Flush(context);
    }

    /// <summary>
    /// Encodes and sends everything buffered since the last flush, and then starts an empty buffer;
    /// with no Response the text is dropped. Any failure is rethrown as a ScriptException.
    /// </summary>
    private void Flush(ScriptContext context)
    {
      try
      {
        var bytes = TextCodec.GetBytes(buffer.ToString());

        if (context.Response != null)
        {
          context.Response.Write(bytes);
          context.Response.Flush();
        }

        buffer = new TextBuffer();
      }
      catch (Exception ex)
      {
        throw new ScriptException("rsb:html_repsonse", "Unable to write HTML to the response.The write failed because of the following error." + ErrorUtil.GetMessage(ex));
      }
    }

    /// <summary>
    /// A single value is only HTML-encoded; several values are joined with commas, each first
    /// escaped with '/' for commas inside it so the separators stay distinct.
    /// </summary>
    private string FormatValues(ItemList values)
    {
      var result = "";

      if (values != null)
      {
        if (values.Size() == 1)
        {
          result = ScriptUtil.HtmlEncode((string)values.ElementAt(0));
        }
        else
        {
          for (var i = 0; i < values.Size(); i++)
          {
            if (i != 0)
              result = result + ",";

            result = result + ScriptUtil.HtmlEncode(ScriptUtil.Escape((string)values.ElementAt(i), new[] { ',' }, '/'));
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Error rows are added to the open table, or to a new table without a header row, and do not
    /// count as data rows.
    /// </summary>
    public void WriteError(ScriptContext context, ScriptException error)
    {
      var details = "";
      details += error.GetDetails();

      if (!headWritten)
      {
        WriteHead(context);
        headWritten = true;
      }

      if (!tableOpen)
      {
        buffer.Append("<table>\n");
        tableOpen = true;
      }

      buffer.Append("<tr><td>Error Code</td><td>Error Description</td></tr>\n");
      buffer.Append("<tr><td>" + ScriptUtil.HtmlEncode(error.GetCode()) + "</td>");
      buffer.Append("<td>" + ScriptUtil.HtmlEncode(details) + "</td></tr>");
      Flush(context);
    }

    /// <summary>
    /// Only sets the flag; the option is never cleared once set.
    /// </summary>
    public void Initialize(ScriptContext context)
    {
      if (ScriptUtil.HasFlag("ex_non_rss", context.Options))
        excludeNonRss = true;
    }
    #endregion
  }
}
