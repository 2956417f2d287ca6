/*
 * Builds next-N-years bounds as DateTime constants from a default-constructed TimeValueBox.
 * BuildRange gives midnight on 1 January of the year after the reference year. BuildOffsetRange
 * gives 1 January of the year Count years after that.
 */
using System;

namespace QueryEngine {
  internal sealed class NextNYearsRange : RelativeDateRange {
    public NextNYearsRange(ISessionContext context) : base(context) {
    }

    public override string GetKeyword() {
      string keyword = "NEXT_N_YEARS";
      return keyword;
    }

    public override BoolConstant BuildRange() {
      //start date:
      TimeValueBox date = new TimeValueBox();
      date.AddYears(1);
      date = new TimeValueBox(date.GetYear(), 1, 1, 0, 0, 0);
      BoolConstant value = new BoolConstant(DataKind.DateTime, Context.GetProfileLogFactory().FormatDateTime(date));
      return (value);
    }

    public override BoolConstant BuildOffsetRange() {
      TimeValueBox date = new TimeValueBox();
      // Example: reference year Y with Count 2 gives 1 January of Y + 3, while BuildRange gives Y
      // + 1.
      date.AddYears(1 + Count);
      date = new TimeValueBox(date.GetYear(), 1, 1, 0, 0, 0);
      BoolConstant value = new BoolConstant(DataKind.DateTime, Context.GetProfileLogFactory().FormatDateTime(date));
      return (value);
    }
  }
}
