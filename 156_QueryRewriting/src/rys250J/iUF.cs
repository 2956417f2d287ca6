/*
 * Finds which rows of one table changed by reading change-document tables. TCDOB gives the object
 * classes tied to the table, CDHDR gives change numbers for those classes (optionally limited by a
 * ReplicateDateTimeColumn range), and CDPOS gives the changed table keys for those numbers. T runs
 * these reads with this object as the row callback, so CI sorts each row by the current stage, and
 * saves the key state under "tabkey" in the state store. On the deleted path CDPOS keys are split
 * into columns and set on the context; otherwise the saved keys become OR-ed key filters read from
 * the table in batches.
 */
using System;

namespace rys250J
{
  internal class iUF : iUV, AY, QiX
  {
    /// <summary>
    /// When true, CDPOS is filtered to CHNGIND 'D' and each key is split into columns in CI instead
    /// of being queued for a table read.
    /// </summary>
    private bool deletedOnly = false;

    /// <summary>
    /// Set by CI when a CDHDR page comes back full, which makes T request the next page.
    /// </summary>
    private bool morePages = true;

    /// <summary>
    /// Set once any row reaches CI outside the CDHDR and CDPOS stages; T then stops sending key
    /// batches.
    /// </summary>
    private bool receivedRows = false;

    private int pageSize = 50000;

    private int pageRowCount = 0;

    private int rowOffset = 0;

    /// <summary>
    /// Selects CI's branch: "CDHDR", "CDPOS", or any other value (T uses "RFCGETTABLE") for rows
    /// from the table read.
    /// </summary>
    private string stage = null;

    private rkB<string, string> changeNumbers = null;

    private rkB<string, string> tableKeys = null;

    private QiL<iUc> keyColumns = null;

