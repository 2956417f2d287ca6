/*
 * Holds a key packet, one binding signature and a list of other signatures, with a state number
 * that records whether they have been verified against a primary key. R(primaryKey) does that
 * check and throws Ibk 119 on any failure. The other methods expose the key, its time values and
 * text forms. i, f and Clone copy all of this into another Icc, and f can turn a type-7 key into
 * an INO.
 */
using System;

namespace dgp230B {
  internal sealed class Icc : kjQ, ICloneable {
    /// <summary>
    /// Stays null until L, i or f sets it. f(), b(), q(), c() and L(string, IPv) dereference it
    /// without a check.
    /// </summary>
    private INe keyPacket;

    private INH bindingSignature = new INH();

    private int state;

    private kMT signatures = new kMT();

    private IPv fingerprintText = new IPv();

    private IPv keyIdText = new IPv();

    public Icc() {
      state = 1;
      bindingSignature.U();
      keyPacket = null;
    }

    /// <summary>
    /// Type 7 gets an INM and any other type gets an INO, and Ve then copies the packet's contents
    /// into it.
    /// </summary>
    public void L(INe packet) {
      if (packet.i() == 7)
        keyPacket = new INM();
      else
        keyPacket = new INO();
      keyPacket.Ve(packet);
    }

    public INe S() {
      return keyPacket;
    }

    public void E(INH signature) {
      bindingSignature.R(signature.q(), signature.R());
    }

    public bool G() {
      return bindingSignature.@as();
    }

    public int a() {
      return bindingSignature.aj();
    }

    public void b(INH signature) {
      signatures.Add(signature);
    }

    /// <summary>
    /// The binding signature is left out when ING.f reports it; the other signatures are always
    /// added, in list order.
    /// </summary>
    public void U(kMT target) {
      if (!ING.f(bindingSignature))
        target.Add(bindingSignature);
      for (int index = 0; index < signatures.Count; index++) {
        Ice signature = (Ice)signatures[index];
        target.Add(signature);
      }
    }

    public string f() {
      fingerprintText.m();
      IPv buffer = new IPv();
      keyPacket.b(buffer);
      IRc.EL(buffer.L(), buffer.S(), fingerprintText);
      return fingerprintText.b();
    }

    public void L(string text, IPv output) {
      keyPacket.L(text, output);
    }

    public string b() {
      keyIdText.m();
      IPv buffer = new IPv();
      keyPacket.R(buffer);
      IRc.EL(buffer.L(), buffer.S(), keyIdText);
      return keyIdText.b();
    }

    public int q() {
      return keyPacket.b();
    }

    public long c() {
      return keyPacket.v();
    }

    public uint t() {
      return bindingSignature.aa();
    }

    /// <summary>
    /// A signature is checked only when its 8-byte z() matches the primary key's b() bytes, and
    /// every such match must verify. For example, if the binding signature matches and one of two
    /// extra signatures matches, two m() calls run. On a throw, state is left as it was.
    /// </summary>
    public void R(INe primaryKey) {
      if (state != 2 && state != 4)
        if (ING.f(bindingSignature)) {
          state = 4;
        } else {
          IPv buffer = new IPv();
          primaryKey.b(buffer);
          bool matched = buffer.X(bindingSignature.z(), 8);
          if (matched)
            if (!bindingSignature.m(primaryKey, (Ice)keyPacket))
              throw new Ibk(119, "Subkey signature is not valid!");
          for (int i = 0; i < signatures.Count; i++) {
            INH signature = (INH)signatures[i];
            if (buffer.X(signature.z(), 8)) {
              matched = true;
              if (!signature.m(primaryKey, (Ice)keyPacket))
                throw new Ibk(119, "Subkey signature is not valid!");
            }
          }
          // With no matching issuer id the binding signature itself must verify.
          if (!matched && !bindingSignature.m(primaryKey, (Ice)keyPacket))
            throw new Ibk(119, "Subkey signature is not valid!");
          state = 2;
        }
    }

    /// <summary>
    /// Only the extra list is searched, not the binding signature.
    /// </summary>
    public bool D() {
      for (int i = 0; i < signatures.Count; i++) {
        INH signature = (INH)signatures[i];
        if (signature.a() == 40)
          return true;
      }
      return false;
    }

    /// <summary>
    /// With c() = 1,000,000 and t() = 60, this is true once IRc.EL() exceeds 1,060,000. A t() of 0
    /// never expires.
    /// </summary>
    public bool n() {
      long num1 = c();
      long num2 = t();
      return (num2 > 0L && IRc.EL() > num1 + (num2 * 1000L));
    }

    /// <summary>
    /// An INM is always built, whatever the source's type, and a(text) is applied to it. If the
    /// source key is null, this object's own keyPacket is left unchanged.
    /// </summary>
    public void i(Icc source, string text) {
      state = source.state;
      if (source.keyPacket != null) {
        keyPacket = new INM();
        INM secretKey = (INM)keyPacket;
        secretKey.i(source.keyPacket);
        secretKey.a(text);
      } 
      E(source.bindingSignature);
      for (int i = 0; i < source.signatures.Count; i++) {
        INH copy = new INH();
        INH original = (INH)source.signatures[i];
        copy.R(original.q(), original.R());
        signatures.Add(copy);
      } 
    }

    public override object Clone() {
      Icc icc = new Icc();
      f(icc, false);
      return icc;
    }

    /// <summary>
    /// asPublic matters only for type 7, where it yields an INO filled through i() instead of an
    /// INM copy. The copied signatures are appended to target's existing list, not put in its
    /// place.
    /// </summary>
    public void f(Icc target, bool asPublic) {
      target.state = state;
      if (keyPacket != null)
        if (keyPacket.i() == 7) {
          if (asPublic) {
            target.keyPacket = new INO();
            target.keyPacket.i(keyPacket);
          } else {
            target.keyPacket = new INM();
            target.keyPacket.Ve((INM)keyPacket);
          } 
        } else {
          target.keyPacket = new INO();
          target.keyPacket.Ve(keyPacket);
        }  
      target.E(bindingSignature);
      for (int i = 0; i < signatures.Count; i++) {
        INH copy = new INH();
        INH original = (INH)signatures[i];
        copy.R(original.q(), original.R());
        target.signatures.Add(copy);
      } 
    }
  }
}
