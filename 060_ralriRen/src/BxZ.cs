/*
 * Runs the same input checks and result publishing as its siblings but makes no login request.
 * cld, G, a and H are copied onto the connection as they stand, after f and l are set.
 */
using ralriRen;
	
namespace ralriRen {
  internal class BxZ : Bxn, wT {
    public void Qh(BuM connection) {
      x(connection);
      string url = connection.bQ(InputNames.m);
      if (BYn.kj(url)) {
        throw Bni.i("CoreException", "The URL attribute is null or empty.");
      }
      f = Bxn.U(null, url);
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
      connection.mu(InputNames.WB, cld);
      connection.mu(InputNames.WA, G);
      connection.mu(InputNames.Wr, l);
      connection.mu(InputNames.Wm, a);
      connection.mu(InputNames.WN, this.H);
      connection.YG();
    }
  }
}
