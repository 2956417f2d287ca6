/*
 * Outermost provider layer: when slicing was enabled at construction, it lets XeroSliceSupport
 * rewrite each LL statement's select before deferring to the base class. AutoExpandDetails is read
 * once, falling back to false on BL.
 */
namespace dxo220r {
	internal class XeroSlicingProvider : LO {
		private bool slicingEnabled;
		private bool autoExpandDetails;
		private uB connection;
		public XeroSlicingProvider(uB connection, iO inner, bool slicingEnabled) : base(connection, inner) {
			this.connection = connection;
			this.slicingEnabled = slicingEnabled;
			try {
				this.autoExpandDetails = nG.Fd(connection.Pk("AutoExpandDetails"), false);
			} catch (BL) {
				this.autoExpandDetails = false;
			}
		}
		public override TG fP(uA context, DqS state, int index) {
			DPr statement = context.lV().p();
			if (this.slicingEnabled && statement.s() == DLY.LL) {
				DPY select = statement.Q();
				XeroSliceSupport.h(this.connection, select, this.autoExpandDetails);
			}
			return base.fP(context, state, index);
		}
	}
}
