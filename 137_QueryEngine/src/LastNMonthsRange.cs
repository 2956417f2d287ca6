/*
 * Builds the two bounds of a last-N-months filter as DateTime constants, formatted by the profile
 * log factory, from the reference date of a default-constructed TimeValueBox. BuildRange gives
 * midnight on day 1 of the month Count months back. BuildOffsetRange gives midnight on day 1 of
 * the reference month.
 */
using System;

namespace QueryEngine {
  internal sealed class LastNMonthsRange : RelativeDateRange {
    public LastNMonthsRange(ISessionContext context) : base(context) {
    }

    public override string GetKeyword() {
      string keyword = "LAST_N_MONTHS";
      return keyword;
    }

    public override BoolConstant BuildRange() {
      //start date:
      TimeValueBox date = new TimeValueBox();
      // Example: a reference in month 5 with Count 3 gives day 1 of month 2.
      date.AddMonths(-1 * Count);
      date = new TimeValueBox(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
      BoolConstant value = new BoolConstant(DataKind.DateTime, Context.GetProfileLogFactory().FormatDateTime(date));
      return (value);
    }

    public override BoolConstant BuildOffsetRange() {
      TimeValueBox date = new TimeValueBox();
      date = new TimeValueBox(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
      BoolConstant value = new BoolConstant(DataKind.DateTime, Context.GetProfileLogFactory().FormatDateTime(date));
      return (value);
    }
  }
}
