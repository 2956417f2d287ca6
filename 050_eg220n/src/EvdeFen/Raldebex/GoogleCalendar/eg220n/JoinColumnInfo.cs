using EvdeFen.Raldebex.GoogleCalendar.cwg625;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>Provides additional information for expression.</summary>
internal sealed class JoinColumnInfo : Enf {
  private EoI joinedColumns;

  private EqD[] sourceValues;

  /// <summary>
  /// Pairs a joined-columns object with a list of source values.
  /// </summary>
  public JoinColumnInfo(EoI joinedColumns,EqD[] sourceValues) {
    this.joinedColumns = joinedColumns;
    this.sourceValues = sourceValues;
  }

  /// <summary>Returns dictionary of joined columns.</summary>
  public EoI H() {
      return this.joinedColumns;
  }

  /// <summary>Gets source values list.</summary>
  public EqD[] e() {
      return this.sourceValues;
  }

  /// <summary>Creates a copy of object.</summary>
  public object XS() {
    // sourceValues must not be null. Each value goes through XS, but joinedColumns is passed to
    // the copy as is, so both instances share it.
    EqD[] values = new EqD[sourceValues.Length];
    for (int index = 0; index < values.Length; ++index) {
      values[index] = ((EqD)(sourceValues[index].XS()));
    }
    JoinColumnInfo copy = new JoinColumnInfo(this.joinedColumns,values);
    object result = copy;
    return result;
  }
}
}
