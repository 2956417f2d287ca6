using System;

namespace almera
{
	/// <summary> This class is responsible for the execution of all RSB events in the background.
    /// The idea is to start this class once per session manager so that al the background events pile up
    /// here and then get sequentially executed in a loop.</summary>
	sealed class BEu
	{
        /// <summary> This keeps track of where the events live on disk.</summary>
        private System.String bas_running_path;

        /// <summary> The rsb execution engine handle  is kept in script</summary>
		public BdQ script = null;

        /// <summary> Loops through the queued events and executes them.</summary>
        private BEa processor = null;

        /// <summary> This stores the actual events to be executed by the engine</summary>
		private BEi localevent = null;

        /// <summary> This is the worker thread that will be executing all the background events.
        /// </summary>
		private System.Threading.Thread worker_thread = null;
        /// <summary> Constructor of the background event processor. This requires the handle to the script<br></br>
        /// since this will instance and stored exeuction engines inside.
        /// </summary>
        /// <param name="manager"></param>
		public BEu(BdQ manager)
        {
		    // The events folder is chosen in this order: the session's ~/events, then an events
		    // folder under manager.u(), then ./events.
		    Baz session = BNX.i();

            // Look where the path is relative to the application.
            if (session != null)
            {
                bas_running_path = session.d("~/events"); // get the root dir
            }
            else if (manager.u() != null)
            {
                bas_running_path = BWf.ep(manager.u(), "events");
            }
            else
            {
                bas_running_path = BWf.ep(".", "events");
            }

            script = manager;
            localevent = new BEi();

            // Failures in the background loop are queued as events for log.rsb in the events
            // folder.
            System.String logPath = BWf.ep(bas_running_path, "log.rsb"); // create default log path

            processor = new BEa(manager, localevent, logPath);
        }

        /// <summary> Stops the event manager thread.</summary>
        public void  Stop()
        {
            // Setting Stop under the queue lock keeps it in order with queue changes. The loop
            // checks the flag only between events.
            lock (localevent)
            {
                processor.Stop = true;
            }
        }

        /// <summary>This method will determine if the event file requested by the name
        /// exists</summary>
        /// <param name="strScriptName">The name of the script we are looking for, weather.rsb, alert.rsb
        /// </param>
        /// <returns> true if file exists or not
        /// </returns>
        public bool PostIfScriptExists(System.String strScriptName)
        {
            // A ".rsb" extension is added when missing, so "alert" and "alert.rsb" find the same
            // file.
            System.String path = BWf.ep(bas_running_path, strScriptName);
            if (!path.EndsWith(".rsb"))
            {
                // if the file doesn't end with .rsb we need to add it
                path += ".rsb";
            }

            if (System.IO.File.Exists(path))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Runs the script synchronously on the calling thread and returns its logs. It returns
        /// null when the name or engine is missing, when the file does not exist, or when the run
        /// fails.
        /// </summary>
        public BEi Run(System.String scriptName, BaL item_scratchpad)
        {
            BEi logs = null;
            try
            {
                if (scriptName == null || scriptName.Length < 1 || script == null)
                {
                    return null; // no callback, ignore
                }

                Bui initialRSBExecutionContext = new Bui(null);
                initialRSBExecutionContext.J(true);
                BYX ctx = script.i(initialRSBExecutionContext, null, null);

                BdX ec = ((BYQ)ctx).r();
                System.String filename = BWf.J(ec, bas_running_path, scriptName);
                if (!filename.EndsWith(".rsb"))
                {
                    // if the file doesn't end with .rsb we need to add it
                    filename += ".rsb";
                }

                if (System.IO.File.Exists(filename))
                {
                    ec.W.F = true;

                    script.u(ctx, new Bdr(item_scratchpad));

                    ((BYQ)ctx).Fj(filename);

                    logs = initialRSBExecutionContext.J();
                }
            }
            catch (System.Exception e)
            {
                // log the exception unless the failing event is the log event itself
                if (!scriptName.ToLower().Equals("log"))
                {
                    BaL tmp = new BaL();
                    tmp.HU("message", "Exception caused when trying to execute the event " + scriptName + ".\n" + BCs.i(e));
                    tmp.HU("type", "error");
                    tmp.HU("timestamp", BuW.i());

                    // If an exception ocurred then attempt to log it.
                    this.Run("log", tmp);
                }
            }
            return logs;
        }
        /// <summary> This method will check if the event with the full path<br></br>
        /// exists and add it to the execution queue
        /// if it does. This method is thread safe by nature.
        /// </summary>
        /// <param name="scriptName">The name of the script we are looking for, weather, alert
        /// </param>
        /// <param name="item_scratchpad">Send the requested script the contents of this item in the scratchpad node
        /// </param>
        public void  Post(System.String scriptName, BaL item_scratchpad, BWN _callback)
        {
            // When BWf.y() is true, the post is dropped without invoking the callback.
            if (BWf.y())
            {
                return;
            }
            try
            {
                if (scriptName == null || scriptName.Length < 1 || script == null)
                {
                    // if the scriptName is empty then we return
                    if (_callback != null)
                    {
                        _callback.Il(null);
                    }
                    return;
                }

                // Execute the script here
                Bui initialRSBExecutionContext = new Bui(null);
                BYX ctx = script.i(initialRSBExecutionContext, null, null);

                BdX ec = ((BYQ)ctx).r();

                System.String filename = BWf.J(ec, bas_running_path, scriptName);
                if (!filename.EndsWith(".rsb"))
                {
                    // if the file doesn't end with .rsb we need to add it
                    filename += ".rsb";
                }

                // A missing script file is ignored silently and the callback is never called.
                if (System.IO.File.Exists(filename))
                {
                    BEd ev = new BEd(filename, scriptName, item_scratchpad, _callback);

                    // queue the event and make sure the worker thread is running
                    lock (localevent)
                    {
                        localevent.Add(ev);

                        // The worker is started lazily and restarted when it has exited, or is
                        // exiting, after idling. Checking under the lock stops two posts from
                        // starting two workers.
                        if (worker_thread == null || !worker_thread.IsAlive || processor.Exiting)
                        {
                            processor.Exiting = false;
                            worker_thread = new System.Threading.Thread(new System.Threading.ThreadStart(processor.MainEventLoop));
                            worker_thread.Start();
                        }

                        BCX.t(localevent); // end of locked block to add, remove nodes in the list
                    }
                }
            }
            catch (System.Exception e)
            {
                // log the exception unless the failing event is the log event itself
                if (!scriptName.ToLower().Equals("log"))
                {
                    BaL tmp = new BaL();
                    tmp.HU("message", "Exception caused when trying to execute the event " + scriptName + ".\n" + BCs.i(e));
                    tmp.HU("type", "error");
                    tmp.HU("timestamp", BuW.i());

                    // If an exception ocurred then attempt to log it.
                    this.Post("log", tmp, _callback);
                }
            }
        }
	}
}
