/*
 * Holds a bool and two strings, fixed at construction and readonly afterwards.
 */
using EvdeFen.ODBCm.Workday;
using EvdeFen.ODBCm.Workday.a;
namespace jwo230I {
	internal class Dlx {
		public readonly bool A;
		public readonly string V;
		public readonly string B;
		public Dlx(bool a, string v, string b) {
			this.A = a; this.V = v; this.B = b;
		}
	}
	
}
