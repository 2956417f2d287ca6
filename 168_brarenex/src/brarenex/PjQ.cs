/*
 * Overrides XY so each oc call returns a new PjH.
 */
using core150v;

namespace brarenex
{
  internal sealed class PjQ : XY {
    public override jC oc() {
      jC ret = new PjH();
      return ret;
    }
  }
}
