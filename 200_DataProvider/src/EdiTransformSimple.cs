namespace DataProvider {
  /// <summary>
  /// Same transform with the standard fixed to 1 at construction.
  /// </summary>
  internal sealed class EdiTransformSimple : EdiTransformBase {

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="oH">Handlers value.</param>
    /// <param name="od">External context.</param>
    public EdiTransformSimple(object oH, object od): base(oH, od) { 
      // This overrides the standard 0 set by the base constructor, which also reconfigures the
      // reader.
      SetStandardId(1);
    }
  }
  
}
