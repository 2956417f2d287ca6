/*
 * Stores a GzG and a GXh passed to the constructor and hands them back unchanged through ye and
 * yC.
 */
using dpp230o;

namespace dpp230u {
	internal class GBW : GBU {
		private GzG column;
		private GXh details;

		public GBW(GzG column, GXh details) {
			this.column = column;
			this.details = details;
		}

		public GzG ye() {
			var result = column;
			return result;
		}

		public GXh yC() {
			var result = details;
			return result;
		}
	}
}
