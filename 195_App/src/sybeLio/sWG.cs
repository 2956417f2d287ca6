/*
 * Collects one request's response and turns server-side failures into Na. Body chunks of kind 1
 * reach F, are converted to text by the decoder, optionally appended to a capture buffer, and fed
 * to the parser. R with kind 1 calls the parser's k. Failures in these callbacks are stored in
 * error rather than thrown, and V rethrows them later. v throws as soon as a parsed row has a
 * column starting with errors. or named _. T passes a content-type header value to the parser. The
 * remaining callbacks do nothing.
 */
using System;

namespace sybeLio {
internal class sWG : lN, lF, sq {
  private VM       decoder;
  private sI       parser;

  private Na error;
  private bool     captureResponse = false;
  private lIV      responseText = null;

  /// <summary>
  /// Every instance owns its own decoder and parser, so callers create a fresh handler for every
  /// request, including each poll.
  /// </summary>
  public sWG(lbI context) {
    decoder = new VM();

    parser = new sI(context);
    parser.d(true);
    parser.e(1);
    parser.L('.');
    parser.t(this);
    parser.f("$");
  }

  public void N(bool capture) {
    captureResponse = capture;
    // The buffer exists only after N(true); until then P returns null.
    if (capture) {
      responseText = new lIV();
    }
  }

  public string P() {
    return (responseText != null ? responseText.ToString() : null);
  }

  public void V() {
    if (this.error != null) {
      throw this.error;
    }
  }

  public void F(int kind, long offset, int length, byte[] data) {
    // Once an error is stored, later chunks are dropped.
    if (this.error != null) {
      return;
    }

    // Only kind 1 data is decoded; any other kind is ignored.
    if (kind == 1) {
      try {
        decoder.i(data);
        string text = decoder.G();
	      
	      if (captureResponse) {
          responseText.Ty(text);
	      }
        parser.V(text);
      }
      catch (Na ex) {
        error = ex;
      }
    }
  }

  public void R(int kind) {
    if (kind == 1) {
      try {
        parser.k();
      }
      catch (Na ex) {
        error = ex;
      }
      catch (Exception ex) {
        error = new Na("Couchbase", YK.vB(ex));
      }
    }
  }

  public void v(lbI context) {
    lXq row = context.nH();
    string[] columns = row.ny();
      
    // The errors. columns are checked in a first pass, so they take precedence over a _ column on
    // the same row.
    foreach (string column in columns) {
      if (column.StartsWith("errors.")) {
        throw new Na("Couchbase", "Error received from server: " + row.cs(column));
      }
    }

    foreach (string column in columns) {
      if (column.Equals("_")) {
        throw new Na("Couchbase", "Error received from server: " + row.cs(column));
      }
    }
  }
      
  public void T(string name, string value) {
    if (YK.PY(name, "content-type")) {
      parser.L(value);
    }
  }
      
  public void W(int code, string message) {
    // A zero code is not an error, and a later code never replaces an error that is already
    // stored.
    if (code != 0 && error == null) {
      error = new Na(code + "", message);
    }
  }

  public void I(int code, string text) {}
  public void H(string name, int code, string text) {}
  public void c(int code, string text) {}
  public void E(int code, string text, string extra) {}
  public void n(string name, bool[] result) {}
  public void Q(string name, string value, string extra1, string extra2, string extra3, bool flag) {}
  public void F(byte[] data, string text, string extra1, string extra2, bool[] result) {}
  public void y(string text) {}
  public void I(int code) {}
  public void j(string name, int code, string text) {}
}
}
