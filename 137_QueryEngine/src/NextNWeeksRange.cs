/*
 * Builds next-N-weeks bounds as midnight DateTime constants from a default-constructed
 * TimeValueBox. BuildRange moves forward to the next day whose GetDayOfWeek() is 0.
 * BuildOffsetRange moves a further 7 * Count days on.
 */
using System;

namespace QueryEngine {
  internal sealed class NextNWeeksRange : RelativeDateRange {
    public NextNWeeksRange(ISessionContext context) : base(context) {
    }

    public override string GetKeyword() {
      string keyword = "NEXT_N_WEEKS";
      return keyword;
    }

    public override BoolConstant BuildRange() {
      //start date:
      TimeValueBox date = new TimeValueBox();
      date.AddDays(7 - date.GetDayOfWeek());
      date = new TimeValueBox(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
      BoolConstant value = new BoolConstant(DataKind.DateTime, Context.GetProfileLogFactory().FormatDateTime(date));
      return (value);
    }

    public override BoolConstant BuildOffsetRange() {
      TimeValueBox date = new TimeValueBox();
      // Example: day-of-week 3 with Count 2 gives 7 - 3 + 14 = 18 days forward, against 4 days for
      // BuildRange.
      date.AddDays(7 - date.GetDayOfWeek() + 7 * Count);
      date = new TimeValueBox(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
      BoolConstant value = new BoolConstant(DataKind.DateTime, Context.GetProfileLogFactory().FormatDateTime(date));
      return (value);
    }
  }
}
