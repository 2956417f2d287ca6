/*
 * Vector with no values and no children: ep rejects any child, yl returns an empty list, eB
 * returns null, and eZ reports true below the count set by Hx and throws a bare Exception at or
 * past it.
 */
using System;

namespace owo240q {
internal sealed class Rvk : RvJ {
  // Constructors
  public Rvk(RTm field) : base(field) {}

  // Methods
  public override void ep(epX<RTm> children) {
    if (children.HF()
        > 0) {
      throw new ArgumentException(
          "primitive type vector can not have children");
    }
  }

  public override epX<RvJ> yl() {
    return new epX<RvJ>();
  }

  public override void Hx(RTR node, epX<RDc> buffers) {
    base.Hx(node, buffers);
  }

  public override object eB(int index) {
    return null;
  }

  public override bool eZ(int index) {
    if (index < eft) {
      return true;
    } else {
      throw new Exception();
    }
  }
}
}
