/*
 * Plain data holder: a ckv list of cuA, two ckw string pairs, three strings and another cuA.
 */
namespace dno150L {
	internal sealed class cuA {
		public ckv<cuA> C = new ckv<cuA>();
		public ckw<string, string> p = new ckw<string, string>();
		public ckw<string, string> K = new ckw<string, string>();
		public string k = null;
		public string t = "";
		public string h = "";
		public cuA s = null;
	}
}
