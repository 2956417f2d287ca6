/*
 * Creates operation errors through SQ.f with the shared instance b. It translates messages of kind
 * SQ.avl through a lookup table, where only a non-empty entry replaces the original text.
 */
using System;

namespace fn230e {
  internal class nBR : H {

    public static EP Y(string code, string format, params object[] args) { EP rr = SQ.f(b, code, format, args); return rr; }
    protected internal nBR() { this.messages = new OdG<string, string>(); this.messages.dW("Column {0} is required", ""); this.messages.dW("Operator {0} not supported", ""); }
    public string h(string kind, string message) {
      string rr = message;
      if (kind.Equals(SQ.avl)) {
        string translated = this.messages.Mx(message);
        if (!aB.yj(translated))
          rr = translated;
      }

      return rr;
    }
    private OdG<string, string> messages = null;
    public static nBR b = new nBR();
  }
}
