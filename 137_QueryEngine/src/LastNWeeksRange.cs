/*
 * Builds last-N-weeks bounds as midnight DateTime constants from a default-constructed
 * TimeValueBox. BuildOffsetRange steps back GetDayOfWeek() days to the day numbered 0 in the
 * current week. BuildRange steps back a further 7 * Count days.
 */
using System;

namespace QueryEngine {
  internal sealed class LastNWeeksRange : RelativeDateRange {
    public LastNWeeksRange(ISessionContext context) : base(context) {
    }

    public override string GetKeyword() {
      string keyword = "LAST_N_WEEKS";
      return keyword;
    }

    public override BoolConstant BuildRange() {
      //start date:
      TimeValueBox date = new TimeValueBox();
      // Example: day-of-week 3 with Count 2 gives 3 + 14 = 17 days back; the time part is then cut
      // to midnight.
      date.AddDays(-1 * (date.GetDayOfWeek() + 7 * Count));
      date = new TimeValueBox(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
      BoolConstant value = new BoolConstant(DataKind.DateTime, Context.GetProfileLogFactory().FormatDateTime(date));
      return (value);
    }

    public override BoolConstant BuildOffsetRange() {
      TimeValueBox date = new TimeValueBox();
      date.AddDays(-1 * date.GetDayOfWeek());
      date = new TimeValueBox(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
      BoolConstant value = new BoolConstant(DataKind.DateTime, Context.GetProfileLogFactory().FormatDateTime(date));
      return (value);
    }
  }
}
