/*
 * Holds a static singleton map from dr keys to objects, seeded with a JlR under key 0. Storing
 * null passes the key to the map's L instead of storing the value.
 */
namespace frp200W {
	partial class Jln {
		public static Jln s;
		public static object V;
		static Jln() {
			s = new Jln();
			V = new object();
			s.w((Jln.dr)0, new JlR());
		}
		public void w(Jln.dr key, object value) {
			bool present = !(value == null);
			if (!present) {
				this.entries.L(key);
			}  else {
				this.entries.Y(key, value);
			}
		}
		public object Uq(Jln.dr key) {
			object value = this.entries.ContainsKey((object) key) ? this.entries.p(key) : null;
			return value;
		}
		PUT<Jln.dr, object> entries = new PUT<Jln.dr, object>();
	}
}
