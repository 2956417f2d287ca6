/*
 * Rebuilds JSON text from start, end and value events. The stack holds one flag per open object or
 * array, recording whether it already has a member. WriteSeparator uses it to put a comma before
 * every member except the first, and to write none straight after a key. ToString gives an empty
 * string for a bare {} or [].
 */
using System;

namespace sybeLio {
internal sealed class sWY {
  private lIV buffer;
  private lOI<bool> stack;
  private bool afterKey;

  public sWY() {
    buffer = new lIV();
    stack = new lOI<bool>();
    afterKey = false;
  }

  public void r() {
    buffer.w(0);
    stack.N();
    afterKey = false;
  }

  public override string ToString() {
    string text = buffer.ToString();
    return text.Equals("[]") || text.Equals("{}") ? "" : text;
  }

  /// <summary>
  /// Example for {"a":1,"b":2}: a gets no comma, because its frame's flag was false and is now set
  /// true. The 1 follows the key with no comma. b finds the flag true and gets a comma.
  /// </summary>
  private void WriteSeparator() {
    if (stack.P() == 0) {
      return;
    }
    if (afterKey) {
      afterKey = false;
    }
    else {
      if (stack.G()) {
        buffer.Ty(",");
      }
      else {
        stack.t();
        stack.L(true);
      }
    }
  }

  /// <summary>
  /// A token other than { or [ is taken as a key: it goes through YK.FV, then a colon, and the
  /// following value skips its separator.
  /// </summary>
  public void e(string token) {
    if (token.Equals("{")) {
      WriteSeparator();
      stack.L(false);
      buffer.Ty(token);
    }
    else if (token.Equals("[")) {
      WriteSeparator();
      stack.L(false);
      buffer.Ty(token);
    }
    else {
      WriteSeparator();
      YK.FV(token, true, buffer);
      buffer.Ty(":");

      afterKey = true;
    }
  }

  public void d(string token) {
    // Only closing brackets are written; any other end token leaves the text unchanged.
    if (token.Equals("}") || token.Equals("]")) {
      stack.t();
      buffer.Ty(token);
    }
  }

  public void w(string token) {
    WriteSeparator();
    buffer.Ty(token);
  }
}
}
