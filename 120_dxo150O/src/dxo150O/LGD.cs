/*
 * Runs event scripts (.rsb files) stored in an events directory. The directory comes from the LfA
 * mapper's "~/events", else from the owner's w() path, else from "./events". g runs an event
 * synchronously and returns its collected output. R queues an LGL on the shared queue and makes
 * sure an LGr worker thread is running to drain it. x asks the worker to stop. The queue object is
 * the lock for every access shared with the worker. Failures are reported by running the "log"
 * event itself, except when the failing event is "log".
 */
using System;
using dxo110O;
using System.IO;
namespace dxo150O
{
	internal sealed class LGD
	{
		private string eventsDir;

		public LOk T = null;

		private LGr worker = null;

		private LGY queue = null;

		private System.Threading.Thread thread = null;

		public LGD(LOk owner)
		{
			LfA mapper = LBO.N();
			string logPath;
			if (mapper != null)
			{
				eventsDir = mapper.d("~/events");
			}
			else
			{
				if (owner.w() != null)
				{
					eventsDir = LDC.A(owner.w(), "events");
				}
				else
				{
					eventsDir = LDC.A(".", "events");
				}
			}
			T = owner;
			queue = new LGY();
			logPath = LDC.A(eventsDir, "log.rsb");
			worker = new LGr(owner, queue, logPath);
		}

		/// <summary>
		/// Sets the worker's stop flag under the queue lock so the worker sees it between events.
		/// </summary>
		public void x()
		{
			bool taken = false;
			LGY lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = queue, ref taken);
				worker.M = true;
			}
			finally
			{
				if (taken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		/// <summary>
		/// Appends ".rsb" only when missing, so "a" and "a.rsb" name the same file.
		/// </summary>
		public bool t(string name)
		{
			string text = LDC.A(eventsDir, name);
			if (!text.EndsWith(".rsb"))
			{
				text += ".rsb";
			}
			bool result;
			if (File.Exists(text))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Returns null for an empty name, a missing owner, a missing file or any failure.
		/// Otherwise it runs the script into a fresh LCY and returns output.b().
		/// </summary>
		public LGY g(string name, LVs input)
		{
			LCY output;
			LVW writer;
			LOW context;
			string text;
			LVs entry;
			LGY result;
			try
			{
				if (name == null || name.Length < 1 || T == null)
				{
					result = null;
				}
				else
				{
					output = new LCY(null);
					output.R(true);
					writer = T.M(output, null, null);
					context = ((LVk)writer).A();
					text = LDC.i(context, eventsDir, name);
					if (!text.EndsWith(".rsb"))
					{
						text += ".rsb";
					}
					if (File.Exists(text))
					{
						context.I.T = true;
						T.b(writer, new LOE(input));
						((LVk)writer).A(text);
						result = output.b();
					}
					else
					{
						result = null;
					}
				}
			}
			catch (System.Exception ex)
			{
				// Skipping the log event on failure keeps a broken log script from calling g
				// recursively.
				if (!name.ToLower().Equals("log"))
				{
					entry = new LVs();
					entry.vT("message", "Exception caused when trying to execute the event " + name + ".\n" + LkV.U(ex));
					entry.vT("type", "error");
					entry.vT("timestamp", LOT.N());
					this.g("log", entry);
				}
				result = null;
			}
			return result;
		}

		public void R(string name, LVs input, LDJ callback)
		{
			LCY output;
			LVW writer;
			LOW context;
			string text;
			LGL evt;
			LVs entry;
			// No event is queued when LDC.P() is true.
			if (LDC.P())
			{
				return;
			}
			LGY lockObject = null;
			try
			{
				// The callback is told null only for an empty name or a missing owner. A missing
				// script returns without calling it.
				if (name == null || name.Length < 1 || T == null)
				{
					if (callback != null)
					{
						callback.mW(null);
					}
					return;
				}
				output = new LCY(null);
				writer = T.M(output, null, null);
				context = ((LVk)writer).A();
				text = LDC.i(context, eventsDir, name);
				if (!text.EndsWith(".rsb"))
				{
					text += ".rsb";
				}
				if (!File.Exists(text))
				{
					return;
				}
				evt = new LGL(text, name, input, callback);
				bool taken = false;
				try
				{
					System.Threading.Monitor.Enter(lockObject = queue, ref taken);
					queue.Add(evt);
					// The worker sets exiting under this same lock after finding the queue empty.
					// Resetting it here and starting a new thread makes sure a dead or finishing
					// worker does not leave the new event unprocessed.
					if (thread == null || !thread.IsAlive || worker.exiting)
					{
						worker.exiting = false;
						thread = new System.Threading.Thread(worker.h);
						thread.Start();
					}
					// Lkf.h is called on the queue while the lock is held, pairing with the
					// worker's Lkf.E wait on the same object.
					Lkf.h(queue);
				}
				finally
				{
					if (taken)
					{
						System.Threading.Monitor.Exit(lockObject);
					}
				}
			}
			catch (System.Exception ex)
			{
				if (!name.ToLower().Equals("log"))
				{
					entry = new LVs();
					entry.vT("message", "Exception caused when trying to execute the event " + name + ".\n" + LkV.U(ex));
					entry.vT("type", "error");
					entry.vT("timestamp", LOT.N());
					this.R("log", entry, callback);
				}
			}
		}
	}
}
