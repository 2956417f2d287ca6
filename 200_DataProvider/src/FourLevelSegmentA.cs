/*
 * An EdiTransformBase fixed to standard id 4 at construction.
 */
namespace DataProvider {
  internal sealed class FourLevelSegmentA : EdiTransformBase {
    public FourLevelSegmentA(object owner, object context) : base(owner, context) {
      this.SetStandardId(4);
    }
  }
}
