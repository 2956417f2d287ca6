/*
 * Checks each column reference in an LGy select against the columns gathered from that select, and
 * throws an Unknown column error when nothing matches. UR first fills collectedColumns by running
 * every column from o() through the two LUF collectors. It then walks the items from Wq, the WR
 * and T conditions, the LBt values from aW and the LBt order-by expressions from aY. Each walk
 * goes through CheckItem and CheckCondition down to CheckColumnReference, which reads the
 * collected columns, so collecting must finish first. The other UR overloads do nothing.
 */
using System;

namespace rho230R
{
  internal sealed class LBS : Lij {
    public LBS()
    {
      // Both collectors are built over the same collectedColumns list, which UR clears before each
      // select so that columns from an earlier select cannot satisfy later references.
      this.sourceCollector = new LUF(collectedColumns, new LBS.SourceColumnCollector());
      this.nameCollector = new LUF(collectedColumns, new LBS.ColumnNameCollector());
    }
    public void UR(LGB column)
    {
    }
    public void UR(LOA to)
    {
      if (!(to is LGy))
      {
        return;
      }

      LGy select = (LGy)to;
      LOj<LGB> columns = select.o();

      this.collectedColumns.Clear();

      foreach (LGB column in columns)
      {
        try
        {
          column.Uq(this.sourceCollector);
          column.Uq(this.nameCollector);
        }
        catch (Exception ex)
        {
          // Any failure while collecting is rethrown as a pA tagged SqlColumnSourceChecker.
          throw new pA("SqlColumnSourceChecker", KO.EF(ex));
        }
      }

      foreach (LBt table in select.Wq())
      {
        // Each part of the select passes its own LiM value. Only LiM.H, used for aY order-by
        // items, turns on the item fallback in CheckColumnReference.
        CheckItem(table, LiM.B, select.Wq());
      }

      if (select.WR() != null)
      {
        CheckCondition(select.WR(), LiM.g, select.Wq());
      }

      if (select.aW() != null)
      {
        foreach (LBL value in select.aW())
        {
          if (value is LBt)
          {
            CheckItem((LBt)value, LiM.t, select.Wq());
          }
        }
      }

      if (select.T() != null)
      {
        CheckCondition(select.T(), LiM.g, select.Wq());
      }

      if (select.aY() != null)
      {
        foreach (LGL orderBy in select.aY())
        {
          if (orderBy.r() is LBt)
          {
            CheckItem((LBt)orderBy.r(), LiM.H, select.Wq());
          }
        }
      }
    }
    private void CheckItem(LBt table, LiM source, LOj<LBt> selectItems)
    {
      // An LBz is checked through each condition from its Q. LUp items are skipped, and items that
      // are neither LBz nor LHL are not checked.
      if (table is LBz)
      {
        foreach (LBL join in ((LBz)table).Q())
        {
          CheckCondition(join, source, selectItems);
        }
      }
      else if (!(table is LUp) && table is LHL)
      {
        CheckColumnReference((LHL)table, source, selectItems);
      }
    }
    private void CheckCondition(LBL searchCondition, LiM source, LOj<LBt> selectItems)
    {
      // Descends through the operands of LBK, LBF and LHz down to LBt items. A null operand or any
      // other LBr matches no branch and is skipped.
      if (searchCondition is LBt) {
        CheckItem((LBt)searchCondition, source, selectItems);
      } else if (searchCondition is LBr) {
        if (searchCondition is LBK) {
          CheckCondition(((LBK)searchCondition).g(), source, selectItems);
          CheckCondition(((LBK)searchCondition).J(), source, selectItems);
        } else if (searchCondition is LBF) {
          CheckCondition(((LBF)searchCondition).H(), source, selectItems);
          CheckCondition(((LBF)searchCondition).I(), source, selectItems);
        }
      } else if (searchCondition is LHz) {
        LHz binaryCondition = (LHz)searchCondition;
        CheckCondition(binaryCondition.y(), source, selectItems);
        CheckCondition(binaryCondition.r(), source, selectItems);
      }
    }
    private void CheckColumnReference(LHL table, LiM source, LOj<LBt> selectItems)
    {
      LOj<LGB> candidateColumns = new LOj<LGB>();

      // A single collected column with Ku set accepts every reference.
      foreach (LGB column in collectedColumns)
      {
        if (column.Ku())
        {
          return;
        }
      }
      // With an aF source, only collected columns whose u() passes ColumnNameMatcher against
      // aF().u() stay candidates. Without one, every collected column is a candidate.
      if (table.aF() != null)
      {
        LUC.c<LGB>(collectedColumns, candidateColumns, new LBS.ColumnNameMatcher<LGB>(table.aF().u()));
      }
      else
      {
        candidateColumns = this.collectedColumns;
      }

      LOj<LBt> matchedItems = new LOj<LBt>();
      // A KC candidate accepts at once. A KN candidate accepts when some item from its w().Wq()
      // matches the reference's N() or is an LUp.
      foreach (LGB column in candidateColumns)
      {
        if (column.KC())
        {
          return;
        }
        else if (column.KN())
        {
          LUC.c<LBt>(column.w().Wq(), matchedItems, new LBS.ItemNameMatcher<LBt>(table.N()));
          if (matchedItems.x() > 0)
          {
            return;
          }
        }
      }

      // An order-by reference without an aF source may also match one of the select's own items by
      // N().
      if (source == LiM.H && table.aF() == null)
      {
        LUC.c<LBt>(selectItems, matchedItems, new LBS.ItemNameMatcher<LBt>(table.N()));
        if (matchedItems.x() > 0)
        {
          return;
        }
      }

      string message = "Unknown column '{0}'.";
      throw LEV.H(null, message, table.K());
    }
    public void UR(LBt table)
    {
    }
    public void UR(LBr condition)
    {
    }
    public void UR(LBp parameter)
    {
    }
    private readonly LUF sourceCollector;
    private readonly LUF nameCollector;
    private readonly LOj<LGB> collectedColumns = new LOj<LGB>();

