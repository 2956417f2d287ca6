using System;

namespace almera
{
	/// <summary> This class is an internal class to be used as part of the event loop.<br></br>
	/// This is used to loop through all the events and execute them in the background.
	/// 
	/// </summary>
	internal sealed class BEa
	{
		
		private BdQ script;
		// the queued events
		private BEi list = null;
		// the log file to log to
		private System.String _logFile = null;
		public bool Stop = false;
		// set under the list lock when the idle limit is reached, so Post starts a new worker
		public bool Exiting = false;
		
		public BEa(BdQ script_instance, BEi event_list, System.String log_file_name)
		{
			script = script_instance;
			list = event_list;
			_logFile = log_file_name;
		}
		
		/// <summary> This is the worker thread loop that executes all events that are stored in the localevent 
		/// array of the event manager class.</summary>
		public void  MainEventLoop()
		{
			BEi evntLogs = null;
			int spincnt = 0;
			while (!Stop && spincnt < 20)
			{
				BEd ev = null;
				// While the engine handle is not ready, the loop sleeps and does not count these
				// waits toward the idle limit.
				if (script.P() == null)
				{
					try
					{
						System.Threading.Thread.Sleep(500);
					}
					catch (System.Exception)
					{
						return;
					}
				}
				else
				{
					lock (list)
					{
						if (list.FR() > 0)
						{
							ev = (BEd) list.c(0);
							// Removing the head entry keeps events in FIFO order.
							list.z(0);
						}
						else
						{
							BCX.r(list, 100);
							if (list.FR() == 0)
								spincnt++;
							if (spincnt >= 20)
								Exiting = true;
						}
						BCX.t(list); // end of locked block to add, remove nodes in the list
					}
					
					if (ev == null)
						continue;
					// Any event resets the idle counter.
					spincnt = 0;
					bool callbackInvoked = false;
					try
					{
						// execute one node that was stored in the loop
						Bui initialRSBExecutionContext = new Bui(null);
						initialRSBExecutionContext.J(true);
						BYX ctx = script.i(initialRSBExecutionContext, null, null);

						((BYQ)ctx).r().W.F = true;
						
						script.u(ctx, new Bdr(ev.ScratchPad));
						
						((BYQ)ctx).Fj(ev.ScriptPath);
						
						evntLogs = initialRSBExecutionContext.J();
						
						if (ev.Callback != null)
						{
							callbackInvoked = true;
							ev.Callback.Il(evntLogs);
						}
					}
					catch (System.Exception e)
					{
						// The callback is invoked with null on failure, unless it has already been
						// called, so callers waiting for it are not left hanging.
						if (ev.Callback != null && !callbackInvoked)
						{
							ev.Callback.Il(null);
						}
						// log the exception unless the failing event is the log event itself
						if (!ev.EventType.ToLower().Equals("log") && _logFile != null && !_logFile.Equals(""))
						{
							BaL tmp = new BaL();
							tmp.HU("message", "Exception caused when trying to execute the event " + ev.ScriptPath + ".\n" + BCs.i(e));
							tmp.HU("type", "error");
							tmp.HU("timestamp", BuW.i());
							
							// If an exception ocurred then attempt to log it.
							BEd logev = new BEd(this._logFile, "log", tmp, null);
							lock (list)
							{
								list.Add(logev);
								BCX.t(list); // this is important so in case the wait fails we dont lose the item
							}
						}
					}
				}
			}
		}
	}
}
