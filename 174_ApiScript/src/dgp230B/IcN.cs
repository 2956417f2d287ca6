/*
 * Holds one INy and a list of signature objects, and lets callers add to that list or copy it into
 * another kMT. The constructor calls U() on the held INy, and G later loads it from a packet's q()
 * and R() values. Clone builds a new IcN whose list holds fresh INH objects.
 */
using System;

namespace dgp230B {
  internal sealed class IcN : kjQ, ICloneable {
    private INy userId = new INy();

    private kMT signatures = new kMT();

    public IcN() {
      userId.U();
    }

    internal void G(INy packet) {
      userId.R(packet.q(), packet.R());
    }

    public INy U() {
      return userId;
    }

    public void f(INH signature) {
      signatures.Add(signature);
    }

    /// <summary>
    /// Appends every held entry to target in order. Each entry is cast to Ice, so any entry of
    /// another type would throw InvalidCastException here.
    /// </summary>
    public void L(kMT target) {
      for (int i = 0; i < signatures.Count; i++) {
        Ice signature = (Ice)signatures[i];
        target.Add(signature);
      }
    }

    /// <summary>
    /// The clone gets no references to the old list's objects: each signature is rebuilt into a new
    /// INH through R(q(), R()).
    /// </summary>
    public override object Clone() {
      IcN icN = new IcN();
      icN.G(userId);
      for (int i = 0; i < signatures.Count; i++) {
        INH copy = new INH();
        INH original = (INH)signatures[i];
        copy.R(original.q(), original.R());
        icN.signatures.Add(copy);
      } 
      return icN;
    }
  }
}
