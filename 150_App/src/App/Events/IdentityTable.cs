/*
 * Builds the rows of sys_identity, four text columns Id, Batch, Operation and Message, from the
 * CommandState returned by the connection's uO(). When that state has a row list from U(), one
 * record is made per listed row. Otherwise the rows are read from a result opened through uZ() for
 * a LastResultInfo descriptor. Each record gets the batch text from m() and an operation label
 * mapped from the parser's statement kind. Message is set only for rows whose Success value fails
 * KeywordValidator.ES. With no CommandState the table is empty.
 */
using System;
using System.Data.Common;



namespace App.Events {
  internal sealed class IdentityTable : JoA {
    public IdentityTable() : base("sys_identity") {
    }

    /// <summary>
    /// Each descriptor goes into bsw at the index held by its static field, so the array length 4
    /// must exceed the highest index, 3. A new column needs both a larger array and a new index
    /// field. base.DefineColumns runs only after bsw is filled.
    /// </summary>
    public override void DefineColumns() {
      this.bsw = new ColumnDescriptor[4];
      this.bsw[IdentityTable.IdColumn] = i(IdentityTable.IdColumn, "Id", 255);
      this.bsw[IdentityTable.BatchColumn] = i(IdentityTable.BatchColumn, "Batch", 255);
      this.bsw[IdentityTable.OperationColumn] = i(IdentityTable.OperationColumn, "Operation", 255);
      this.bsw[IdentityTable.MessageColumn] = i(IdentityTable.MessageColumn, "Message", 255);
      base.DefineColumns();
    }

    /// <summary>
    /// Both branches below build the same kind of record. They differ only in where the Success,
    /// ErrorStatusCode, ErrorMessage and id values are read from.
    /// </summary>
    public override RecordList<qyA> GetRows(ConnectionHandle intf, JZW filter, CommandParameterSet info) {
      DataConnection sqlInterface = (DataConnection)((Jol)intf).WX();
      CommandState batch = sqlInterface.uO();

      RecordList<qyA> list = new RecordList<qyA>();

      ColumnDescriptor[] cols = r(bsw, null);
      UserInputStore sr = T(cols);

      if (batch != null) {
        // idCol is whatever ResolveErrorMessage picks for the descriptor from E(). When gx holds
        // for it, the in-memory branch reads the row's Id field and the result branch leaves Id
        // unset.
        string idCol = ResolveErrorMessage(batch.E(), sqlInterface);
        RecordList<qyA> rows = batch.U();
        string batchS = batch.m();

        SqlParser ut = batch.K();
        // No parser, or any statement kind other than the four checked, leaves UNKNOWN.
        string utS = "UNKNOWN";
        if (ut != null) {
          if (ut.E() == DhW.INSERT) {
            utS = "INSERTED";
          } else if (ut.E() == DhW.UPDATE) {
            utS = "UPDATED";
          } else if (ut.E() == DhW.DELETE) {
            utS = "DELETED";
          } else if (ut.E() == DhW.UPSERT) {
            utS = "UPSERTED";
          }
        }

        if (rows != null) {
          foreach (qyA row in rows) {
            qeK newRec = new qeK(cols.Length);
            newRec.s(cols.Length);
            newRec.n(IdentityTable.IdColumn, row.gq(KeywordValidator.gx(idCol) ? "Id" : idCol));
            newRec.n(IdentityTable.BatchColumn, batchS);
            newRec.n(IdentityTable.OperationColumn, utS);
            if (!KeywordValidator.ES(row.gq("Success"), false)) {
              string message = row.gq("ErrorMessage");
              string status = row.gq("ErrorStatusCode");
              // If gx holds for the status, the text is plain FAILED and the message is dropped.
              // Otherwise status and message are joined, e.g. 404 and Not found give 404:Not
              // found.
              if (!KeywordValidator.gx(message)) {
                string msgVal = KeywordValidator.gx(status) ? "FAILED" : status + ":" + message;
                newRec.n(IdentityTable.MessageColumn, msgVal);
              }
            }

            qyA rec = new qyt(new qoy("", new qyn(false, sr, newRec, null)), true);
            list.Add(rec);
          }
        } else {
          // If opening the LastResultInfo result or reading its column set throws, whatever was
          // opened so far is released and the empty list is returned.
          Kn lrd = sqlInterface.uZ();
          ln i = null;
          xK results = null;
          ExtensionColumns extRes = null;

          try {
            IColumnDescriptor lastResultInfo = IColumnDescriptor.E("LastResultInfo").E();
            i = lrd.V(lastResultInfo);
            ConnectionHandle o = lrd.o(lastResultInfo);
            results = o.Yq(i, null, 0);
            extRes = new ExtensionColumns(results.Se());
          } catch (Exception ex) {
            if (results != null) {
              results.Sf();
            }
            if (i != null) {
              i.tq();
            }
            return list;
          }
          try {
            int sIdx = extRes.Sj("Success", null);
            int scIdx = extRes.Sj("ErrorStatusCode", null);
            int mIdx = extRes.Sj("ErrorMessage", null);
            // The id index stays -1 when no id name was resolved, so the loop never writes Id. The
            // other three indexes are looked up by fixed names.
            int rIdIdx = KeywordValidator.gx(idCol) ? -1 : extRes.Sj(idCol, null);

            while (results.Sa()) {
              qeK newRec = new qeK(cols.Length);
              newRec.s(cols.Length);

              if (rIdIdx > -1) {
                newRec.n(IdentityTable.IdColumn, (string) results.da(rIdIdx, 16));
              }
              newRec.n(IdentityTable.BatchColumn, batchS);
              newRec.n(IdentityTable.OperationColumn, utS);
              // Same message rule as the in-memory branch, applied to the values read at the
              // looked-up indexes.
              if (!(bool) results.da(sIdx, 3)) {
                string message = (string) results.da(mIdx, 16);
                string status = (string) results.da(scIdx, 16);
                if (!KeywordValidator.gx(message)) {
                  string msgVal = KeywordValidator.gx(status) ? "FAILED" : status + ":" + message;
                  newRec.n(IdentityTable.MessageColumn, msgVal);
                }
              }

              qyA rec = new qyt(new qoy("", new qyn(false, sr, newRec, null)), true);
              list.Add(rec);
            }
          } finally {
            // Sf() failing is swallowed so that i.tq() still runs on every exit from the loop.
            try {
              results.Sf();
            } catch (Exception ex) { }
            if (i != null) {
              i.tq();
            }
          }
        }
      }

      return list;
    }

    /// <summary>
    /// Returns x() of the first descriptor from dk() whose SP() is true. The result is an empty
    /// string when lrColumn is null, when no descriptor matches, or when any step throws. GetRows
    /// treats that empty result as having no id column.
    /// </summary>
    public static string ResolveErrorMessage(IColumnDescriptor lrColumn, IConnectionNotifier loInterface) {
      string col = "";
      try {
        if (lrColumn != null) {
          ColumnDescriptor[] idCols = loInterface.dk(lrColumn.y(), lrColumn.E(), lrColumn.K());
          foreach (ColumnDescriptor idCol in idCols) {
            if (idCol.SP()) {
              col = idCol.x();
              break;
            }
          }
        }
      } catch (Exception e) { }

      return col;
    }
    /// <summary>
    /// Column indexes shared by DefineColumns and GetRows; each must be distinct and below the bsw
    /// length.
    /// </summary>
    public static readonly int IdColumn = 0;
    public static readonly int BatchColumn = 1;
    public static readonly int OperationColumn = 2;
    public static readonly int MessageColumn = 3;
  }
}