    /// <summary>
    /// Runs the change-document reads only when no "tabkey" state is stored yet, so a later call
    /// with the same state store goes straight to the keys still held in keyState.H.
    /// </summary>
    public void T(iej context, bool deleted)
    {
      this.deletedOnly = deleted;
      this.S = context;
      this.i(context);
      QiU stateStore = (QiU)context.Ro("statestore");
      iUZ keyState = (iUZ)(object) stateStore.Cv("tabkey");
      iVA builder = new iVA();
      QZU query = (QZU)context.Ro("query");
      iVQ<string> batch = new iVQ<string>();
      string timeZone = this.R.tL("ServerTimeZone");
      if (keyState == null)
      {
        rek table = LX.Da(context, this.deletedOnly ? query.VG().q() : ((QUh)query.b()).q(), true);

        this.ebm.vB("Cols", "OBJECT");
        this.ebm.vB("Query", "TABNAME = '" + table.s() + "'");
        this.ebm.vB("Table", "TCDOB");
        iXU[] objects = context.to(new iSF(), this.ebm);

        foreach (iXU row in objects)
        {
          // Builds "( 'A', 'B' )" from the returned OBJECT values, used as the OBJECTCLAS IN list
          // for CDHDR.
          builder.pI(builder.l() == 0 ? "( '" : ", '").pI(row.pf("object")).pI("'");
        }
        builder.pI(" )");

        // A non-empty PageSize setting replaces the default of 50000 for the CDHDR paging only;
        // later reads go back to a RowCount of 50000.
        if (!tQ.nd(this.R.tL("PageSize")))
          this.pageSize = icg.h(this.R.tL("PageSize"));

        this.changeNumbers = new rkB<string, string>();
        this.stage = "CDHDR";
        iVA dateFilter = new iVA();
        // Only comparisons on ReplicateDateTimeColumn become UDATE/UTIME conditions; if the
        // criteria have none, the header query has only the object class condition.
        AppendDateFilter(this.deletedOnly ? query.VG().BH() : query.b().BH(), dateFilter, timeZone);
        string headerQuery = (dateFilter.l() > 0 ? dateFilter.ToString() + " AND " : "")
          + "OBJECTCLAS IN " + builder.ToString();

        this.ebm.vB("Cols", "CHANGENR");
        this.ebm.vB("Query", headerQuery);
        this.ebm.vB("Table", "CDHDR");
        // With pageSize 50000, a first page of exactly 50000 rows leads to a second read at
        // RowIndex 50000; a page with fewer rows ends the loop.
        while (this.morePages)
        {
          this.morePages = false;
          this.pageRowCount = 0;
          this.ebm.vB("RowIndex", "" + this.rowOffset);
          this.ebm.vB("RowCount", "" + this.pageSize);
          context.wS(new iSF(), this.ebm, this);
        }
        // Resets paging so the CDPOS and table reads start at row 0.
        this.ebm.vB("RowIndex", "0");
        this.ebm.vB("RowCount", "" + 50000);

        this.stage = "CDPOS";
        keyState = new iUZ();
        tableKeys = keyState.H = new rkB<string, string>();
        builder.i(0);
        string itemQuery = "TABNAME = '" + table.s() + "'" + " AND " + (deleted ? "CHNGIND = 'D'" : "( CHNGIND = 'I' OR CHNGIND = 'U' )");
        // Deleted keys are split inside CI during the CDPOS reads, so the key layout must exist
        // before they start.
        if (this.deletedOnly)
          this.keyColumns = BuildKeyColumns(LX.A(this.R, this.deletedOnly ? query.VG().q() : ((QUh)query.b()).q()));
        // Each pass adds change numbers until the list passes 50000 characters or the batch holds
        // more than 2000, so a batch has at most 2001 numbers, e.g. "( '0001', '0002' )". The loop
        // ends only when changeNumbers.P() is 0, and it relies on each batched number being passed
        // to k.
        while (true)
        {
          if (changeNumbers.P() == 0)
            break;

          builder.i(0);
          var numbers = changeNumbers.M();
          while (numbers.Yx())
          {
            string changeNumber = (string)numbers.YK();
            builder.pI(builder.l() > 0 ? "', '" : "( '").pI(changeNumber);
            batch.Add(changeNumber);
            if (builder.l() > 50000 || batch.T() > 2000)
              break;
          }
          builder.pI("' )");

          foreach (string done in batch)
            changeNumbers.k(done);
          batch.Clear();

          this.ebm.vB("Cols", "TABKEY");
          this.ebm.vB("Table", "CDPOS");
          this.ebm.vB("Query", itemQuery + " AND CHANGENR IN " + builder.ToString());
          context.wS(new iSF(), this.ebm, this);
        }
        // The keys stay reachable through keyState.H, the object saved under "tabkey".
        this.tableKeys = null;
        stateStore.wp("tabkey", keyState);
      }

      if (!deleted)
      {
        // Unfortunately we can't query both primary key and changenr in one RFC_READ_TABLE...
        // So we will query the individual primary keys and see if it is in the changenr list.
        this.stage = "RFCGETTABLE";
        builder.i(0);
        iVA keyFilter = new iVA();
        this.ebm.pu("Cols");
        this.ebm.pu("Query");
        this.ebm.pu("Table");
        // The loop exits after the first batch that yields any rows, so keys not yet batched stay
        // in keyState.H, the stored "tabkey" object, for a later call.
        while (!receivedRows)
        {

          if (keyState.H.P() == 0)
            break;

          // Built here when the stored state let T skip the CDPOS stage above.
          if (this.keyColumns == null)
            this.keyColumns = BuildKeyColumns(LX.A(this.R, this.deletedOnly ? query.VG().q() : ((QUh)query.b()).q()));

          var keys = keyState.H.M();
          while (keys.Yx())
          {
            string key = (string)keys.YK();
            // Limits are checked before adding, so a batch holds at most 2001 keys, and the text
            // can pass 50000 characters by one key filter.
            if (builder.l() > 50000 || batch.T() > 2000)
              break;

            // Keep adding onto the query
            AppendKeyFilter(key, this.keyColumns, keyFilter);
            if (keyFilter.l() > 0)
              builder.pI(builder.l() > 0 ? " OR " : "( ").pI(keyFilter);
            keyFilter.i(0);

            batch.Add(key);
          }
          builder.pI(" )");

          foreach (string done in batch)
            keyState.H.k(done);
          batch.Clear();

          l(context, builder.ToString());
          builder.i(0);
        }
      }
    }

    /// <summary>
    /// Cuts a fixed-width key into consecutive pieces of each column's H characters and sets each
    /// piece under the column's efa name. A column that runs past the end uses iVm.W with the start
    /// offset alone. Once the offset is beyond the key's length, the remaining columns are left
    /// unset. With widths 3 and 10 and a 9-character key, the first column gets characters 0 to 3
    /// and the second uses W from offset 3.
    /// </summary>
    private static void WriteKeyColumns(iej context, string key, QiL<iUc> columns)
    {
      int offset = 0;
      foreach (iUc column in columns)
      {
        if (offset > key.Length)
          break;

        if (offset + column.H > key.Length)
          context.tH(column.efa, iVm.W(key, offset));
        else
          context.tH(column.efa, iVm.e(key, offset, offset + column.H));
        offset += column.H;
      }
    }

    /// <summary>
    /// Uses the same fixed-width cut as WriteKeyColumns, but only columns with B set get a
    /// condition. The offset still moves past the others, so their characters are skipped and do
    /// not shift later columns. The closing " )" is always appended.
    /// </summary>
    private static void AppendKeyFilter(string key, QiL<iUc> columns, iVA builder)
    {
      int offset = 0;
      foreach (iUc column in columns)
      {
        if (offset <= key.Length && column.B)
        {
          if (offset + column.H > key.Length)
            builder.pI(builder.l() == 0 ? "( " : " AND ").pI(column.efa).pI(" = '")
              .pI(iVm.W(key, offset))
              .pI("'");
          else
            builder.pI(builder.l() == 0 ? "( " : " AND ").pI(column.efa).pI(" = '")
              .ED(key, offset, offset + column.H)
              .pI("'");
        }
        offset += column.H;
      }
      builder.pI(" )");
    }

