namespace fensato {

	internal abstract class EUE {

		public abstract byte[] yq(object p0);
	}
}
