/*
 * Wraps one MYo operand in an MAV node that hands itself to a visitor's oW, answers false from kq
 * and cy, and does nothing in cG.
 */
using System.Data.Common;

namespace rso200I {
  internal sealed class MAG : MAV {
    private readonly MYo operand;
    public MAG(MYo value) {
      this.operand = value;
    }

    public override void oc(Mqk visitor) {
      visitor.oW(this);
    }

    public override bool kq() {
      bool result = false;
      return result;
    }

    public override MkA kU() {
      MkA result = MkA.w();
      return result;
    }

    public override bool cy() {
      bool result = false;
      return result;
    }

    public override void cG() {
    }

    public MYo K() {
      MYo result = this.operand;
      return result;
    }

    public override object kc() {
      // The new node gets the same operand reference, so the duplicate and this node share that
      // operand.
      object result = new MAG(K());
      return result;
    }
  }
}
