/*
 * Wraps one Engine and turns its work and callbacks into a client-facing session. The constructor
 * builds the engine with this object as its callback sink and sets a fixed run of engine settings.
 * Send, SendMessage and Receive hand work to the engine and rethrow its ArchiveException as
 * ClientException. The Notify methods pass each callback to the optional event sink and do nothing
 * when none was given.
 */
using System;

namespace BigQueryConnector {
  internal class ClientSession : ClientBase, IConnectionSink, IStatusSink, IDisposable {

    public ClientSession() : this(null) {
    }
    public ClientSession(IEventSink logm) : this(logm, null) {
    }
    Engine cmd = null;
    IEventSink logManager = null;

    public ClientSession(IEventSink logm, object owner) {
      logManager = logm;
      try {
        // When no owner is passed, the session is its own owner. An ArchiveException from here
        // leaves cmd null.
        cmd = new Engine(this, owner == null ? this : owner);
        cmd.eF(0);
        cmd.ww("");
        cmd.wR("");
        cmd.wS("");
        cmd.O("3DES");
        cmd.U("");
        cmd.wk(0);
        cmd.h(true);
        // If any setting throws ArchiveException, the catch below skips the rest, but the engine
        // already built is kept.
        cmd.E(false);
        ((IEngineBase)cmd).I("");
        cmd.I("");
        cmd.jwB("");
        cmd.CJ(true);
        cmd.wb(0);
        cmd.wq("");
        cmd.wO("");
        cmd.z("");
        cmd.wC(0);
        cmd.X("SHA256");
        cmd.WI(0);
        cmd.Wt(3);
        cmd.wX("");
        cmd.VC(60);
      }
      catch (ArchiveException) { }
    }

    public void Dispose() {
      if (cmd != null) {
        // Setting cmd to null makes a second Dispose do nothing. Send or Receive after Dispose
        // would dereference null and throw NullReferenceException, not ClientException.
        cmd.Dispose();
        cmd = null;
      }
    }
    public void Send(string a) {
      try {
        cmd.VV(new Request(a));
      }
      catch (ArchiveException x) {
        throw new ClientException(x);
      }
    }
    public void SendMessage(int j, string s, string d, string sql) {
      try {
        cmd.VV(new Request(j, s, d, sql));
      }
      catch (ArchiveException x) {
        throw new ClientException(x);
      }
    }

    public string Receive(string v) {
      try {
        return cmd.VH(v);
      }
      catch (ArchiveException x) {
        throw new ClientException(x);
      }
    }

    public virtual void NotifyMessage(string a, int k, string s) {
      if (logManager != null) {
        logManager.f(a, k, s);
      }
    }

    public virtual void NotifyStatus(int c) {
      if (logManager != null) {
        logManager.B(c);
      }
    }

    public virtual void NotifyEvent(int c, string v) {
      if (logManager != null) {
        logManager.w(c, v);
      }
    }

    public virtual void NotifyError(int t, string s) {
      if (logManager != null) {
        logManager.j(t, s);
      }
    }

    public virtual void NotifyData(byte[] a, string at, string p, string m, Boolean[] p2) {
      if (logManager != null) {
        logManager.h(a, at, p, m, p2);
      }
    }

    public virtual void NotifyName(string p) {
      if (logManager != null) {
        logManager.s(p);
      }
    }

    public virtual void NotifyCode(int a) {
      if (logManager != null) {
        logManager.X(a);
      }
    }

    public virtual void NotifyBlock(int a, long j, int s, byte[] d) {
      if (logManager != null) {
        logManager.f(a, j, s, d);
      }
    }   
  }
}
