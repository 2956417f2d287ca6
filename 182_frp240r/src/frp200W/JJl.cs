/*
 * Runs a query and delivers server replies into the request's result object t(). BR sends a JxT
 * with the query text, unless a message is still pending from an earlier flush. lZ handles each
 * reply: rows are decoded and stored, row descriptions start results, completions record status,
 * errors are remembered, and a ready reply reports success only if no error came before it. A
 * flush every 1000 rows can set a pending message, which ends the current exchange until F takes
 * it.
 */
using System;
using EvdeFen.Redshift;

namespace frp200W {
  internal class JJl<TRequest> : JPZ<TRequest> where TRequest : JcT {
    private int rowCount;
    private bool commandCompleted;
    private bool queryLogged;
    /// <summary>
    /// The query is logged only on the first call for this instance, because queryLogged is set
    /// unconditionally afterwards.
    /// </summary>
    protected internal override void BN(TRequest request) {
      string query = request.K();
      if (!this.queryLogged) {
        JxR connection = request.b();
        object[] arguments = new object[1];
        arguments[0] = query;
        connection.t("Query to send: {0}", 3, arguments);
      }
      this.queryLogged = true;
    }
    protected internal virtual JJy BW(TRequest request) {
      JJy first = new JxT(request.K());
      return first;
    }
    protected internal override JJy BR(TRequest request) {
      // A pending message takes priority and is cleared by F. Otherwise the request's query is
      // sent.
      JJy first = c() ? F() : BW(request);
      return first;
    }
    private bool errorReceived = false;
    private string Describe(JbI response) {
      string description = "";
      return description;
    }
    protected internal override JJy yv(TRequest request, JJy message, JbI response) {
      if (c()) {
        return null;
      }
      // Only these reply types keep reading. Any other, such as Jbx.j, returns null and ends the
      // exchange.
      bool expected = response.UX().t(Jbx.l) || response.UX().t(Jbx.V) || response.UX().t(Jbx.K) || response.UX().t(Jbx.c) || response.UX().t(Jbx.s) || response.UX().t(Jbx.H) || response.UX().t(Jbx.Y) || response.UX().t(Jbx.I) || response.UX().t(Jbx.Q);
      return expected ? JJy.U : null;
    }
    /// <summary>
    /// Returns true for a completion, a suspension, a ready reply with no earlier error, or a
    /// stored data row. Every other reply returns false.
    /// </summary>
    protected internal override bool lZ(TRequest request, JbI response) {
      if (response.UX().t(Jbx.I)) {
        request.t().e(((JoJ)response).I(), null, false);
        commandCompleted = true;
        return true;
      }
      if (response.UX().t(Jbx.W)) {
        request.t().e("Suspended", null, false);
        return true;
      }
      // The error text goes to the result with the Q() flag. When Q() is true, the text is also
      // logged at level 3. errorReceived makes the later Jbx.j reply return false.
      if (response.UX().t(Jbx.Y)) {
        string text = ((JbG)response).b();
        request.t().e(null, text, ((JbG)response).Q());
        if (((JbG)response).Q()) {
          Jcd.a(3, request.b(), text);
        }
        this.errorReceived = true;
        return false;
      }
      // The ready status is passed to the connection. Resetting commandCompleted sends the next
      // description through r instead of x.
      if (response.UX().t(Jbx.j)) {
        commandCompleted = false;
        JxM status = ((JoP)response).b();
        request.b().Iw(status);
        return !this.errorReceived;
      }
      // A row is dropped when c() is false, when o() is set and this is past the first row, or
      // when a() is set and I() is false.
      if (response.UX().t(Jbx.c)) {
        if (!request.c()) {
          return false;
        }
        rowCount++;
        if (request.o() && rowCount > 1) {
          return false;
        }
        if (((Jcx)request).a() && !request.I()) {
          return false;
        }
        try {
          object[] values = ((JoT)response).b(request.u(), request.t().Jl(), request.t().x());
          request.t().u(values);
        }
        catch (System.Exception ex) {
          if (Jcd.h) {
            Jcd.a(6, request.b(), "Broken server packet" + Describe(response));
          }
          // For example, the exception message "bad length" becomes "bad length(broken server
          // packet)". When Jcd.h is set and the thread id is 7, it becomes "[7]:bad length(broken
          // server packet)".
          string text = ex.Message + "(broken server packet)";
          if (Jcd.h) {
            string threadId = System.Threading.Thread.CurrentThread.ManagedThreadId.ToString();
            text = "[" + threadId + "]:" + text;
          }
          throw new System.Exception(text);
        }
        // Rows 1000, 2000 and so on request a flush. Every other row calls H(false), which clears
        // any pending message because Oi returns null without a flush.
        this.H(rowCount % 1000 == 0);
        return true;
      }
      if (response.UX().t(Jbx.H)) {
        string[] notice = ((Job)response).F();
        // Two fields X and Y are logged at level 4 as "(X) Y".
        PHR text = new PHR("(").vR(notice[0]).vR(") ").vR(notice[1]);
        object[] arguments = new object[1];
        arguments[0] = text.ToString();
        Jcd.x(4, request.b(), "Server notice {0}:", arguments);
      }
      else if (response.UX().t(Jbx.l)) {
        UdJ[] fields = ((Jox)response).w();
        JlU.dH description = JlU.p((UHS[])fields, false);
        short[] formats = ((Jox)response).b();
        // A description that arrives after a completed command starts another result. A flush is
        // requested, and unless x accepts the description while a() is unset, F() clears the
        // pending message. A description with no completion before it is handed to r.
        if (commandCompleted) {
          commandCompleted = false;
          this.H(true);
          if (!(request.t().x(description, formats) && !((Jcx)request).a())) {
            F();
          }
        } else {
          request.t().r(description, formats);
        }
        // rowCount restarts with each description, so the 1000-row flush counts rows per result.
        rowCount = 0;
      }
      else if (response.UX().t(Jbx.V)) {
        long[] counts = ((Joc)response).j();
        request.t().F(counts);
      }
      return false;
    }
    protected internal override bool BA(TRequest request) {
      bool result = c();
      return result;
    }
    /// <summary>
    /// On a flush, logs 1000 as the batch size along with the running total, then calls c() on the
    /// result. Returning JJy.U makes that the pending message, so the next yv call stops the
    /// exchange.
    /// </summary>
    protected internal override JJy Oi(TRequest request, bool flush) {
      if (!flush) {
        return null;
      }
      object[] arguments = new object[2];
      arguments[0] = 1000;
      arguments[1] = rowCount;
      Jcd.x(4, request.b(), "Fetched {0} rows (total {1})", arguments);
      request.t().c();
      return JJy.U;
    }
    public override string ToString() {
      string g = "Run query";
      return g;
    }
  }
}
