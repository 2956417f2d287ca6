using EvdeFen.Raldebex.GoogleCalendar.cwg625;
using EvdeFen.Raldebex.GoogleCalendar.CIy;
using EvdeFen.Raldebex.GoogleCalendar.dwb693;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>INSERT statement parsed representation.</summary>
internal class SimpleInsertStatement : InsertStatement {
  public SimpleInsertStatement(cIP context): base(context) {
    keyword = "INSERT";
  }
  /// <summary>Creates a new statement out of SQL tokens.</summary>
  public SimpleInsertStatement(Eqb tokens,cIP context): base(tokens,context) {
    keyword = "INSERT";
  }
  /// <summary>Creates a deep copy of the statement.</summary>
  public override object XS() {
    // Overridden so the copy keeps the SimpleInsertStatement type; the base XS would create an
    // InsertStatement.
    SimpleInsertStatement copy = new SimpleInsertStatement(((cIP)(null)));
    copy.vI(this);
    return copy;
  }
}
}
