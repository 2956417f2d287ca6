/*
 * A UbI variant built with a JbE that passes JxR.ckc.b() to OZ; dZ returns a new JxG.
 */
namespace frp200W  {
	sealed class JxG : UbI {
		public JxG() : base(new JbE()) {
			this.OZ(JxR.ckc.b());
		}
		public override string df() {
			string name = "PgSQL_Int";
			return name;
		}
		public override UbI dZ() {
			UbI copy = new JxG();
			return copy;
		}
	}
}
