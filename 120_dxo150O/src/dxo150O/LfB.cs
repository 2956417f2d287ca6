/*
 * Renders each record as one row of an HTML table and sends the HTML as it is built. The first
 * call of Kz, Ha or vu writes the page head. That head links a stylesheet taken from the context's
 * "_profile" record, or adds an inline default style when there is none. The first record fixes
 * the columns and writes the header row. Ha closes the table and the body, and vu writes an error
 * code and description as table rows. Every public write ends in Flush, which sends the buffered
 * text to context.bkg and starts a fresh buffer.
 */
namespace dxo150O {
 using System;
 using MelmeTro.library.util;
 using MelmeTro.library.RSBScript;
 using MelmeTro.library.XML;
 using MelmeTro.library.RSBScript.Utilities;

 internal sealed class LfB : LxW, LxN
 {
  /// <summary>
  /// True while a "&lt;table&gt;" has been written and not yet closed. vu may set it before any
  /// record arrives.
  /// </summary>
  private bool tableOpen = false;
  private int columnCount = 0;
  private bool excludeNonRss = false;
  private bool headerWritten = false;
  /// <summary>
  /// Stays null until the first record arrives. After that it fixes the column order for every
  /// later row, so attributes first seen in later records never get a column.
  /// </summary>
  private LGY columns = null;
  private LNm output = new LNm();
  private int rowCount = 0;
  private string headerRow = "";
  private string dataRow = "";

  private void AddColumns(LVs record)
  {
   if (columns == null)
   {
    columns = new LGY();
    LGY names = record.ve(null, false);
    // Columns appear in sorted name order, not in the record's own order.
    if (names.R() > 0) names.Sort();
    int index = 0;
    while (index < names.R())
    {
     string name = (string) names.c(index);
     LDN info = LDC.Fc(name);
     // Names for which LDC.Fc returns null get no column at all.
     if (info != null)
     {
      // Only skips a name when HG has set excludeNonRss and the name's info.v is "rss".
      if (info.v != null && info.v.Equals("rss") && excludeNonRss)
      {
       index++;
       continue;
      }
      columns.Add(name);
      headerRow = headerRow + "<th>" + info.p + "</th>";
      dataRow = dataRow + "<td>" + FormatValues(record.vy(name,true)) + "</td>";
      columnCount++;
     }
     index++;
    }
   }
   else
   {
    // Later records are read through the cached column list. An attribute the record lacks still
    // gets a cell, which is empty when vy returns null, because FormatValues gives "" for null.
    for (int index = 0; index < columns.R(); index++)
    {
     String column = (String) columns.c(index);
     dataRow = dataRow + "<td>" + FormatValues(record.vy(column,true)) + "</td>";
    }
   }
  }

  private void WriteHead(LOW context)
  {
   String styleSheet = null;

   output.nD("");
   output.nD("<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />");
   bool noStyle = true;
   if (context != null)
   {
    LVs profile = context.s("_profile");
    if (profile != null)
    {
     try
     {
      // Any exception while reading the profile stylesheet is ignored, and the inline default
      // style is used instead.
      styleSheet = LDC.Q(profile.g(""));
      if (styleSheet != null)
      {
       noStyle = false;
       output.nD("<link href=\"" + styleSheet + "\" rel=\"stylesheet\" type=\"text/css\"></link>");
      }
     }
     catch (System.Exception)
     {
     }
    }
   }
   if (noStyle)
    output.nD("<style>table, td, th { font-family:verdana, arial; font-size:.85em; padding: 3; border:1px solid gainsboro; border-collapse: collapse} </style>\n");
   output.nD("</head>\n");
   output.nD("<body>\n");
  }

  public void Kz(LOW context, LVs record)
  {
   // The header and data rows are rebuilt on every call, but the header is written only when
   // rowCount is 1.
   columnCount = 0;
   rowCount++;

   headerRow = "<tr>";
   dataRow = "<tr>";

   if (!headerWritten)
   {
    WriteHead(context);
    headerWritten = true;
   }

   AddColumns(record);

   headerRow += "</tr>\n";
   dataRow += "</tr>\n";
   // rowCount is never reset, so only the first record opens the table. If vu opened a table
   // earlier, that table is closed first.
   if (rowCount == 1)
   {
    if (tableOpen) output.nD("</table>");
    output.nD("<table>");
    output.nD(headerRow);
    tableOpen = true;
   }
   output.nD(dataRow);

   Flush(context);
  }

  public void Ha(LOW context)
  {
   if (!headerWritten)
   {
    WriteHead(context);
    headerWritten = true;
   }
   if (tableOpen) output.nD("</table>");
   tableOpen = false;
   output.nD("</body>\n");
   output.nD("");

   Flush(context);
  }

  private void Flush(LOW context)
  {
   try
   {
    // The buffer is reset even when context.bkg is null, so text written with no target is
    // dropped.
    byte[] b = LkD.h(output.ToString());
    if (context.bkg != null)
    {
     context.bkg.HX(b);
     context.bkg.HK();
    }
    output = new LNm();
   }
   catch (System.Exception e)
   {
    throw new CodedException("rsb:html_repsonse", "Unable to write HTML to the response." +
      "The write failed because of the following error." +
      LkV.U(e));
   }
  }

  private string FormatValues(LGY values)
  {
   String result = "";
   if (values != null)
   {
    // A single value goes straight through LDC.Q. With several values, each one first passes
    // through LDC.b with ',' and '/', and the results are joined by commas: three values give
    // three pieces and two commas.
    if (values.R() == 1)
    {
     result = LDC.Q((String) values.c(0));
    }
    else
    {
     for (int i=0; i<values.R(); i++)
     {
      if (i != 0) result += ',';
      result += LDC.Q(LDC.b(((String)values.c(i)), new char[] { ',' }, '/'));
     }
    }
   }
   return result;
  }

  public void vu(LOW context, CodedException error)
  {
   String desc = "";
   desc += error.N();

   if (!headerWritten)
   {
    WriteHead(context);
    headerWritten = true;
   }
   // The error rows go inside a table that is already open, so they can follow data rows.
   if (!tableOpen)
   {
    output.nD("<table>\n");
    tableOpen = true;
   }
   output.nD("<tr><td>Error Code</td><td>Error Description</td></tr>\n");
   output.nD("<tr><td>" + LDC.Q(error.i()) + "</td>");
   output.nD("<td>" + LDC.Q(desc) + "</td></tr>");
   Flush(context);
  }

  public void HG(LOW context)
  {
   // Reads the "ex_non_rss" option from context.I. It only ever sets the flag and never clears it.
   if (LDC.s("ex_non_rss", context.I)) excludeNonRss = true;
  }
 }
}
