/*
 * Holds one WHEN MATCHED THEN UPDATE branch of a parsed MERGE: the ERK.Update kind and its SET
 * assignment list, which O() returns as stored.
 */
using EvdeFen.Raldebex.GoogleCalendar.cwg625;
using EvdeFen.Raldebex.GoogleCalendar.dwb693;
using EvdeFen.Raldebex.GoogleCalendar.CIy;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>UPDATE action of a MERGE statement.</summary>
internal class MergeUpdateAction : MergeAction {
  private EIT<EIJ> assignments;
  public MergeUpdateAction(EIT<EIJ> assignments): base(ERK.Update) {
      this.assignments = assignments;
  }
  public EIT<EIJ> O() {
      return this.assignments;
  }
}
}
