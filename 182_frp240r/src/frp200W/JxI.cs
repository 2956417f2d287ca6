/*
 * A UbI variant with a null base argument that passes JxR.X.b() to OZ; dZ returns a new JxI.
 */
namespace frp200W  {
	sealed class JxI : UbI {
		public JxI() : base(null) {
			this.OZ(JxR.X.b());
		}
		public override string df() {
			string name = "PgSQL";
			return name;
		}
		public override UbI dZ() {
			UbI copy = new JxI();
			return copy;
		}
	}
}
