/*
 * A UbI variant with a null base argument that passes JxR.ckd.b() to OZ; dZ returns a new Jxy.
 */
namespace frp200W  {
	sealed class Jxy : UbI {
		public Jxy() : base(null) {
			this.OZ(JxR.ckd.b());
		}
		public override string df() {
			string name = "PgSQLSys_Int";
			return name;
		}
		public override UbI dZ() {
			UbI copy = new Jxy();
			return copy;
		}
	}
}
