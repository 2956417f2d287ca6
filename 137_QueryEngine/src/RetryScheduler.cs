/*
 * Tracks a retry schedule as bit flags in state. Pause, Resume, Reset and ScheduleNextRetry
 * overwrite state with a single flag, while MarkAborted ORs in 16, so the abort bit lasts only
 * until the next overwrite. Retry times come from a fixed ladder of minute delays, and both
 * ScheduleNextRetry and Resume call e on the shared counter.
 */
namespace QueryEngine {
	internal class RetryScheduler {
		//state flags
		private int state = 1;
		/* NotPerformed = 1 */
		private readonly long[] retryDelays;
		private long nextRetryTime = 0L;
		private int retryIndex = 0;
		private long lastSeen = 0L;
		private ICounter counter;

		public RetryScheduler (ICounter source) {
			state = 1;
			retryDelays = new long[] {1L, 3L, 10L, 30L, 60L, 120L, 600L, 1440L};
			this.counter = source;
		}

		public ICounter GetTokenSource () {
			ICounter result = this.counter;
			return result;
		}

		public void ScheduleNextRetry () {
			if (retryIndex >= retryDelays.Length) {
				state = 8;
			} else {
				// Delays are in minutes: the first call gives now plus 60 seconds and the eighth
				// gives now plus 1440 × 60 = 86400 seconds. A ninth call sets state 8 and keeps
				// the last nextRetryTime.
				nextRetryTime = GetUnixSeconds () + (retryDelays[retryIndex++] * 60L /* minutes in seconds */);

				state = 4; /* AuthFailed = 4 */
			}

			this.counter.e ();
		}

		public void MarkAborted () {
			state |= 16; /* SetToInvalid = 16 */
		}

		public bool IsWaiting () {
			bool result = (state & 2) != 0; /* InProgress = 2 */
			return result;
		}

		public bool IsReady () {
			bool result = (state & 1) != 0; /* NotPerformed = 1 */
			return result;
		}

		public bool IsRetrying () {
			bool result = (state & 4) != 0; /* AuthFailed = 4 */
			return result;
		}

		public bool IsAborted () {
			bool result = (state & 16) != 0; /* SetToInvalid = 16 */
			return result;
		}

		public long GetNextRetryTime () {
			long result = nextRetryTime;
			return result;
		}

		public long GetLastSeen () {
			long result = lastSeen;
			return result;
		}

		public void SetLastSeen (long value) {
			lastSeen = value;
		}

		public static long GetUnixSeconds () {
			
				long result = ByteCopy.R () / 1000L;
				return result;
			
		}

		public long GetCount () {
			long result = this.counter.c ();
			return result;
		}

		public void Pause () {
			this.counter.q ();
			state = 2; /* InProgress = 2 */
		}

		public void Resume () {
			this.counter.e ();
			state = 1; /* NotPerformed = 1 */
		}

		public void Reset () {
			state = 1; /* NotPerformed = 1 */
		}
	}
}
