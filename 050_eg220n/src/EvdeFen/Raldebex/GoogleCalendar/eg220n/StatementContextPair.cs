using EvdeFen.Raldebex.GoogleCalendar.cwg625;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>Container for grouped by(EnZ,EnK) instances.</summary>
internal class StatementContextPair {
  /// <summary>Second element of a pair.</summary>
  public readonly EnK D;
  /// <summary>First element of a pair.</summary>
  public readonly EnZ n;
  /// <summary>
  /// Both members are readonly and set only here; null is not checked.
  /// </summary>
  public StatementContextPair(EnZ statement,EnK context) {
    this.n = statement;
    D = context;
  }
}
}
