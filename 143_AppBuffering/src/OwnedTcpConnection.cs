/*
 * Subclasses TcpConnection so that every error, close, data, exception, ready and sent report goes
 * straight to the owning SessionBase, which the constructor passes to the base class and also
 * keeps here.
 */
namespace App.Buffering {
  ///<summary>A TCP/IP connection that forwards its events to the session that owns it.</summary>
  internal sealed class OwnedTcpConnection : TcpConnection {
    /// <summary>
    /// Typed as SessionBase rather than the base constructor's IReceiver, so the report overrides
    /// can call its members.
    /// </summary>
    private SessionBase owner;
    public OwnedTcpConnection(SessionBase owner, System.Net.Sockets.Socket socket, object state) : base(owner, socket, state) {
      this.owner = owner;
    }
    public override void ReportError(ConnectionException2 error) {
      this.owner.WK(error);
    }
    public override void ReportClosed(ConnectionException2 error) {
      this.owner.WZ(error);
    }
    public override void ReportData(byte[] data, bool last) {
      this.owner.k(data, last);
    }
    public override void ReportException(ConnectionException2 error) {
      this.owner.SU(error);
    }
    public override void ReportReady() {
      this.owner.RK();
    }
    public override void ReportSent(int count, byte[] data) {
      this.owner.c(count, data);
    }
  }
}
