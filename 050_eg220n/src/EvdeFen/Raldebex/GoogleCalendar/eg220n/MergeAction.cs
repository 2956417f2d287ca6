using System;
using EvdeFen.Raldebex.GoogleCalendar.cwg625;
using EvdeFen.Raldebex.GoogleCalendar.dwb693;
using EvdeFen.Raldebex.GoogleCalendar.CIy;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>Action of a MERGE statement.</summary>
internal abstract class MergeAction {
  /// <summary>
  /// The ERK kind must match the subclass, because MergeStatement.vI casts by it when copying.
  /// </summary>
  private ERK action;
  public MergeAction(ERK action) {
      this.action = action;
  }
  /// <summary>Gets semantic action of an item.</summary>
  public ERK V() {
      return this.action;
  }
}
}
