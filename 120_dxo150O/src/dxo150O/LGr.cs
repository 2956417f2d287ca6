/*
 * Background loop that drains the event queue shared with LGD. Under the queue lock it takes the
 * head LGL, or counts an idle pass and waits through Lkf.E when the queue is empty. After 20
 * consecutive idle passes with the queue still empty it sets exiting and returns, and LGD then
 * starts a new thread for the next event. Each event runs its script through the engine, and the
 * callback receives the collected output. On failure the callback receives null, and a "log" event
 * describing the error is queued.
 */
using System;
using System.Threading;
using dxo110O;
namespace dxo150O
{
	internal sealed class LGr
	{
		private LOk engine;

		private LGY queue = null;

		private string logScript = null;

		public bool M = false;

		public bool exiting = false;

		public LGr(LOk owner, LGY events, string logPath)
		{
			engine = owner;
			queue = events;
			logScript = logPath;
		}

		public void h()
		{
			LGY lockObject = null;
			int idleCount = 0;
			while (!M && idleCount < 20)
			{
				LGL evt = null;
				// While engine.N() is null the loop only sleeps, without counting idle passes, so
				// it waits until N is available or M is set.
				if (engine.N() != null)
				{
					bool taken = false;
					try
					{
						Monitor.Enter(lockObject = queue, ref taken);
						if (queue.R() > 0)
						{
							evt = (LGL)queue.i(0);
							queue.E(0);
						}
						else
						{
							idleCount++;
							Lkf.E(queue, 100);
							// The queue is rechecked before exiting. Dropping idleCount to 19
							// keeps the loop alive when an event arrived during the wait.
							if (idleCount >= 20)
							{
								if (queue.R() > 0)
								{
									idleCount--;
								}
								else
								{
									exiting = true;
								}
							}
						}
						Lkf.h(queue);
					}
					finally
					{
						if (taken)
						{
							Monitor.Exit(lockObject);
						}
					}
					if (evt == null)
					{
						continue;
					}
					// Any processed event restarts the idle count.
					idleCount = 0;
					bool callbackInvoked = false;
					try
					{
						LCY output = new LCY(null);
						output.R(true);
						LVW writer = engine.M(output, null, null);
						((LVk)writer).A().I.T = true;
						engine.b(writer, new LOE(evt.e));
						((LVk)writer).A(evt.L);
						LGY result = output.b();
						if (evt.T != null)
						{
							callbackInvoked = true;
							evt.T.mW(result);
						}
					}
					catch (System.Exception ex)
					{
						// A callback that already ran and then threw is not called a second time
						// with null.
						if (evt.T != null && !callbackInvoked)
						{
							evt.T.mW(null);
						}
						// Failures of the log event are not logged again, which avoids an endless
						// chain of log events.
						if (!evt.u.ToLower().Equals("log") && logScript != null && !logScript.Equals(""))
						{
							LVs entry = new LVs();
							entry.vT("message", "Exception caused when trying to execute the event " + evt.L + ".\n" + LkV.U(ex));
							entry.vT("type", "error");
							entry.vT("timestamp", LOT.N());
							LGL logEvent = new LGL(logScript, "log", entry, null);
							bool logTaken = false;
							try
							{
								Monitor.Enter(lockObject = queue, ref logTaken);
								queue.Add(logEvent);
								Lkf.h(queue);
							}
							finally
							{
								if (logTaken)
								{
									Monitor.Exit(lockObject);
								}
							}
						}
					}
				}
				else
				{
					try
					{
						Thread.Sleep(500);
					}
					catch (System.Exception)
					{
						return;
					}
				}
			}
		}
	}
}
