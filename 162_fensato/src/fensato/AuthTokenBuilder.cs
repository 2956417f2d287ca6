/*
 * Abstract base whose yq turns a credentials object into token bytes.
 */
namespace fensato {

	internal abstract class AuthTokenBuilder {

		public abstract byte[] yq(object p0);
	}
}
