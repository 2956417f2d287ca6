/*
 * Passes both calls straight through to a private Tms instance and returns its results unchanged.
 */
namespace quatedor {
	internal class Tmg : mY {
		public override TOr<string> Im() {
			TOr<string> result = inner.Im();
			return result;
		}

		public override string Fc(string value, EO options) {
			string result = inner.Fc(value, options);
			return result;
		}

		private Tms inner = new Tms();
	}
}
