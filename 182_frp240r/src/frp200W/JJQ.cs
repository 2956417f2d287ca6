/*
 * Runs a bulk query one batch at a time. Each batch's values from request.n are rendered into a
 * single text and sent as a Jxd. A Jbx.E reply or a chained Oq call asks for the next batch. When
 * no values remain, a JxE is sent and finished stops any further batches.
 */
using System;
using EvdeFen.Redshift;

namespace frp200W {
  internal sealed class JJQ : JJl<JcH> {
    private bool finished;
    private int batchIndex;
    /// <summary>
    /// batchIndex advances only after values are found, so indexes 0, 1, 2 and so on are requested
    /// in order. Once n returns null, every later call returns null.
    /// </summary>
    private JJy NextBatch(JcH request) {
      if (this.finished) {
        return null;
      }
      Uxx<object> values = request.n(batchIndex);
      if (values == null) {
        this.finished = true;
        return new JxE();
      }
      batchIndex++;
      Uxx<string> statements = new Uxx<string>();
      JxR connection = request.b();
      PHR text = n(connection, new PHR(), values, connection.m(), connection.s(), connection.j());
      statements.Add(text.ToString());
      return new Jxd(statements);
    }
    /// <summary>
    /// Appends each value to h, separated by m. A null value becomes the word null. In every other
    /// value's text, j is replaced by l. Values for which JxR.F is true are then wrapped in j. For
    /// example, with j ', l '' and m a comma, the values 5, null and a'b (where F is true for a'b)
    /// give 5,null,'a''b'.
    /// </summary>
    public static PHR n(JxR g, PHR h, Uxx<object> i, string j, string l, char m) {
      bool separate = false;
      bool stripNulls = g.UI();
      PHT<object> enumerator = i.n();
      try {
        while (enumerator.MoveNext()) {
          object value = enumerator.Current;
          if (separate) {
            h.vR(m);
          }
          separate = true;
          if (value == null) {
            h.vR("null");
            continue;
          }
          bool quoted = JxR.F(value);
          string text = g.D(value);
          text = text.Replace(j, l);
          // When JPV.i is set, backslashes are doubled after the j replacement.
          if (JPV.i) {
            text = text.Replace("\\", "\\\\");
          }
          if (quoted) {
            h.vR(j);
            // NUL characters are stripped only from quoted values, and only when the connection's
            // UI() is true.
            if (stripNulls) {
              text = text.Replace("\0", "");
            }
            h.vR(text);
            h.vR(j);
          } else {
            h.vR(text);
          }
        }
      }
      finally {
        if (enumerator != null) {
          ((System.IDisposable)enumerator).Dispose();
        }
      }
      return h;
    }
    /// <summary>
    /// Runs for each message queued to send. Unless that message's type is JbJ.U, the next batch is
    /// queued right behind it in the same write.
    /// </summary>
    protected internal override JJy Oq(JcH request, JJy message) {
      JJy next;
      if (message.UX().t(JbJ.U)) {
        next = null;
      }
      else {
        next = NextBatch(request);
      }
      return next;
    }
    /// <summary>
    /// A Jbx.E reply prompts the next batch. Every other reply falls through to JJl's handling.
    /// </summary>
    protected internal override JJy yv(JcH request, JJy message, JbI response) {
      JJy next;
      if (response.UX().t(Jbx.E)) {
        next = NextBatch(request);
      }
      else {
        next = base.yv(request, message, response);
      }
      return next;
    }
    public override string ToString() {
      string g = "Run bulk query";
      return g;
    }
  }
}
