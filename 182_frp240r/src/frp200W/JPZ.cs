/*
 * Base class for one protocol exchange over a Jbk stream. o stores the request and stream, runs
 * BN, and returns BR's first message. e then loops: it queues the message, lets Oq chain more
 * messages behind it, writes them all at once, reads one reply, passes it to lZ, and asks yv for
 * the next message, stopping when yv returns null. pendingMessage is set by H through Oi and taken
 * by F, which lets subclasses pause and resume an exchange.
 */
using System;
using EvdeFen.Redshift;
using System.Transactions;
using EVDEFEN;

namespace frp200W {
  internal abstract class JPZ<TRequest> : JPy where TRequest : Jcx {
    private TRequest request;
    private Jbk channel;
    public Jbk s() {
      Jbk result = channel;
      return result;
    }
    private JJy pendingMessage = null;
    /// <summary>
    /// o must run first, because request is read by Oq, lZ, yv and Send. A chain ending in Jxf or
    /// JxP is written without waiting for any reply.
    /// </summary>
    internal void e(JJy first, Jbk stream) {
      JJy message = first;
      while (message != null) {
        outgoing.Add(message);
        JJy next = NextMessage(message);
        while (next != null) {
          message = next;
          outgoing.Add(message);
          next = NextMessage(message);
        }
        Send(outgoing, stream);
        // outgoing is shared between rounds, so it is cleared after every write.
        outgoing.Clear();
        if (message is Jxf || message is JxP) {
          return;
        }
        JbI response = Receive(stream);
        Process(response);
        message = this.HandleResponse(message, response);
      }
    }
    private JJy NextMessage(JJy message) {
      JJy next = Oq(request, message);
      return next;
    }
    private JJy HandleResponse(JJy message, JbI response) {
      JJy next = yv(request, message, response);
      return next;
    }
    private void Process(JbI response) {
      this.lZ(request, response);
    }
    /// <summary>
    /// Copies every message's bytes into one shared buffer and writes them in a single call.
    /// Messages of type JbJ.l are skipped, and g(null, request) runs on each other message before
    /// serialization. If a message would overflow the buffer, the buffer is replaced by one twice
    /// the needed size. For example, a 100-byte buffer holding 80 bytes plus a 40-byte message
    /// gives end 120, so a 240-byte buffer is created and the 80 bytes are copied into it.
    /// </summary>
    private void Send(Uxx<JJy> messages, Jbk stream) {
      int length = 0;
      PHT<JJy> enumerator = messages.n();
      try {
        while (enumerator.MoveNext()) {
          JJy message = enumerator.Current;
          if (message.UX().t(JbJ.l)) {
            continue;
          }
          message.g(null, request);
          if (Jcd.h) {
            object[] parts = new object[6];
            parts[0] = "connection(";
            parts[1] = request.b().I();
            parts[2] = ") [";
            parts[3] = ToString();
            parts[4] = "]";
            parts[5] = message;
            Jcd.x(6, request.b(), "Client: {0}", new object[] { string.Concat(parts) });
          }
          byte[] data = message.t();
          int end = length + data.Length;
          if (end > this.buffer.Length) {
            byte[] larger = new byte[end * 2];
            PSM.f(this.buffer, 0, larger, 0, length);
            this.buffer = larger;
          }
          PSM.f(data, 0, this.buffer, length, data.Length);
          length = end;
        }
      }
      finally {
        if (enumerator != null) {
          ((System.IDisposable)enumerator).Dispose();
        }
      }
      // Nothing is written when every message was skipped.
      if (length > 0) {
        stream.u(this.buffer, length);
      }
    }
    private JbI Receive(Jbk stream) {
      JbI response = JbI.D(request, stream, ToString());
      return response;
    }
    private void Prepare() {
      BN(request);
    }
    internal JJy o(TRequest target, Jbk stream) {
      request = target;
      channel = stream;
      Prepare();
      JJy first = BR(target);
      return first;
    }
    internal bool p() {
      bool result = BA(request);
      return result;
    }
    /// <summary>
    /// A flush counts only when request.RM() is true. Oi's result always replaces the pending
    /// message, so a non-flush call usually clears it.
    /// </summary>
    internal void H(bool flush) {
      pendingMessage = Oi(request, flush && request.RM());
    }
    /// <summary>
    /// Passes the pending message through p, which returns it unchanged by default. The pending
    /// message is cleared even if p throws.
    /// </summary>
    internal JJy F() {
      try {
        return p(request, pendingMessage);
      }
      finally {
        pendingMessage = null;
      }
    }
    internal bool c() {
      bool result = pendingMessage != null;
      return result;
    }
    /// <summary>
    /// Grown inside Send and kept for later writes.
    /// </summary>
    private byte[] buffer = new byte[100];
    private Uxx<JJy> outgoing = new Uxx<JJy>();
    protected internal virtual void BN(TRequest request) {
    }
    protected internal virtual bool lZ(TRequest request, JbI response) {
      bool result = false;
      return result;
    }
    protected internal abstract JJy yv(TRequest request, JJy message, JbI response);
    protected internal virtual JJy Oq(TRequest request, JJy message) {
      JJy result = null;
      return result;
    }
    protected internal virtual JJy Oi(TRequest request, bool flush) {
      JJy result = null;
      return result;
    }
    protected internal virtual JJy p(TRequest request, JJy message) {
      JJy result = message;
      return result;
    }
    protected internal virtual bool BA(TRequest request) {
      bool result = false;
      return result;
    }
    protected internal abstract JJy BR(TRequest request);
  }
}
