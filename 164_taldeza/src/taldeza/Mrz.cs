/*
 * Mrz subclasses FU and returns a new Mrx from each QR call.
 */
#pragma warning disable CA2200 // Don't throw
namespace taldeza {
	internal sealed class Mrz : FU {
		public override rN QR() {
			rN t;
			t = new Mrx();
			return t;
		} // function		

	} // class
} // namespace
