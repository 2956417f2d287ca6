/*
 * Builds the column list for one sheet of a connection's document. It reads Header, type-detection
 * and range options, opens the sheet with those options, and reads a few leading rows. From these
 * rows it derives header names and column types. It then writes a RowId key entry and one entry
 * per column in range. Column names are made unique with a numeric suffix, and the sheet is closed
 * in the finally block even after a failure.
 */
using System;
using System.Resources;

namespace rxo220B
{
  internal class foS : fok, ltC
  {
    /// <summary>
    /// Type codes produced by GetValueType and the style scan. 0 means no value was seen, and the
    /// nonzero codes are turned into DataTypeName text by lqt.h.
    /// </summary>
    private const int TypeUnknown = 0;
    private const int TypeBoolean = 3;
    private const int TypeDate = 5;
    private const int TypeDateTime = 6;
    private const int TypeDouble = 8;
    private const int TypeInt = 11;
    private const int TypeString = 16;
    private const int TypeTime = 17;

    public string oa()
    {
      string result = "";
      return result;
    }

    public void og(oSZ arg)
    {
      pmb userConnection = (pmb)arg.Lx("connection");
      ffa docInstance = null;

      try
      {
        docInstance = fok.hgj.e(userConnection.UK("_userconnection"), arg);
      }
      catch (Exception _e)
      {
        throw new pqV("FastGetHeader", pEG.Ov(_e));
      }

      // Header defaults to true. Custom names default to true here, unlike the sheet listing,
      // which defaults them to false.
      bool isHeader = pEG.Dk(userConnection.UK("Header"), true);
      bool ignoreCalcErrors = pEG.Dk(userConnection.UK("ignorecalcerror"), false);
      bool disableCompatNames = pEG.Dk(userConnection.UK("UseSimpleNames"), false);
      bool includedCustomNames = pEG.Dk(arg.LQ("includecustomnames"), true);
      string dimension = userConnection.UK("Dimension");

      int startwith = 1;
      bool isrowscan = false;
      bool iscolscan = false;
      bool isLocalHeaderScan = false;

      // rowscan and columnstyle read rowScandepth rows plus one for a header; for example, depth 5
      // with Header reads 6 rows. "none" (the default) takes types from styles and forces later
      // columns to String. Any other scheme reads 1 row with neither flag set.
      string typedetectionscheme = fok.O(arg, "typedetectionscheme", "NONE");
      int skipTop = pEG.Do(userConnection.UK("skipTop"), 0);

      if (pEG.Dq(typedetectionscheme, "rowscan"))
      {
        isrowscan = true;
        startwith = pEG.Do(arg.LQ("rowScandepth"), 1);

        if (isHeader)
        {
          startwith++;
        }
      }
      else if (pEG.Dq(typedetectionscheme, "none"))
      {
        iscolscan = true;
      }
      else if (pEG.Dq(typedetectionscheme, "columnstyle"))
      {
        isrowscan = true;
        isLocalHeaderScan = true;
        startwith = pEG.Do(arg.LQ("rowScandepth"), 1);

        if (isHeader)
        {
          startwith++;
        }
      }

      fon.C("sheet", arg);

      string sheet = arg.LQ("sheet");
      int startcol = -1;
      int endcol = -1;
      int endrow = -1;
      int endrow_ = 0;
      bool isNumericCheck = false;
      ffZ extendedNotation = null;
      fwl wb = null;
      
      try
      {
        fwp opts = new fwp();

        opts.G = skipTop;
        opts.p.n = false;
        opts.p.w = ignoreCalcErrors;
        opts.p.k = isLocalHeaderScan;
        opts.t = dimension;

        if (includedCustomNames)
        {
          // When a custom name resolves through JJg, it replaces the sheet name before the range
          // notation is parsed.
          string extendSheetname = docInstance.JJg(sheet);

          if (extendSheetname != null)
          {
            sheet = extendSheetname;
          }
        }
        
        extendedNotation = ffZ.l(sheet);

        // An explicit range in the sheet name supplies startcol, endcol and endrow. The sheet's
        // own range is used only when no columns were given.
        if (extendedNotation != null)
        {
          startcol = extendedNotation.c.a;
          endcol = extendedNotation.c.D;
          endrow = extendedNotation.c.j;
        }

        wb = docInstance.Ua(sheet, opts);

        wb.JJH();
        
        ffE range = wb.JJE();

        if ((startcol == -1 && endcol == -1) && (range != null))
        {
          startcol = range.W;
          endcol = range.M;
          endrow_ = range.c;
        }

        // When fwb.W rejects the range, the rows are scanned to compute a used range. The depth
        // then comes from the connection's rowScandepth and replaces what the scheme chose.
        if (!fwb.W(range))
        {
          isNumericCheck = true;
          startwith = pEG.Do(userConnection.UK("rowScandepth"), 1);

          if (isHeader)
          {
            startwith++;
          }
        }
      }
      catch (Exception _e)
      {
        throw new pqV("FastGetHeader", pEG.Ov(_e));
      }

      try
      {
        int lp = 0;
        int readrow_ = 0;
        RoE<object[]> rows = new RoE<object[]>();
        bool __first = true;

        // Element 0 of each row is compared as an int. Rows before range.c, or before an explicit
        // endrow, are skipped and do not count toward startwith.
        while (wb.JJc())
        {
          __first = false;

          object[] next_row = wb.JJf();
          int next_col = (int) next_row[readrow_];

          if (endrow_ > next_col)
            continue;
          
          if (!(endrow == -1 || endrow <= next_col))
            continue;

          if (next_row != null)
          {
            rows.Add(next_row);
          }

          if (++lp >= startwith)
            break;
        }

        if (isNumericCheck)
        {
          // The range computed from the scanned rows is stored on the document. It also replaces
          // startcol and endcol unless the sheet name gave them.
          ffE extended = GetUsedRange(rows);
          docInstance.N(sheet, fwb.P(extended));

          if (extendedNotation == null)
          {
            startcol = extended.W;
            endcol = extended.M;
          }
        }

        // If no row was read at all, a blank row of endcol - startcol + 2 elements stands in. For
        // example, columns 1..3 give 4, so names and types can still be built.
        if (__first && endcol != -1)
        {
          rows.Add(new object[endcol - startcol + 2]);
        }
        
        string[] finalHeaderNames = GetHeaderNames(rows, isHeader, endcol - startcol + 2, disableCompatNames);
        int[] types = GetColumnTypes(rows, wb.JJy(), isHeader, isrowscan, iscolscan);
        string[] internalHeaderNames = new string[0];
        string headernames = arg.LQ("headernames");

        if (!pEG.ry(headernames))
        {
          internalHeaderNames = pEG.op(headernames, ",");
        }

        // Outside the scanned-range case, endcol must be smaller than the number of header names.
        if (!isNumericCheck && endcol != -1 && endcol >= finalHeaderNames.Length)
        {
          throw foY.O("ExcelException", "The selected range is out of the index.");
        }

        oVC<string, int> unique = new oVC<string, int>();

        // Index 0 is always the RowId entry. A missing or 0 type becomes String.
        for (int i = 0; i < finalHeaderNames.Length; i++)
        {
          int type_i = TypeString;

          if (types != null && i < types.Length)
          {
            type_i = (types[i] == 0) ? TypeString : types[i];
          }

          if (i == 0)
          {
            arg.nE("IsKey", "true");
            arg.nE("IsReadOnly", "true");
            arg.nE("Description", "The auto generated primary key of the table");
            arg.nE("DataTypeName", lqt.h(type_i));
            arg.nE("InternalColumnName", "RowId");
            arg.nE("ColumnName", "RowId");
            arg.dp();
            unique.ma(pEG.kn("RowId"), 1);
            continue;
          }
          
          // Columns outside startcol..endcol write nothing. headernames is indexed by the same i,
          // so its position 0 lines up with the RowId slot.
          if ((startcol != -1 && startcol > i) || (endcol != -1 && endcol < i))
            continue;

          string internalName = fwb.j(i);
          arg.nE("InternalColumnName", internalName);

          arg.nE("IsKey", "false");
          arg.nE("IsReadOnly", "false");
          arg.nE("Description", "The column is auto generated and mapped to a column in the worksheet");
          arg.nE("DataTypeName", lqt.h(type_i));

          string label = null;

          if (i < internalHeaderNames.Length)
          {
            label = internalHeaderNames[i];
          }
          else
          {
            label = (pEG.ry(finalHeaderNames[i])) ? internalName : finalHeaderNames[i];
          }

          // Names are counted by their pEG.kn key, and repeats get the current count as a suffix.
          // For example, Name, Name and Name become Name, Name1 and Name2. RowId is seeded, so a
          // later RowId column becomes RowId1.
          string shKey = pEG.kn(label);

          if (unique.ContainsKey(shKey))
          {
            int count = unique.R(shKey);
            label = label + count;
            unique.ma(shKey, ++count);
          }
          else
          {
            unique.ma(shKey, 1);
          }

          arg.nE("ColumnName", label);
          arg.dp();
        }
      }
      catch (Exception _e)
      {
        throw new pqV("FastGetHeader", pEG.Ov(_e));
      }
      finally
      {
        if (wb != null)
        {
          try
          {
            // Errors from closing are swallowed so that they cannot replace the result or an
            // exception already thrown.
            wb.JJL();
          }
          catch(Exception ex)
          {
            // ignore
          }
        }
      }
    }

