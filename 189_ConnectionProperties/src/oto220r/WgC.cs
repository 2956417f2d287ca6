using System;
using System.Data.Common;

namespace oto220r
{
/**
 * 
 * <p>The class to manage events. It runs in a separate thread.</p>
 */
internal sealed class WgC {
	public WKP d = null;
	/**
	 * Event runner.
	 */
	private Wgo runner = null;
	/**
	 * Queue of events to be run.
	 */
	private readonly oto225r.JNZ<WgF> queue = new oto225r.JNZ<WgF>();
	/**
	 * The separate thread.
	 */
	private System.Threading.Thread thread = null;
	/// <summary>
	/// The runner shares this queue, and both sides lock on the queue object.
	/// </summary>
	public WgC(WKP owner) {
		d = owner;
		runner = new Wgo(owner, this.queue);
	}
	
	public void H() {
		// The flag is set under the queue lock, so a running loop sees it at its next check.
		lock (this.queue) {
			runner.dai = true;
		}
	}
	
	/**
	 * Queue an event for running.
	 * 
	 * @param   name          the event name.
	 * @param   extData   an RSB data object containing extended data for event.
	 * @param   baseUri      the base URI to the CWD when queuing event.
	 */
	public void b(string name, WPN extData, dL baseUri) {
		u(name, extData, baseUri, null, null);
	}
	
	/**
	 * Queue an event for running.
	 * 
	 * @param   name          the event name.
	 * @param   extData   an RSB data object containing extended data for event.
	 * @param   baseUri      the base URI to the CWD when queuing event.
	 * @param   wrapData  an RSB data object containing extended data to wrap in.
	 * @param   defaultWrapData      an RSB data object containing default extended data to wrap in.
	 */
	public void u(string name, WPN extData, dL baseUri, WPN wrapData, WPN defaultWrapData) {
		s(name, extData, baseUri, wrapData, defaultWrapData, null);
	}
	public void s(string name, WPN extData, dL baseUri, WPN wrapData, WPN defaultWrapData, JJV context) {
		WgF evt;
		WPN data;
		// No event is queued at all unless WCK.f() returns true.
		bool q = !WCK.f();
		if (!q) {
			return;
		}

		try {
			// Empty or null names, or a missing owner, are ignored without an error.
			q = name != null && name.Length >= 1 && d != null;
			if (!q) {
				return;
			}

			evt = new WgF(name, extData, baseUri, wrapData, defaultWrapData, context);
			lock (this.queue) {
				this.queue.Add(evt);
				// The worker ends on its own after an idle spell, so it is started again whenever
				// an event arrives and no thread is alive or the running one is exiting.
				q = thread != null && thread.IsAlive && !runner.exiting;
				if (!q) {
					runner.exiting = false;
					thread = new System.Threading.Thread(new System.Threading.ThreadStart(runner.u));
					// As a background thread, the worker does not keep the process running on
					// exit.
					thread.IsBackground = true;
					thread.Start();
				}

				WPt.l((object)this.queue);
			}
		}
		catch(System.Exception ex) {
			// As in the runner, an error while queueing the error event itself is not reported
			// again.
			q = oto217r.bo.lX(WKP.H) || name.ToLower().Equals(WKP.H.ToLower());
			if (!q) {
				data = new WPN();
				data.cD("message", "Exception caused when trying to execute the event " + name + ".\n" + WRX.N(ex));
				data.cD("script", name);
				data.cD("type", "error");
				data.cD("timestamp", WXE.f());
				this.b(WKP.H, data, baseUri);
			}

		}

	}
}

}
