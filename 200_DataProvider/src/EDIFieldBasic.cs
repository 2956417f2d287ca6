/*
 * Two small specialisations: an EdiTranslator that sets component type 2 both when built and after
 * every ResetSettings, and an EdiWriter built with standard id 3.
 */
namespace DataProvider {
  internal sealed class TwoLevelSegmentA : EdiTranslator {
    public TwoLevelSegmentA(object owner, object context) : base(owner, context) {
      this.SetComponentType(2);
    }
    public override void ResetSettings() {
      base.ResetSettings();
      this.SetComponentType(2);
    }
  }
  internal sealed class ThreeLevelSegmentB : EdiWriter {
    public ThreeLevelSegmentB(object owner, object context) : base(owner, context) {
      this.SetStandardId(3);
    }
  }
}
