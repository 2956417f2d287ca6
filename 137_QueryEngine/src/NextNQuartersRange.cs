/*
 * Builds next-N-quarters bounds as midnight DateTime constants from a default-constructed
 * TimeValueBox. BuildRange gives day 1 of the next quarter. BuildOffsetRange gives day 1 of the
 * quarter Count quarters after that, with quarters starting in months 1, 4, 7 and 10.
 */
using System;

namespace QueryEngine {
  internal sealed class NextNQuartersRange : RelativeDateRange {
    public NextNQuartersRange(ISessionContext context) : base(context) {
    }

    public override string GetKeyword() {
      string keyword = "NEXT_N_QUARTERS";
      return keyword;
    }

    public override BoolConstant BuildRange() {
      //start date:
      TimeValueBox date = new TimeValueBox();
      // Example: month 5 gives 3 - 1 = 2 months forward, to month 7; month 4 gives 3 months
      // forward, also to month 7.
      date.AddMonths(3 - ((date.GetMonth() - 1) % 3));
      date = new TimeValueBox(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
      BoolConstant value = new BoolConstant(DataKind.DateTime, Context.GetProfileLogFactory().FormatDateTime(date));
      return (value);
    }

    public override BoolConstant BuildOffsetRange() {
      TimeValueBox date = new TimeValueBox();
      date.AddMonths(3 - ((date.GetMonth() - 1) % 3) + 3 * Count);
      date = new TimeValueBox(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
      BoolConstant value = new BoolConstant(DataKind.DateTime, Context.GetProfileLogFactory().FormatDateTime(date));
      return (value);
    }
  }
}
