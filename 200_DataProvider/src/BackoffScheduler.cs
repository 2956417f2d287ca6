/*
 * Tracks retry timing for one IPositionTracker. Each Advance takes the next delay from a fixed
 * table of minutes and records when the next attempt is due. The state field holds bit flags (1
 * ready, 2 waiting, 4 running, 8 table used up, 16 stopped) that the Is methods test.
 */
namespace DataProvider {
		internal class BackoffScheduler {
				public BackoffScheduler(IPositionTracker context) {
						state = 1;
						delaysMinutes = new long[] { 1, 3, 10, 30, 60, 120, 600, 1440 };
						tracker = context;
				}

				public IPositionTracker GetCallback() => tracker;

				public void Advance() {
						if (attemptIndex < delaysMinutes.Length) {
								// On the first call index 0 gives 1 minute, so the next attempt is
								// due now plus 60 seconds. Reset and MarkReady never rewind
								// attemptIndex, so after the eighth call the state becomes 8.
								nextAttemptTime = GetCurrentSeconds() + delaysMinutes[attemptIndex++] * 60;
								state = 4;
						}
						else state = 8;
						tracker.A();
				}

				public void MarkStopped() {
						// ORs the flag into state, so it lasts only until the next method that
						// assigns state.
						state |= 16;
				}

				public bool IsWaiting() => (state & 2) != 0;

				public bool IsReady() => (state & 1) != 0;

				public bool IsRunning() {
						return (state & 4) != 0;
				}

				public bool IsStopped() => (state & 16) != 0;

				public long GetNextAttemptTime() => nextAttemptTime;

				public long GetLastRunTime() => lastRunTime;

				public void SetLastRunTime(long x) => lastRunTime = x;

				public static long GetCurrentSeconds() => Clock.r() / 1000;

				public long GetCallbackValue() => tracker.O();

				public void BeginWait() {
						tracker.V();
						state = 2;
				}

				public void Reset() {
						tracker.A();
						state = 1;
				}

				public void MarkReady() {
						state = 1;
				}

				private readonly long[] delaysMinutes;

				private int attemptIndex = 0;

				private long nextAttemptTime;

				private long lastRunTime = 0;

				private int state;

				private IPositionTracker tracker;
		}
}
