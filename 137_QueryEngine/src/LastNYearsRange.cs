/*
 * Builds last-N-years bounds as DateTime constants from a default-constructed TimeValueBox.
 * BuildRange gives midnight on 1 January of the year Count years before the reference year.
 * BuildOffsetRange gives midnight on 1 January of the reference year.
 */
using System;

namespace QueryEngine {
  internal sealed class LastNYearsRange : RelativeDateRange {
    public LastNYearsRange(ISessionContext context) : base(context) {
    }

    public override string GetKeyword() {
      string keyword = "LAST_N_YEARS";
      return keyword;
    }

    public override BoolConstant BuildRange() {
      //start date:
      TimeValueBox date = new TimeValueBox();
      // Example: Count 2 turns reference year Y into 1 January of Y - 2; the month and day of the
      // reference date are discarded.
      date.AddYears(-1 * Count);
      date = new TimeValueBox(date.GetYear(), 1, 1, 0, 0, 0);
      BoolConstant value = new BoolConstant(DataKind.DateTime, Context.GetProfileLogFactory().FormatDateTime(date));
      return (value);
    }

    public override BoolConstant BuildOffsetRange() {
      TimeValueBox date = new TimeValueBox();
      date = new TimeValueBox(date.GetYear(), 1, 1, 0, 0, 0);
      BoolConstant value = new BoolConstant(DataKind.DateTime, Context.GetProfileLogFactory().FormatDateTime(date));
      return (value);
    }
  }
}
