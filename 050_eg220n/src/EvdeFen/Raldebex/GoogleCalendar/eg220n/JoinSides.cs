using EvdeFen.Raldebex.GoogleCalendar.cwg625;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>
/// Built with the left side only. The right side and its two flags stay null and false until L is
/// called, and a later L call replaces them.
/// </summary>
internal sealed class JoinSides {
  private EID left;
  private bool leftOuter;
  private EID right;
  private bool rightOuter;
  private bool rightInner;
  public JoinSides(EID left,bool leftOuter) {
    this.left = left;
    this.leftOuter = leftOuter;
  }
  public void L(EID right,bool rightOuter,bool rightInner) {
    this.right = right;
    this.rightOuter = rightOuter;
    this.rightInner = rightInner;
  }
  /// <summary>Gets flag indicating whether left source is an outer source.</summary>
  public bool e() {
      return this.leftOuter;
  }
  /// <summary>Gets flag indicating whether right source is an inner source.</summary>
  public bool M() {
      return this.rightInner;
  }
  /// <summary>Gets the right-hand expression.</summary>
  public EID t() {
      return this.right;
  }
  /// <summary>Gets the left-hand expression.</summary>
  public EID H() {
      return this.left;
  }
  /// <summary>Gets flag whether right source is an outer source.</summary>
  public bool g() {
      return this.rightOuter;
  }
}
}