    private int GetValueType(object value)
    {
      int result;

      if (value == null)
      {
        result = TypeUnknown;
      }
      else if (value is Double)
      {
        result = TypeDouble;
      }
      else if (value is int)
      {
        result = TypeInt;
      }
      else if (value is pCn)
      {
        result = TypeDate;
      }
      else if (value is pER)
      {
        result = TypeTime;
      }
      else if (value is pqG)
      {
        result = TypeDateTime;
      }
      else if (value is bool)
      {
        result = TypeBoolean;
      }
      else
      {
        result = TypeString;
      }

      return result;
    }

    /// <summary>
    /// Header text comes from the first collected row, sized to the larger of internal_length and
    /// that row. Without Header the entries stay null, and with no rows the result is two nulls.
    /// </summary>
    private string[] GetHeaderNames(RoE<object[]> rows, bool isHeader, int internal_length, bool disableCompatNames)
    {
      string[] finalHeaderNames;

      if (rows.e() > 0)
      {
        object[] header_row = rows.Y(0);

        int length = (internal_length > header_row.Length) ? internal_length : header_row.Length;
        string[] sheetheader = new string[length];

        if (isHeader)
        {
          for (int i = 0; i < sheetheader.Length && i < header_row.Length; i++)
          {
            if (disableCompatNames)
            {
              string test = fon.j(header_row[i]);
              sheetheader[i] = pEG.rs((test == null)? "": test);
            }
            else
            {
              sheetheader[i] = fon.j(header_row[i]);
            }
          }
        }

        finalHeaderNames = sheetheader;
      }
      else
      {
        finalHeaderNames = new string[2];
      }

      return finalHeaderNames;
    }