    /// <summary>
    /// Keeps the columns for which Tj() is true in their given order, since that order sets the key
    /// offsets. A "CLNT" datatype marks a column as not filtered on, and a missing "other:leng"
    /// gives a width of -1.
    /// </summary>
    private static QiL<iUc> BuildKeyColumns(riB[] columns)
    {
      QiL<iUc> result = new QiL<iUc>();
      foreach (riB column in columns)
      {
        if (column.Tj())
        {
          bool filterable = !tQ.Eo(column.gE("other:datatype"), "CLNT");
          int length = tQ.Ev(column.gE("other:leng"), -1);
          result.Add(new iUc(column.A(), length, filterable));
        }
      }
      return result;
    }

    /// <summary>
    /// Walks into Qcr groups only when their P() equals QZh 1, and joins each comparison's result
    /// with " AND ".
    /// </summary>
    private static void AppendDateFilter(QUd criteria, iVA builder, string timeZone)
    {
      if (criteria is Qcr)
      {
        Qcr group = (Qcr)criteria;
        if (group.P() == (QZh)1)
        {
          iUF.AppendDateFilter(group.U(), builder, timeZone);
          iUF.AppendDateFilter(group.T(), builder, timeZone);
        }
      }
      else if (criteria is Qce)
      {
        Qce comparison = (Qce)criteria;
        dX value = null;
        QSP op = QSP.TA;
        if (comparison.r() is Qcn && comparison.V() is rQB && tQ.Eo(((QUV)(Qcn)comparison.r()).r(), "ReplicateDateTimeColumn"))
        {
          try
          {
            value = comparison.V().Bo().X(null);
          }
          catch (Exception ex)
          {
            throw eo.l(ex);
          }

          op = comparison.c();
          // The column is on the right here, so the operator is turned around to put the
          // column first.
          if (op == QSP.TF)
            op = QSP.TK;
          else if (op == QSP.TD)
            op = QSP.TH;
          else if (op == QSP.TK)
            op = QSP.TF;
          else if (op == QSP.TH)
            op = QSP.TD;
        }
        else if (comparison.V() is Qcn && comparison.r() is rQB && tQ.Eo(((QUV)(Qcn)comparison.V()).r(), "ReplicateDateTimeColumn"))
        {
          try
          {
            value = comparison.r().Bo().X(null);
          }
          catch (Exception ex)
          {
            throw eo.l(ex);
          }

          op = comparison.c();
        }
        // UDATE is compared strictly and UTIME only on the same day. For TH with date D and time T
        // this gives "( UDATE < 'D' OR ( UDATE = 'D' AND UTIME <= 'T' ) )". Any operator other
        // than TK, TH and TF is treated as ">=".
        if (value != null)
        {
          string date = value.c("yyyyMMdd", false, null, timeZone);
          string time = value.c("HHmmss", false, null, timeZone);

          string timeOperator = "";
          if (op == QSP.TK)
            timeOperator = "<";
          else if (op == QSP.TH)
            timeOperator = "<=";
          else if (op == QSP.TF)
            timeOperator = ">";
          else
            timeOperator = ">=";
          builder.pI(builder.l() > 0 ? " AND " : "")
            .pI("( UDATE ").pI(op == QSP.TK || op == QSP.TH ? "< '" : "> '").pI(date).pI("' ")
            .pI("OR ")
            .pI("( UDATE = '").pI(date).pI("' AND UTIME ").pI(timeOperator).pI(" '").pI(time).pI("' ) )");
        }
      }
    }

    /// <summary>
    /// Receives rows from the wS calls in T. CDHDR rows count toward the page and add their change
    /// number, CDPOS rows queue or split their key, and every other row goes to the base CI.
    /// </summary>
    public new void CI(iXU row)
    {
      if (this.stage.Equals("CDHDR"))
      {
        this.pageRowCount++;
        if (this.pageRowCount == this.pageSize)
        {
          this.morePages = true;
          this.rowOffset += this.pageSize;
        }
        if (!tQ.nd(row.pf("changenr")))
          this.changeNumbers.e(row.pf("changenr"), "");
      }
      else if (this.stage.Equals("CDPOS"))
      {
        // Empty tabkey values are ignored, and ContainsKey keeps each queued key once.
        if (!tQ.nd(row.pf("tabkey")))
        {
          if (this.deletedOnly)
          {
            iUF.WriteKeyColumns(this.S, row.pf("tabkey"), this.keyColumns);
            this.S.oC();
          }
          else if (!this.tableKeys.ContainsKey(row.pf("tabkey")))
            this.tableKeys.e(row.pf("tabkey"), "");
        }
      }
      else
      {
        this.receivedRows = true;
        base.CI(row);
      }
    }
  }
}
