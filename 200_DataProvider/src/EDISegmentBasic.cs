/*
 * Two small specialisations: an EdiTranslator that sets component type 1 both when built and after
 * every ResetSettings, and an EdiWriter built with standard id 0.
 */
namespace DataProvider {
  internal sealed class OneLevelSegmentA : EdiTranslator {
    public OneLevelSegmentA(object owner, object context) : base(owner, context) {
      this.SetComponentType(1);
    }
    public override void ResetSettings() {
      base.ResetSettings();
      this.SetComponentType(1);
    }
  }
  internal sealed class ZeroLevelSegmentB : EdiWriter {
    public ZeroLevelSegmentB(object owner, object context) : base(owner, context) {
      this.SetStandardId(0);
    }
  }
}
