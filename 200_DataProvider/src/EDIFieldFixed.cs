/*
 * Two small specialisations: an EdiTranslator that sets component type 3 both when built and after
 * every ResetSettings, and an EdiWriter built with standard id 4.
 */
namespace DataProvider {
  internal sealed class ThreeLevelSegmentC : EdiTranslator {
    public ThreeLevelSegmentC(object owner, object context) : base(owner, context) {
      this.SetComponentType(3);
    }
    public override void ResetSettings() {
      base.ResetSettings();
      this.SetComponentType(3);
    }
  }
  internal sealed class FourLevelSegmentB : EdiWriter {
    public FourLevelSegmentB(object owner, object context) : base(owner, context) {
      this.SetStandardId(4);
    }
  }
}
