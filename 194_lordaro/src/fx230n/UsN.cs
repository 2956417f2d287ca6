/*
 * Wraps the object in P and passes most calls straight through to it; resetting clears the base
 * state before P's.
 */
namespace fx230n {
	internal sealed class UsN: Ust, UsJ {
		public void QSY(bool value) {
			this.P.QSY(value);
		}

		public void QSw(bool value) {
			this.P.QSw(value);
		}

		public override void ZR() {
			base.ZR();
			this.P.ZR();
		}

		public void QSv(UsU target) {
			bool noPendingHandle = this.lux == 0L;
			// A nonzero lux is handed to luv, L and P, then zeroed, so the handle is released once
			// before P switches to the new target.
			if (!noPendingHandle) {
				this.luv.d(this.lux);
				this.L.V(this.lux);
				this.P.QSE(this.lux);
				this.P.h();
				this.lux = 0L;
			}

			this.P.QSv(target);
		}

		public void YH(byte[] buffer, int offset, int count) {
			this.P.YH(buffer, offset, count);
		}

		public void XL(int value) {
			this.P.XL(value);
		}

		public void QSL(int value) {
			this.P.QSL(value);
		}

		public void QSQ() {
			this.P.QSQ();
		}

		public void QSj() {
			this.P.QSj();
		}

		public void QSS(string value) {
			this.P.QSS(value);
		}

		public void QSE(long handle) {
			this.P.QSE(handle);
		}
	}
}
