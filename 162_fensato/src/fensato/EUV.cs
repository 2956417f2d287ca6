namespace fensato {

	internal sealed class EUV {

		public string W;

		public EUV() {
			W = null;
		}
	}
}
