/*
 * An EdiTransformBase fixed to standard id 3 at construction.
 */
using System.Data.Common;

namespace DataProvider {
  internal sealed class ThreeLevelSegmentA : EdiTransformBase {
    public ThreeLevelSegmentA(object owner, object context) : base(owner, context) {
      this.SetStandardId(3);
    }
  }
}
