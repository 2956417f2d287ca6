namespace cmo220L {
	internal sealed class EmptyConnectionProvider : twD {
		public twD DW() {
			// Since twD is inherited here, it is a class or interface, so default(twD) is null.
			twD result = default(twD);
			return result;
		}

		public int Dt() {
			int result = 0;
			return result;
		}

		public bool DF() {
			bool result = false;
			return result;
		}

		public Nme[] Da() {
			// A zero-length array lets callers loop over the result without a null check; the
			// other array queries below behave the same.
			Nme[] result = new Nme[0];
			return result;
		}

		public Nei[] Di(string catalog) {
			Nei[] result = new Nei[0];
			return result;
		}

		public Nil[] HE(string catalog, string schema, string table, string[] columns) {
			Nil[] result = new Nil[0];
			return result;
		}

		public Nmi[] LR(string catalog, string schema, string table) {
			Nmi[] result = new Nmi[0];
			return result;
		}

		public Nef[] Lj(string catalog, string schema, string table) {
			Nef[] result = new Nef[0];
			return result;
		}

		public NeK[] Hc(string catalog, string schema, string table, int kind) {
			NeK[] result = new NeK[0];
			return result;
		}

		public NeO[] LK(string catalog, string schema, string table) {
			NeO[] result = new NeO[0];
			return result;
		}

		public Niu[] Lm(string catalog, string schema, string table) {
			Niu[] result = new Niu[0];
			return result;
		}

		public Nit[] LD(string catalog, string schema, string table) {
			Nit[] result = new Nit[0];
			return result;
		}

		public tpw Dz(NiN request) {
			// The request is ignored; Ex and LE likewise ignore the command they receive.
			tpw result = default(tpw);
			return result;
		}

		public Nev Ex(tpw command) {
			Nev result = default(Nev);
			return result;
		}

		public tYx LE(tpw command, Nem behavior, int count) {
			tYx result = default(tYx);
			return result;
		}

		public void Dq() {
		}

		public void Dy() {
		}

		public void DS() {
		}

		public void DB() {
		}

		public void EH(bool value) {
		}

		public void Dg() {
		}

		public void Do() {
		}

		public void Di() {
		}

		public void EL(int value) {
		}

		public void ER(tpw command) {
		}
	}

	internal class Assertions {
		public static void Check(bool condition) {
			// Delegates to the two-argument overload with a fixed message.
			Check(condition, "Assertion");
		}

		/// <summary>
		/// The body is empty, so a false condition neither throws nor stops execution.
		/// </summary>
		public static void Check(bool condition, string message) {
		}
	}
}
