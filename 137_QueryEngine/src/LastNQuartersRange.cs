/*
 * Builds last-N-quarters bounds as midnight DateTime constants from a default-constructed
 * TimeValueBox. BuildRange yields day 1 of the quarter Count quarters before the reference
 * quarter. BuildOffsetRange yields day 1 of the reference quarter, with quarters starting in
 * months 1, 4, 7 and 10.
 */
using System;

namespace QueryEngine {
  internal sealed class LastNQuartersRange : RelativeDateRange {
    public LastNQuartersRange(ISessionContext context) : base(context) {
    }

    public override string GetKeyword() {
      string keyword = "LAST_N_QUARTERS";
      return keyword;
    }

    public override BoolConstant BuildRange() {
      //start date:
      TimeValueBox date = new TimeValueBox();
      // (month - 1) % 3 is the distance back to the first month of the quarter. Example: month 5
      // with Count 2 gives 1 + 6 = 7 months back, which is month 10 of the previous year.
      date.AddMonths(-1 * ((date.GetMonth() - 1) % 3 + 3 * Count));
      date = new TimeValueBox(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
      BoolConstant value = new BoolConstant(DataKind.DateTime, Context.GetProfileLogFactory().FormatDateTime(date));
      return (value);
    }

    public override BoolConstant BuildOffsetRange() {
      TimeValueBox date = new TimeValueBox();
      date.AddMonths(-1 * ((date.GetMonth() - 1) % 3));
      date = new TimeValueBox(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
      BoolConstant value = new BoolConstant(DataKind.DateTime, Context.GetProfileLogFactory().FormatDateTime(date));
      return (value);
    }
  }
}
