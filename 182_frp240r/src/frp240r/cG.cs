/*
 * Text form comes from a cP built from this instance and I, which starts at 1.
 */
namespace frp240r {
	internal class cG : cl {
		#region Fields

		internal int I = 1;

		#endregion

		#region Methods

		internal cG() {}

		public override string ToString() {
			cP w = new cP(this, I);
			return w.ToString();
		}
		#endregion
	}
}
