/*
 * Stands for a WHEN MATCHED THEN DELETE branch of a parsed MERGE, carrying only the ERK.Delete
 * kind.
 */
using EvdeFen.Raldebex.GoogleCalendar.cwg625;
using EvdeFen.Raldebex.GoogleCalendar.dwb693;
using EvdeFen.Raldebex.GoogleCalendar.CIy;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>DELETE action of a MERGE statement.</summary>
internal class MergeDeleteAction : MergeAction {
  public MergeDeleteAction(): base(ERK.Delete) {
  }
}
}
