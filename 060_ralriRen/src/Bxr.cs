/*
 * Logs in through SPNEGO by sending a request built from the connection's settings to the
 * organization service. Qh checks its inputs, sets f and a provisional l, then calls
 * LoginWithSpnego. LoginWithSpnego stores the SPNEGO string in a, can record it to a file, and
 * splits it on ';'. The fourth field replaces l.
 */
using System;

using ralriRen;
	
namespace ralriRen {
  internal class Bxr : Bxn, wT {
    private void LoginWithSpnego(BuM connection, string user, string password) {
      Bri request = null;
      try {
        string serviceUrl = f + "/XRMServices/2011/Organization.svc";
        string logFile = connection.bQ(InputNames.xK);
        int verbosity = BYn.T(connection.bQ(InputNames.xZ), 0);
        BTA settings = connection.Ya();
        // The user, password and scheme are set after this call, so they override whatever it puts
        // in settings.
        BYn.CG(connection.Yu(), settings, false);
        settings.NV("user", user);
        settings.NV("password", password);
        settings.NV("authscheme", "none");
        request = new Bri(settings);
        request.R("application/soap+xml");
        request.T(serviceUrl);
        // Each internalconfig entry is applied to the request in index order.
        for (int index = 0; index < connection.bN("internalconfig"); index++) {
          request.n(connection.mr("internalconfig", index));
        }
        if (BYn.kj(connection.bQ(""))) {
          a = request.n("SpnegoSecurityData");
        } else {
          Bri alternateRequest = new Bri(connection.Yu());
          alternateRequest.B();
          a = alternateRequest.v();
          alternateRequest.c();
        }
        string recordFile = connection.bQ("RecordToFile");
        // The raw SPNEGO string is written to the file only when RecordToFile is non-empty.
        if (!BYn.kj(recordFile)) {
          BYn.P(a, recordFile);
        }
        // At verbosity 3 or above, with a log file, only a notice is logged, not the data itself.
        if (verbosity >= 3 && logFile != null) {
          string connectionId = connection.bQ("connectionid");
          BYB.d(logFile).q(3, "[Connection: " + connectionId + "] SPNEGO DATA received.");
        }
        string[] parts = BYn.SO(a, ";");
        // Exactly five fields are required; "a;b;c;d;e" gives l = "d".
        if (parts.Length != 5) {
          throw Bni.i("CoreException", "Failed to login CRM Server: unexpected SPNEGO response. This can be caused by invalid connection settings.");
        }
        l = parts[3];
      } catch (System.Exception ex) {
        throw Bni.i("CoreException", "Failed to login CRM Server: {0}", BYn.On(ex));
      } finally {
        // The null check covers failures that happen before the request is constructed.
        if (request != null) {
          request.c();
		}
      }
    }
    public void Qh(BuM connection) {
      x(connection);
      string url = connection.bQ(InputNames.m);
      if (BYn.kj(url)) {
        throw Bni.i("CoreException", "The URL attribute is null or empty.");
      }
      // Unlike its siblings, this class passes the Bxn.k result into Bxn.U as well.
      f = Bxn.U(Bxn.k(connection.bQ(InputNames.m), connection.bQ(InputNames.h)), url);
      string user = connection.bQ(InputNames.A);
      string password = connection.bQ(InputNames.N);
      if (BYn.kj(user)) {
        throw Bni.i("CoreException", "The user attribute is null or empty");
      }
      if (BYn.kj(password)) {
        throw Bni.i("CoreException", "The password attribute is null or empty");
      }
      string[] timestamps = BPd.o();
      l = timestamps[1];
      LoginWithSpnego(connection, user, password);
      connection.mu(InputNames.WB, cld);
      connection.mu(InputNames.WA, G);
      connection.mu(InputNames.Wr, l);
      connection.mu(InputNames.Wm, a);
      connection.mu(InputNames.WN, this.H);
      connection.YG();
    }
  }
}
