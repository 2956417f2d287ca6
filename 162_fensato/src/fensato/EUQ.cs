/*
 * Writes user and password from a string[] into an EJE and returns its bytes.
 */
namespace fensato {

	internal sealed class EUQ : AuthTokenBuilder {

		public override byte[] yq(object credentials) {
			string user = ((string[])credentials)[0];
			string password = ((string[])credentials)[1];
			EJE writer = new EJE();
			// yt(0) is written even when the string after it is null.
			writer.yt(0);
			if (user != null) {
				writer.As(user, EIJ.dgy);
			}

			writer.yt(0);
			if (password != null) {
				writer.As(password, EIJ.dgy);
			}

			return writer.qF();
		}
	}
}
