/*
 * Ends an XML reader or writer by passing the required handle input to NvL.p.
 */
namespace dfo150w {
	internal class NvO : kd {
		internal static int[] x;

		public string AP() {
			string info = "<rsb:info desc='End read or write an XML document. '> <input name='handle' desc='The handle of the specified XML reader.' required='true' /></rsb:info>";
			return info;
		}

		public void RA(NAM call) {
			NvL.p(call.xE("handle"));
		}
	}
}
