using System;
using System.IO;

namespace dlo150p
{
	/// <summary>
	/// Used to manipulate the events
	/// </summary>
	internal sealed class CyS
	{
		/// <summary>
		/// Event path
		/// </summary>
		private string eventsPath;	//resolved folder in program data folder		
		/// <summary>
		/// Store current Config
		/// </summary>
		public Chh E = null;
		/// <summary>
		/// Thread clase process events for EventService
		/// </summary>
		private Ceq processor = null;
		/// <summary>
		/// Store current EventTable	
		/// </summary>
		private ObjectList eventTable = null;//Mutlthread access to event table
		/// <summary>
		/// Handles for the event thread
		/// </summary>
		private System.Threading.Thread eventThread = null;	//Thread class for event processing thread

		/// <summary>
		/// Default constructor for the class
		/// </summary>
		public CyS(Chh pConfigObj)
		{
			CJB ksvc = Cmv.I();

			if (ksvc != null)
			{
				// The events folder comes from the service if present, otherwise from the config
				// path, otherwise from ./events.
				this.eventsPath = ksvc.q("~/events");
			}
			else
				if (pConfigObj.B() != null)
				{
					this.eventsPath = Cff.Z(pConfigObj.B(), "events");
				}
				else
				{
					this.eventsPath = Cff.Z(".", "events");
				}


			//Apply config
			this.E = pConfigObj;

			//Create EventTable
			this.eventTable = new ObjectList();

			//Establish logfile path
			string elf = Cff.Z(this.eventsPath, "log.rsb");

			//Construct instance of processor thread
			this.processor = new Ceq(pConfigObj, this.eventTable, elf);
		}

		/// <summary>
		/// Stops the processing of events
		/// </summary>		
		public void A()
		{
			lock (this.eventTable)
			{
				// Sets the flag under the table lock; the worker stops at its next loop check.
				this.processor.S = true;
			}

		}//End of void A

		/// <summary>
		/// Check existence of a particular Event.
		/// </summary>
		/// <param name="pHandler">Event key to be processed</param>
		/// <returns>Is the key presented at the same time that the reference file</returns>
		public bool g(string pHandler)
		{
			string script = Cff.Z(this.eventsPath, pHandler);

			if (!script.EndsWith(".rsb"))
			{
				script += ".rsb";
			}

			if (System.IO.File.Exists(script))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Submit an event directly - non-queuing
		/// </summary>
		/// <param name="pEventKey"></param>
		/// <param name="pEventMsg"></param>
		/// <returns>returns Event Table object, or null if failure</returns>
		public ObjectList A(string pEventKey, Cat pEventMsg)
		{
			try
			{
				// Runs synchronously on the caller's thread and returns null if the key is empty,
				// the script is missing or it fails.
				if (pEventKey == null || pEventKey.Length < 1 || this.E == null)
				{
					return null;
				}

				// construct config object
				Cey req = new Cey(null);
				req.g(true);

				// set up event response capture
				CaJ resp = this.E.B(req, null, null);

				// set up event scripting context and execute
				ChJ cCxt = ((Cah)resp).o();

				// call the main script to directly run.	
				string SName = Cff.L(cCxt, this.eventsPath, pEventKey);


				// Add the RSB extension
				if (!SName.EndsWith(".rsb"))
				{
					SName += ".rsb";
				}

				if (!System.IO.File.Exists(SName))
				{
					return null;
				}

				cCxt.bxw.R = true;
				this.E.c(resp, new Chd(pEventMsg));
				((Cah)resp).g(SName);

				// return the output event table
				return req.g();
			}
			catch (Exception eapp)
			{
				// Log Exception only if this is not already a logging event
				if (!pEventKey.ToLower().Equals("log"))
				{
					// Create a new log event with an exception message
					Cat logitem = new Cat();
					logitem.Oj("message", "Exception caused when trying to execute the event " + pEventKey + ".\n" + CxP.p(eapp));
					logitem.Oj("type", "error");
					logitem.Oj("timestamp", Chw.I());

					// Create a new event and enqueue it
					this.A("log", logitem);
				}

				return null;
			}

		}//End of sub A

		/// <summary>
		/// Queue an event, the event thread will process later and notify callback if any
		/// </summary>
		/// <param name="pEventKey"></param>
		/// <param name="pEventMsg"></param>
		/// <param name="pCallback"></param>
		public void X(string pEventKey, Cat pEventMsg, Cfu pCallback)
		{
			// Returns at once without calling the callback when Cff.u() is true.
			if (Cff.u())
			{
				return;
			}

			try
			{
				//Condition to get an acction if the pEvent key doesn't exist
				if (pEventKey == null || pEventKey.Length < 1 || this.E == null)
				{
					if (pCallback != null)
					{
						pCallback.bP(null);	//No event table
					}
					return;
				}

				// construct config object
				Cey req = new Cey(null);

				// set up event response capture
				CaJ resp = this.E.B(req, null, null);

				// set up event scripting context and execute
				ChJ cCxt = ((Cah)resp).o();

				// call the main script to directly run.	
				string SName = Cff.L(cCxt, this.eventsPath, pEventKey);
				// Add the RSB extension
				if (!SName.EndsWith(".rsb"))
				{
					SName += ".rsb";
				}

				if (!System.IO.File.Exists(SName))
				{
					// A missing script returns quietly and the callback is never called.
					return;
				}

				CeZ qq = new CeZ(SName, pEventKey, pEventMsg, pCallback);

				// enqueue the event here - queue is lock protected

				// Queue is thread- and lock-safe
				lock (this.eventTable)
				{
					this.eventTable.Add(qq);

					// Some things happen from submitted events off handles that may be stuck in a waitfor for more than the 
					// event is waiting -- so periodically let this thread loose to see if any events happend in the config
					// as a workaround we'll release the thread each time a new event is quueued - delays any other service
					// processing slightly, but assures an event processes timely

					// Notify any idle event threads
					if (this.eventThread == null || !this.eventThread.IsAlive || this.processor.exiting)
					{
						// A thread is started only if none is alive or the alive one is exiting; the
						// wake-up below reaches an idle one.
						this.processor.exiting = false;
						this.eventThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.processor.I));
						this.eventThread.Start();
					}

					Cxn.p(this.eventTable);
				}
				// Lock removed

			}
			catch (Exception eapp)
			{
				// Log Exception only if this is not already a logging event
				if (!pEventKey.ToLower().Equals("log"))
				{
					// Create a new log event with an exception message
					Cat logitem = new Cat();
					logitem.Oj("message", "Exception caused when trying to execute the event " + pEventKey + ".\n" + CxP.p(eapp));
					logitem.Oj("type", "error");
					logitem.Oj("timestamp", Chw.I());

					// Create a new event and enqueue it
					this.X("log", logitem, pCallback);
				}
			}

		}//End of sub X

	}//End of class CyS
}//End of namespace
