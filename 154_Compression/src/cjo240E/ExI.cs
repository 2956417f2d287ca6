/*
 * Leaf node with type code 1 and no child list; both of its names, used by mbL, come from the
 * wrapped ExG.
 */
namespace cjo240E {
  internal sealed class ExI : Ext
  {
    private ExG element;

    public ExI(ExG e) {
      element=e;
    }

    public override string mbI() {
      return element.o();
    }

    public override string mbZ() {
      return element.N();
    }

    public override int mvF() {
      return 1;
    }

    public override ExG mvm() {
      return element;
    }

    public override ExG mvA() {
      return element;
    }
  }
}
