/*
 * Wraps a SeW as an SNC; Bq always returns false, and BF builds a new wrapper around the result of
 * inner's BF.
 */
namespace rfo220k {
	internal sealed class SCU : SNC {
		private readonly SeW inner;
		public SCU(SeW value) {
			inner = value;
		}
		public SeW D() {
			SeW result = inner;
			return result;
		}
		public override bool Bq() {
			bool result = false;
			return result;
		}
		public override SCC BW() {
			SCC result = SCC.l();
			return result;
		}
		public override object BF() {
			// The cast throws InvalidCastException if inner.BF() returns an object that is not a
			// SeW.
			object result = new SCU((SeW)inner.BF());
			return result;
		}
		protected override void Ka(SNC other) {
		}
	}
}
