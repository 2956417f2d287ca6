/*
 * Holds a key packet and one revocation signature, plus a state number that records the outcome of
 * checking that signature against a primary key. L loads both values, and i(primaryKey) decides
 * the state, throwing if an issuer match fails to verify. The remaining methods expose parts of
 * the signature or render them as text.
 */
using System;

namespace dgp230B {
  internal sealed class IcR : kjQ, ICloneable {
    /// <summary>
    /// Takes the values 0, 1, 2 and 4 in this class; i() acts only while it is neither 2 nor 4.
    /// </summary>
    private int state;

    private INe keyPacket = new INe();

    private INH signature = new INH();

    private IPv fingerprintText = new IPv();

    private IPv keyIdText = new IPv();

    public IcR() {
      state = 1;
      signature.U();
      keyPacket.U();
    }

    /// <summary>
    /// A null packet leaves the current keyPacket as it is. State always drops back to 1, so a
    /// later i() check runs again.
    /// </summary>
    internal void L(INe packet, INH revocation) {
      if (packet != null)
        keyPacket.R(packet.q(), packet.R());
      signature.R(revocation.q(), revocation.R());
      state = 1;
    }

    public bool k() {
      return (signature.a() == 32);
    }

    public INH c() {
      return signature;
    }

    /// <summary>
    /// fingerprintText is cleared and refilled on every call, so earlier returned text is not
    /// reused.
    /// </summary>
    public string D() {
      fingerprintText.m();
      IPv buffer = new IPv();
      buffer.f(signature.ao());
      IRc.EL(buffer.L(), buffer.S(), fingerprintText);
      return fingerprintText.b();
    }

    public void f(int value) {
      state = value;
    }

    public void E(IPv output) {
      output.o(signature.z(), 8);
    }

    public string o() {
      keyIdText.m();
      IRc.EL(signature.z(), 8, keyIdText);
      return keyIdText.b();
    }

    public int h() {
      return signature.ai();
    }

    public void a(IPv output) {
      output.U(signature.aw());
    }

    public void i(string text, IPv output) {
      keyPacket.L(text, output);
    }

    public bool q(long time) {
      return (signature.ak() > time);
    }

    /// <summary>
    /// With ING.f true the state becomes 4 and nothing is verified. Otherwise the primary key's b()
    /// bytes are compared with the 8 bytes from z(). A match requires m() to verify, or Ibk 119 is
    /// thrown and state stays unchanged. A mismatch sets 0.
    /// </summary>
    public void i(INe primaryKey) {
      if (state != 2 && state != 4)
        if (ING.f(signature)) {
          state = 4;
        } else {
          IPv buffer = new IPv();
          primaryKey.b(buffer);
          if (buffer.X(signature.z(), 8)) {
            if (!signature.m(primaryKey, (Ice)keyPacket))
              throw new Ibk(119, "Revocation signature is not valid!");
            state = 2;
          } else {
            state = 0;
          } 
        }  
    }

    /// <summary>
    /// L resets state to 1, so the f(state) call must come after it to keep the source's state.
    /// </summary>
    public override object Clone() {
      IcR icR = new IcR();
      icR.L(keyPacket, signature);
      icR.f(state);
      return icR;
    }
  }
}
