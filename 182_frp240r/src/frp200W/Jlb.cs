/*
 * On a null or empty token, returns the context's D() result. Otherwise the token goes to NJ and
 * an empty array is returned.
 */
using frp200W;
namespace frp200W  {
	sealed class Jlb : Jll {
		public override byte[] Ui(byte[] token) {
			bool empty = token == null || token.Length == 0;
			byte[] result;
			if (empty) {
				result = ((JWx) this.Q()).D();
			}  else {
				this.Q().NJ(token);
				result = new byte[0];
			}
			return result;
		}
	}
}
