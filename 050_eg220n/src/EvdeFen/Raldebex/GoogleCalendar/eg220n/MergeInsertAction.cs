/*
 * Holds one WHEN NOT MATCHED THEN INSERT branch of a parsed MERGE: the ERK.Insert kind and the
 * column list, whose entries already carry their VALUES.
 */
using EvdeFen.Raldebex.GoogleCalendar.cwg625;
using EvdeFen.Raldebex.GoogleCalendar.dwb693;
using EvdeFen.Raldebex.GoogleCalendar.CIy;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>INSERT action of a MERGE statement.</summary>
internal class MergeInsertAction : MergeAction {
  private EIT<EIJ> columns;
  public MergeInsertAction(EIT<EIJ> columns): base(ERK.Insert) {
    this.columns = columns;
  }
  public EIT<EIJ> p() {
      return this.columns;
  }
}
}
