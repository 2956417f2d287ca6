/*
 * Wraps each result of the base cO in a new FmS.
 */
namespace rvp220Y {
	internal sealed class FmI : FmF {

		// Constructors
		public FmI(FmP owner, Fma settings) : base(owner, settings) { }

		// Methods
		public override FXb cO(FeY item, SII context) {
			// A non-null base result that is not an Fkz throws InvalidCastException here.
			Fkz inner = (Fkz)base.cO(item, context);
			return new FmS(inner);
		}
	}
}
