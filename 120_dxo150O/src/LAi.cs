/*
 * Overrides ID so that each call returns a new LAJ typed as Ah, and the constructor only defers to
 * the base.
 */
using dxo150w;
using dxo150x;
using dxo150I;
using dxo150Y;
using dxo150h;
using dxo150c0;
using dxo150w0;
using dxo150T0;
using dxo150g0;
using dxo150p0;
using dxo150E;
using dxo150U0;
using dxo150r0;
using dxo150n0;
using dxo150; namespace dxo150O {
	internal sealed class LAi : sU {
		public override Ah ID() {
			Ah item = new LAJ();
			return item;
		}
		public LAi() : base() {}
	}
}