    /// <summary>
    /// If styles are null and no row scan applies, only one TypeInt entry is returned, covering the
    /// RowId slot. The other columns then default to String.
    /// </summary>
    private int[] GetColumnTypes(RoE<object[]> rows, fwt[] styles, bool isHeader, bool isrowscan, bool iscolscan)
    {
      int[] result = null;

      if (isrowscan)
      {
        result = ScanColumnTypes(rows, isHeader);
      }
      else if (styles != null)
      {
        result = new int[styles.Length];

        for (int i = 0; i < styles.Length; i++)
        {
          if (iscolscan && i != 0)
          {
            result[i] = TypeString;
          }
          else
          {
            result[i] = styles[i].W();
          }
        }
      }
      else
      {
        result = new int[] { TypeInt };
      }

      return result;
    }

    /// <summary>
    /// Skips the header row. The width is fixed by the first scanned row, and nulls do not change a
    /// column. A column holding 3.5 and then 7 goes Double and then String. With no data rows the
    /// result is null.
    /// </summary>
    private int[] ScanColumnTypes(RoE<object[]> rows, bool isHeader)
    {
      int[] result = null;
      int cols = 0;
      int size = rows.e();
      int startat = (isHeader) ? 1 : 0;

      for (int i = startat; i < size; i++)
      {
        object[] row = rows.Y(i);

        if (result == null)
        {
          cols = row.Length;
          result = new int[cols];
        }

        for (int j = 0; j < row.Length; j = j + 1)
        {
          if (j >= result.Length)
          {
            break;
          }

          int type = GetValueType(row[j]);

          if (type != 0)
          {
            if (result[j] == 0)
            {
              result[j] = type;
            }
            else if (result[j] != type)
            {
              result[j] = TypeString;
            }
          }
        }
      }

      return result;
    }

    /// <summary>
    /// bounds holds the first column, the last non-null index, a row count starting at 1, and 0.
    /// Because no_rows is never reset, every row from the first non-empty one onward adds to the
    /// count. For example, [null, x] followed by [null, null] gives (1, 1, 3, 0).
    /// </summary>
    private ffE GetUsedRange(RoE<object[]> rows)
    {
      int[] bounds = new int[] {1, 1, 1, 1};
      bool no_rows = true;

      for (int i = 0; i < rows.e(); i++)
      {
        object[] row = rows.Y(i);

        for (int j = 0; j < row.Length; j++)
        {
          if (row[j] != null)
          {
            bounds[0] = (bounds[0] <= j + 1) ? bounds[0] : j + 1;
            bounds[1] = (bounds[1] >= j) ? bounds[1] : j;
            no_rows = false;
          }
        }

        if (!no_rows)
        {
          bounds[2]++;
        }
      }
      
      bounds[3] = 0;

      return new ffE(bounds[0], bounds[1], bounds[2], bounds[3]);
    }
  }

}
