/*
 * Collects character chunks into one buffer; U parses the accumulated text with DNz.t, and Z
 * discards everything gathered so far.
 */
using EvdeFen.ODBCm;

namespace jwo230I {
 internal class DNK : Yz {

  private DDv buffer;

  public DNK() {
   Z();
  }

  public void uN(char[] chars) {
   buffer.Ar(chars, 0, chars.Length);
  }

  public void ui(char[] chars, int offset, int length) {
   buffer.Ar(chars, offset, length);
  }

  public void Z() {
   buffer = new DDv();
  }

  public void um() {}

  public DNz U() { return DNz.t(buffer.ToString()); }
 }
}
