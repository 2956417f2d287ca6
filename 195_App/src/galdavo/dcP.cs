/*
 * Query builder subclass that names its dialect "N1QL"; its copies carry over settings when they
 * are set.
 */
namespace galdavo {
	internal class dcP : bTK {
		private bWO settings;

		public dcP() : base(new dOK()) {
			this.yi(this.d().nJ());
		}

		public override bTK OK() {
			bTK copy = new dcP();
			{
				if ((settings != null)) {
					copy.f(settings);
				}
			}
			return copy;
		}

		public override string tZ() {
			return "N1QL";
		}
	}
}
