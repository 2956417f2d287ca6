/*
 * Data node holding a BNM list, one BNM link, two string maps and three strings.
 */
namespace dno220A {
	internal class BNM {
		public UGl<BNM> i = new UGl<BNM>();

		public UEM<string, string> s = new UEM<string, string>();
		public UEM<string, string> P = new UEM<string, string>();

		public string dnr = null;
		public string I = "";
		public string T = "";
		public BNM dns = null;
	}
}
