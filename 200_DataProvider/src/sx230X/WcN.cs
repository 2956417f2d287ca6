/*
 * Holds three public strings; the static D holds one instance preset to "a", "b" and "c".
 */
namespace sx230X
{
	class WcN {
		public string q;
		public string Y;
		public string L;
		public static WcN D;
		static WcN() {
			D = new WcN();
			D.q = "a";
			D.Y = "b";
			D.L = "c";
		}
	}
}
