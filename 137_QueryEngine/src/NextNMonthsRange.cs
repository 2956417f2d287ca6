/*
 * Builds next-N-months bounds as DateTime constants from a default-constructed TimeValueBox.
 * BuildRange gives midnight on day 1 of the month after the reference month. BuildOffsetRange
 * gives day 1 of the month Count months after that.
 */
using System;

namespace QueryEngine {
  internal sealed class NextNMonthsRange : RelativeDateRange {
    public NextNMonthsRange(ISessionContext context) : base(context) {
    }

    public override string GetKeyword() {
      string keyword = "NEXT_N_MONTHS";
      return keyword;
    }

    public override BoolConstant BuildRange() {
      //start date:
      TimeValueBox date = new TimeValueBox();
      date.AddMonths(1);
      date = new TimeValueBox(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
      BoolConstant value = new BoolConstant(DataKind.DateTime, Context.GetProfileLogFactory().FormatDateTime(date));
      return (value);
    }

    public override BoolConstant BuildOffsetRange() {
      TimeValueBox date = new TimeValueBox();
      // Example: reference month 5 with Count 3 moves 1 + 3 = 4 months on, to day 1 of month 9,
      // while BuildRange gives month 6.
      date.AddMonths(1 + Count);
      date = new TimeValueBox(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
      BoolConstant value = new BoolConstant(DataKind.DateTime, Context.GetProfileLogFactory().FormatDateTime(date));
      return (value);
    }
  }
}
