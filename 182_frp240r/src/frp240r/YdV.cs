/*
 * Cancels a query on a background thread once its timeout runs out, unless the timer is
 * deactivated first. br starts the thread, and eX deactivates it and reports whether the cancel
 * already happened.
 */
using System;
using System.Threading;

namespace frp240r {
	sealed class YdV {

		// Fields
		QueryTimer timer;
		
		// Constructors
		internal YdV()
		{
		}

		// Methods
		internal void br(qq parQuery, cb thread) {
			int connectionTimeout = parQuery.QF();
			this.timer = new QueryTimer(connectionTimeout, parQuery, thread);
			Thread timerThread = new Thread(this.timer.P);
			timerThread.Start();
		}

		internal bool eX() {
			bool result = false;
			if (timer != null) {
				result = timer.x();
			}
			this.timer = null;
			return result;
		}

		// Nested Types
		sealed class QueryTimer
		{
			// Fields
			int timeoutSeconds;
			cb thread;
			bool deactivated;
			bool cancelled;
			qq query;

			// Constructors
			internal QueryTimer(int timeoutParam, qq query, cb thread)
			{
				timeoutSeconds = timeoutParam;
				this.thread = thread;
				deactivated = false;
				cancelled = false;
				this.query = query;
			}

			// Methods
			public bool x()
			{
				deactivated = true;	
				bool ret = cancelled;
				return ret;
			}

			public void P()
			{
				try {
					// Seconds become milliseconds checked in 200 ms steps, so a 3-second timeout
					// sleeps at most 15 times and deactivation is noticed within 200 ms.
					int timeout = timeoutSeconds * 1000; //msec

					while (timeout > 0 && !deactivated) {						
						try {
							System.Threading.Thread.Sleep(200);
							timeout -= 200;
						} catch (System.Exception) {
							// An exception during sleep ends the timer without cancelling.
							return;
						}
					}					
					if (!deactivated) {						
						// cancelled is set before the cancel call, so x reports true even while lX
						// is still running.
						cancelled = true;
						thread.lX(query);
						if (YTc.K) {
							System.Console.Out.WriteLine("Timeout expired; cancelled query: " + query.Qi().n().W());
						}
					} else {
						if (YTc.K) {
							System.Console.Out.WriteLine("Timer deactivated for query: " + query.Qi().n().W());
						}
					}
				} catch (System.Exception) {
				}
			}

		};
	}
} // namespace
