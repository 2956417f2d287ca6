/*
 * Tests a connection by sending a JSON body {"q": ...} that selects customer ids, then running it
 * through a Bip operation.
 */
namespace dno220A {
	internal class BNK : BMq, Wl {
		public string gS() {
			string purpose = "";

			return purpose;
		}

		public void Yq(UJv e) {
			this.A(e);

			var query = "{\"q\":" + ap.Vy(
				"SELECT id FROM customer"
			) + "}";

			BNS.d(this.l, dhv, query);

			this.l.tg("url", BNS.X(dhv.mc(Biy.dlk), 1, 0));

			Wl operation = new Bip();
			this.X(operation, e, this.l, null);
		}
	}
}
