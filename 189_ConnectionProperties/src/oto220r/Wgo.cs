/*
 * Drains the event queue it shares with WgC on a background thread that WgC starts. The loop stops
 * when dai is set or after 20 empty polls in a row, and it then marks exiting so that the next
 * enqueue starts a fresh thread. Each event is taken under the queue lock but run by r outside it,
 * and an event that fails queues an error event.
 */
using System;
using System.Data.Common;

namespace oto220r
{
internal sealed class Wgo {
	private WKP owner;
	private oto225r.JNZ<WgF> queue = null;
	/**
	 * Flag that indicates if the runner run must stop.
	 */
	public bool dai = false;
	public bool exiting = false;
	public Wgo(WKP owner, oto225r.JNZ<WgF> queue) {
		this.owner = owner;
		this.queue = queue;
	}
	
	public void u() {
		int idleCount = 0;
		while (!dai && idleCount < 20) {
			WgF next = null;
			// Until owner.b() is non-null and WmA.C(55) passes, the loop only sleeps 500 ms, and
			// these sleeps are not counted as idle polls.
			bool f = owner.b() != null && WmA.C(55);
			if (!f) {
				try {
					System.Threading.Thread.Sleep(500);
				}
				catch(System.Exception) {
					return;
				}

			}
			else {
				lock (queue) {
					f = queue.Lo() <= 0;
					if (!f) {
						next = queue.MM(0);
						queue.ub(0);
					}
					else {
						idleCount++;
						WPt.l((object)queue, 100);
						if (idleCount >= 20) {
							// An event that arrives during the last wait keeps the worker alive,
							// because idleCount drops back to 19.
							if (queue.Lo() > 0) {
								idleCount--;
							}
							else {
								exiting = true;
							}
						}
					}

					WPt.l((object)queue);
				}

				f = !(next == null);
				if (f) {
					idleCount = 0;
					r(next);
				}
			}
		}

	}
	public void r(WgF evt) {
		WRq runner;
		WPN data;
		WgF errorEvent;
		bool j;
		try {
			runner = owner.b((WgJ)null, (WHH)null, (WHH)null, evt.v, 8);
			runner.n(evt.x, evt.r == null ? null : new WKV(evt.r), evt.A, evt.E == null ? null : new WKV(evt.E), evt.d == null ? null : new WKV(evt.d));
		}
		catch(System.Exception ex) {
			// A failure in the error event itself is not queued again, so one error cannot set off
			// an endless chain of error events.
			j = oto217r.bo.lX(WKP.H) || evt.x.ToLower().Equals(WKP.H.ToLower());
			if (!j) {
				data = new WPN();
				data.cD("message", "Exception caused when trying to execute the event " + evt.x + ".\n" + WRX.N(ex));
				data.cD("script", evt.x);
				data.cD("type", "error");
				data.cD("timestamp", WXE.f());
				errorEvent = new WgF(WKP.H, data, null, null, null);
				lock (queue) {
					queue.Add(errorEvent);
					WPt.l((object)queue);
				}
			}

		}

	}
}

}
