using System;

using System.Threading;
using System.Diagnostics;

using Microsoft.VisualBasic;

namespace dlo150p
{
	/// <summary>
	/// Thread clase process events for EventService
	/// </summary>
	internal sealed class Ceq
	{
		//Store current Config
		private Chh config;
		//Store current EventTable
		private ObjectList eventTable = null;	//Mutlthread access to event table
		//Store logpath file
		private string logPath = null; 

		// kept public to allow for unclean stop (ie OnApplicationExit handler will not wait period)
		public bool S = false;

		// set under the table lock when the idle limit is reached with nothing queued
		public bool exiting = false;

		public Ceq(Chh thiscfgobj, ObjectList EvtTable, string logpath)
		{
			this.config = thiscfgobj;
			this.eventTable = EvtTable;
			this.logPath = logpath;
		}


		/// <summary>
		/// Calles wehn started as a thread, processes events in event table, loops until shut down
		/// </summary>
		public void I()
		{
			ObjectList oldTable = null;
			int iCounter = 0;

			// Sit in waiting while the service has not stopped
			for (; !this.S && iCounter < 20;)
			{
				CeZ mgEvt = null;

				// While no definitions are loaded, it sleeps 500 ms and does not count toward the
				// idle limit.
				if (this.config.g() == null)
				{
					// No event handling if no definitions loaded
					try
					{
						Thread.Sleep(500);
					}
					catch (Exception)
					{
						break;
					}
					continue;
				}

				lock (this.eventTable)
				{
					// get msg RecordSet

					// If no messages to handle, sleep
					if (this.eventTable.t() > 0)
					{ // Items awaiting processing

						// Events come out first in, first out under the table lock that X also
						// uses.
						mgEvt = (CeZ)this.eventTable.e(0);
						this.eventTable.S(0);

					}
					else
					{
						iCounter++;
						// Sleep until process is interrupted or times out

						Cxn.B(this.eventTable, 100);
						if (iCounter >= 20)
						{
							if (this.eventTable.t() > 0)
							{
								iCounter--;
							}
							else
							{
								this.exiting = true;
							}
						}
					}

					Cxn.p(this.eventTable);
				}
				// Lock released

				if (mgEvt == null)
				{
					continue;
				}

				// Process message by sending command name and serialized message to methd handler
				// reset iCounter
				iCounter = 0;

				Cey tz = null;
				bool callbackInvoked = false;

				try
				{
					tz = new Cey(null);
					tz.g(true);
					CaJ cOut = this.config.B(tz, null, null);
					((Cah)cOut).o().bxw.R = true;

					this.config.c(cOut, new Chd(mgEvt.S));

					((Cah)cOut).g(mgEvt.k);

					oldTable = tz.g();

					if (mgEvt.M != null)
					{
						// The callback gets the output table, or null if the event failed.
						callbackInvoked = true;
						mgEvt.M.bP(oldTable);
					}
				}
				catch (Exception eapp)
				{

					if (mgEvt.M != null && !callbackInvoked)
					{
						mgEvt.M.bP(null);
					}

					// Log Exception only if this is not already a logging event
					if (!mgEvt.E.ToLower().Equals("log") && this.logPath != null && !this.logPath.Equals(""))
					{
						// Create a new log event with an exception message
						Cat logitem = new Cat();
						logitem.Oj("message", "Exception caused when trying to execute the event " + mgEvt.k + ".\n" + CxP.p(eapp));
						logitem.Oj("type", "error");
						logitem.Oj("timestamp", Chw.I());

						// Create a new event and enqueue it
						CeZ ex = new CeZ(this.logPath, "log", logitem, null);

						lock (this.eventTable)
						{
							this.eventTable.Add(ex);
							Cxn.p(this.eventTable);
						}
					}
				}
			}//End of the loop which can be end by that two variables

		}//End of the thread run method



	}//End of class Ceq
}//End of namespace
