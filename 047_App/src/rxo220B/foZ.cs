using System;
using System.Resources;

namespace rxo220B
{
  /// <summary>
  /// Insert a row to the Excel file.
  /// </summary>
  /// <remarks>
  /// The cells are appended to the end.  
  /// Returns the RowId as an extra @attribute. The RowId is an unique id of a single row in the Excel file.
  /// 
  /// Alternatively, if "BatchInsert" is set, one row is inserted for each "RowValueAttr" entry,
  /// which names the attribute holding the values of that row.
  /// </remarks>
  internal class foZ : fok, ltC
  {
    public string oa()
    {
      string result = "";
      return result;
    }

    private oSZ args;
    private RoE<string> values = new RoE<string>();
    private RoE<string> dataTypes = new RoE<string>();
    private RoE<string> cells = new RoE<string>();
    private int rowId;

    public void og(oSZ arg)
    {
      args = arg;
      ffY w = null;

      try
      {
        fon.C("sheet", args);
        string sheet = args.LQ("sheet");

        sheet = StripRange(sheet);

        fon.C("file", args);
        w = new ffY(args.LQ("file"));

        bool batchInsert = pEG.Dk(args.LQ("batchInsert"), false);

        if (batchInsert)
        {
          // offset is the number of RowValueAttr entries, one per row to insert.
          int offset = args.Lp("RowValueAttr");

          ReadAttribute("dataType", dataTypes);
          ReadAttribute("cell", cells);

          w.O(sheet, cells, offset);
          w.O();

          for (int i = 0; i < offset; i++)
          {
            ReadAttribute(args.ny("RowValueAttr", i), values);

            // Each batch row needs at least one cell, and values, types and cells must have equal
            // counts.
            if (values.e() == dataTypes.e() && cells.e() != 0 && values.e() == cells.e())
            {
              w.Y(values, dataTypes);
            }
            else
            {
              throw new pqV("FastInsert", "The cells and values must match.");
            }

            // Each inserted row gets the id after the starting value of w.h() plus its batch
            // position, e.g. a base of 10 gives 11, 12, 13.
            rowId = w.h() + i + 1;
            args.nE("RowId#", pEG.rr(rowId));
          }
        }
        else
        {
          ReadAttribute("value", values);
          ReadAttribute("dataType", dataTypes);
          ReadAttribute("cell", cells);

          w.O(sheet, cells, 1);
          w.O();

          // A single row needs at least one cell, and values, types and cells must have equal
          // counts.
          if (values.e() == dataTypes.e() && cells.e() != 0 && values.e() == cells.e())
          {
            w.Y(values, dataTypes);
          }
          else
          {
            throw new pqV("FastInsert", "The cells and values must match.");
          }

          rowId = w.h() + 1;
          args.nE("RowId", pEG.rr(rowId));
        }

        // Saves before the result row is emitted, so the RowId is reported only after a successful
        // write.
        w.W();

        args.dp();
      }
      catch (Exception _e)
      {
        throw new pqV("FastInsert", pEG.Ov(_e), _e);
      }
      finally
      {
        if (w != null)
        {
          try
          {
            w.A();
          }
          catch (Exception ex)
          {
            // ignore
          }
        }
      }
    }

    /// <summary>
    /// Replaces the list contents with every entry of the attribute; a missing entry becomes "".
    /// </summary>
    private void ReadAttribute(string name, RoE<string> cards)
    {
      int length = args.Lp(name);
      cards.Clear();

      for (int i = 0; i < length; i++)
      {
        cards.M(i, pEG.Dv(args.ny(name, i), ""));
      }
    }

    /// <summary>
    /// Drops any range part after '#', or else after '!', so "Sheet1!A1:B2" becomes "Sheet1".
    /// </summary>
    private string StripRange(string sheet)
    {
      int bang = sheet.IndexOf("#");

      if (bang == -1)
      {
        bang = sheet.IndexOf("!");
      }

      if (bang != -1)
      {
        sheet = RRR.D(sheet, 0, bang);
      }

      return sheet;
    }
  }
}
