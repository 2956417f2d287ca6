namespace eo230H {
	internal sealed class ydG : ydq, ydy {
		/// <summary>
		/// Each of these members passes its arguments unchanged to d.
		/// </summary>
		public void FMw(bool value) {
			this.d.FMw(value);
		}

		public void FMO(bool value) {
			this.d.FMO(value);
		}

		public override void zM() {
			// The base zM runs before d.zM, so the base class's work happens first.
			base.zM();
			this.d.zM();
		}

		public void FMk(ydU value) {
			// When klr holds a nonzero value, it goes to klp.E, kmb.I and d.FMq, then d.o() runs
			// and klr is reset to zero. This clears the stored value before d.FMk receives the new
			// one.
			bool noPendingHandle = klr == 0L;
			if (!noPendingHandle) {
				klp.E(klr);
				kmb.I(klr);
				this.d.FMq(klr);
				this.d.o();
				klr = 0L;
			}

			this.d.FMk(value);
		}

		public void OX(byte[] buffer, int offset, int count) {
			this.d.OX(buffer, offset, count);
		}

		public void hv(int value) {
			this.d.hv(value);
		}

		public void FMv(int value) {
			this.d.FMv(value);
		}

		public void FqX() {
			this.d.FqX();
		}

		public void FqP() {
			this.d.FqP();
		}

		public void FMN(string value) {
			this.d.FMN(value);
		}

		public void FMq(long value) {
			this.d.FMq(value);
		}
	}
}
