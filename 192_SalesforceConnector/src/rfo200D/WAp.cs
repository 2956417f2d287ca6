/*
 * Lists the ids of records deleted in a date window taken from the query. The window ends now when
 * no end is given and starts no earlier than 28 units before now. It lasts at least 60 units of
 * nE, and each row from WSe becomes one output row with its id.
 */
namespace rfo200D {
  using System;

  internal class WAp : WAg, jM, Nt {
    
    public WAp() {
    }
    
    public void HM(fRY context) {
      L(context);
      crh.bu("objectname", WAg.h(crk, this.e, u.X().I()));
      gv startDate = null;
      string startValue = cri.h();
      if ((!(Dz.CT(startValue)) == true)) {
        startDate = gv.Y(startValue);
      }
      gv endDate;
      string endValue = cri.o();
      if ((!(Dz.CT(endValue)) == true)) {
        endDate = gv.Y(endValue);
      }
      else {
        endDate = gv.v();
      }
      gv earliestDate = gv.v();
      // earliestDate is now moved back 28, the limit named in the warning below.
      earliestDate.v((0 - 28));
      // An end earlier than that limit returns without a request, so no rows are produced.
      if ((endDate.nM(earliestDate) < 0)) {
        return;
      }
      // A missing or too-early start is replaced by the limit, and a warning giving the old start,
      // or <NULL>, is logged at level 3.
      if ((((startDate == null) 
            || (startDate.nM(earliestDate) < 0)) == true)) {
        Yg connection = ((Yg)(this.e));
        string message = "The started SystemModstamp is changed to {0}, since, the GetDeleted operation can only get deleted data from the last {1} days.";
        string[] args = new string[2];
        args[0] = ((startDate == null) ? "<NULL>" : startDate.Nr(""));
        args[1] = System.Convert.ToString(28);
        connection.Nr(Dz.hX(message, args), 3);
        startDate = earliestDate;
      }
      long seconds = (endDate.nE() - startDate.nE());
      // Too short a window is widened by moving the end: starts 20 apart move the end forward by
      // 40.
      if ((seconds < 60L)) {
        endDate.z((60L - seconds));
      }
      crh.bu("startdate", startDate.Nr(""));
      crh.bu("enddate", endDate.Nr(""));
      crf.Clear();
      ((fRv)(context)).qy(new WSe(), crh, this);
    }
    
    public string HP() {
      string result = null;
      return result;
    }
    
    public void MN(fYC row) {
      crg.Mr("id", row.eu("id"));
      crg.dk();
    }
  }
}
