/*
 * ExecuteGetValidTerms lists the request's columns and finds the row whose sps:name matches the
 * columnname input, ignoring case. It takes that row's term store, term set and anchor ids and
 * writes them into Request. It then issues a TermSetQuery, and AddTermRows copies each collected
 * row into a new output row. Both queries fill the shared Rows list through CollectRow, so Rows is
 * cleared before each one.
 */
using System;

namespace SharePointProvider {
  /// <summary>
  /// <p>GetValidTerms implements a GetValidTerms WebService stored procedure.</p>
  /// </summary>
  internal class GetValidTermsCommand : SharePointOperation, ActivityBase, IMetadataProvider {

    public void ExecuteGetValidTerms(ActivityContext trans) {
      Initialize(trans);
      string columnName = trans.sL("columnname");

      Rows.Clear();
      ((ICommandHost) trans).OV(new ListColumnsAction(), Request, this);

      string termstoreId = "";
      string termsetId = "";
      string anchorId = "";
      for (int i = 0; i < Rows.w(); i++) {
        IRow row = (IRow) Rows.t(i);
        // Only the first match is read; any empty id on it leaves the matching variable as an
        // empty string.
        if (!row.K("sps:name").ToLower().Equals(columnName.ToLower()))
          continue;
        if (!PlatformHelper.xN(row.K("sps:termstoreid"))) {
          termstoreId = row.K("sps:termstoreid");
        }
        if (!PlatformHelper.xN(row.K("sps:termsetid"))) {
          termsetId = row.K("sps:termsetid");
        }
        if (!PlatformHelper.xN(row.K("sps:anchorid"))) {
          anchorId = row.K("sps:anchorid");
        }
        break;
      }
      // A missing term store or term set id, including the case where no column matched, stops the
      // command here; a missing anchor id does not.
      if (termstoreId.Equals("") || termsetId.Equals("")) {
        throw ExceptionFactory.x("SharePoint Exception", "A taxonomy field with the name {0} could not be located.", columnName) ;
      }

      Request.ik("termstoreid", termstoreId);
      Request.ik("termsetid", termsetId);

      // termid is set only when the anchor id contains neither "0000" nor "0-0"; an empty anchor
      // id passes this test and is written as an empty termid.
      if (anchorId.IndexOf("0000") == -1
      && anchorId.IndexOf("0-0") == -1) {
        Request.ik("termid", anchorId);
      }

      Request.ik("lcid", trans.sL("localeid"));

      Rows.Clear();
      ((ICommandHost) trans).OV(new TermSetQuery(), Request, this);
      AddTermRows();
    }


    public void AddTermRows() {
      for (int i = 0; i < Rows.w(); i++) {
        IRow aRow = (IRow) Rows.t(i);
        IRow wRow;
        // Rows for which xN is true on the value K returns for the empty key are skipped and
        // produce no output row.
        if (PlatformHelper.xN(aRow.K(""))) {
          continue;
        }
        wRow = ((IRowFactory) Context.qO()).m();
        wRow.E(aRow.v());
        Context.qi();
      }

    }

    public string GetDescription() {
      string description = "";
      return description;
    }

    public void CollectRow(IRequestParams r ) {
      IRow row = ((IRowFactory) r).m();
      Rows.Add(row);
      return;
    }
  }
}
