/*
 * Stores a long in the localValue field when the base's r is null, otherwise reads and writes it
 * through r at offset H + 8, and can step H forward in 12-unit strides.
 */
namespace lanmeTia {
	sealed class JoJ : Jow {

		long localValue;
		
		public JoJ(Jok owner, int position) : base(owner, position) {
		}
		public JoJ() {
		}
		
		public long S() {
			long result;
			bool hasBuffer = !(base.r == null);
			if (!hasBuffer) {
				result = this.localValue;
			} else {
				result = base.r.N(H + 8);
			}
			return result;
		}
		public void S(long value) {
			bool hasBuffer = !(base.r == null);
			if (!hasBuffer) {
				this.localValue = value;
			} else {
				base.r.y(H + 8, value);
			}
		}
		public static JMH K(JoJ entry) {
			JMH cursor = new JMH(((Jow)entry).r, entry.H);
			return cursor;
		}
		/// <summary>
		/// Moves H first and returns the new value, e.g. H 0 with count 2 returns 24.
		/// </summary>
		public int t(int count) {
			H += count * 12;
			int position = H;
			return position;
		}
	}
}