    private sealed class SourceColumnCollector : UQ
    {
      /// <summary>
      /// For a KK column, pa follows the A() chain through further KK links and rebuilds from the
      /// first KN ancestor's w() with the original u(). A chain that reaches any other link, or a
      /// column that is not KK, rebuilds from the column's own w().
      /// </summary>
      public LGB pa(LGB column, LUy context) {
        LGB returnValue;
        if (column.KK()) {
          LGB current = column.A();
          while (current != null) {
            if (current.KN()) {
              returnValue = new LGB(current.w(), column.u());
              return returnValue;
            } else if (current.KK()) {
              current = current.A();
            } else {
              break;
            }
          }
        }
        returnValue = new LGB(column.w(), column.u());
        return returnValue;
      }
      public bool pv(LGB column, LUy context) {
        bool returnValue;
        // pv is true for LUy.B. For LUy.P it is true only when the A() chain reaches a KN link
        // through KK links that lack KG. Every other context gives false.
        if (LUy.B == context) {
          returnValue = true;
        } else if (LUy.P == context) {
          LGB current = column.A();
          while (null != current) {
            if (current.KN()) {
              returnValue = true;
              return returnValue;
            } else if (current.KK() && !current.KG()) {
              current = current.A();
            } else {
              break;
            }
          }
          returnValue = false;
        } else {
          returnValue = false;
        }
        return returnValue;
      }
      public bool ph(LGB column, LUy context) {
        bool returnValue;
        if (LUy.P == context) {
          returnValue = true;
        } else {
          returnValue = false;
        }
        return returnValue;
      }
    }
    private sealed class ColumnNameCollector : UQ
    {
      /// <summary>
      /// pa keeps only r() and u() in a new LGB whose first two arguments are null. pv holds for
      /// LUy.F, LUy.h and LUy.m, and ph holds only for LUy.P.
      /// </summary>
      public LGB pa(LGB column, LUy context) {
        LGB returnValue = new LGB(null, null, column.r(), column.u());
        return returnValue;
      }
      public bool pv(LGB column, LUy context) {
        bool returnValue = context == LUy.F || context == LUy.h || context == LUy.m;
        return returnValue;
      }
      public bool ph(LGB column, LUy context) {
        bool returnValue;
        if (context == LUy.P) {
          returnValue = true;
        } else {
          returnValue = false;
        }
        return returnValue;
      }
    }
      
    private sealed class ColumnNameMatcher<TColumn> : LWx<TColumn> where TColumn : LiN
    {
      public ColumnNameMatcher(string columnName) {
        this.columnName = columnName;
      }
      /// <summary>
      /// Returns 0 when KO.RE holds for the stored name and the column's u(). A null column or no
      /// match gives -1.
      /// </summary>
      public int On(TColumn column) {
        int returnValue;
        if (null == (object)column) {
          returnValue = -1;
        } else {
          if (KO.RE(this.columnName, ((LGB)(object)column).u())) {
            returnValue = 0;
          } else {
            returnValue = -1;
          }
        }
        return returnValue;
      }
      private readonly string columnName;
    }
    private sealed class ItemNameMatcher<TItem> : LWx<TItem> where TItem : LBt
    {
      public ItemNameMatcher(string itemName) {
        this.itemName = itemName;
      }
      /// <summary>
      /// Returns 0 when KO.RE holds for the stored name and the item's K(), and also for any LUp
      /// item whatever its name. A null item or any other item gives -1.
      /// </summary>
      public int On(TItem value) {
        int returnValue;
        if (null == (object)value) {
          returnValue = -1;
        } else {
          if (KO.RE(itemName, value.K())) {
            returnValue = 0;
          } else {
            if ((object)value is LUp) {
              returnValue = 0;
            } else {
              returnValue = -1;
            }
          }
        }
        return returnValue;
      }
      private readonly string itemName;
    }
  }
}
