namespace QueryEngine
{
	// A timestamp of seconds and milliseconds.
	internal sealed class UnixTimestamp {
		public readonly int Seconds;
		public readonly int Milliseconds;

		/// <summary>
		/// Arguments are stored as seconds and milliseconds, whatever the parameter names say.
		/// </summary>
		public UnixTimestamp(int theMillis, int theNanos) {
			this.Seconds = theMillis;
			this.Milliseconds = theNanos;
		}

		// For debug and log.
		public override string ToString() {
			return "" + this.Seconds + "." + this.Milliseconds;
		}
	}
}
