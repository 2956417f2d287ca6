using ralriRen;
	
namespace ralriRen {
  internal class BxZ : Bxn, wT {
    public void Qh(BuM connection) {
      x(connection);
      string url = connection.bQ(BPZ.m);
      if (BYn.kj(url)) {
        throw Bni.i("CoreException", "The URL attribute is null or empty.");
      }
      f = Bxn.U(null, url);
      string user = connection.bQ(BPZ.A);
      string password = connection.bQ(BPZ.N);
      if (BYn.kj(user)) {
        throw Bni.i("CoreException", "The user attribute is null or empty");
      }
      if (BYn.kj(password)) {
        throw Bni.i("CoreException", "The password attribute is null or empty");
      }
      string[] timestamps = BPd.o();
      l = timestamps[1];
      connection.mu(BPZ.WB, cld);
      connection.mu(BPZ.WA, G);
      connection.mu(BPZ.Wr, l);
      connection.mu(BPZ.Wm, a);
      connection.mu(BPZ.WN, this.H);
      connection.YG();
    }
  }
}
