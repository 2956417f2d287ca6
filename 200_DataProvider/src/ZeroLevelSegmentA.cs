/*
 * An EdiTransformBase fixed to standard id 0 at construction.
 */
namespace DataProvider {
  internal sealed class ZeroLevelSegmentA : EdiTransformBase {
    public ZeroLevelSegmentA(object owner, object context) : base(owner, context) {
      this.SetStandardId(0);
    }
  }
}
