/*
 * Runs event scripts stored as .rsb files in an events directory, either at once on the caller's
 * thread through ExecuteEvent or later through QueueEvent, which hands a QueuedEvent to a shared
 * EventQueueWorker. The dispatcher and the worker share one ResultCollection as the queue, and
 * every change to the queue or to the worker's flags is made while holding that collection as the
 * lock. QueueEvent starts a worker thread on demand and wakes it after each add. The thread ends
 * by itself after about 2 s of empty waits, and the next QueueEvent starts another. Failures on
 * either path are reported by running or queueing a "log" event, but never for a failed log event
 * itself.
 */
using System;
using System.Threading;
using System.IO;

namespace DataAccess
{
    internal sealed class EventDispatcher
    {
        private string eventsDirectory = null;
        public ScriptEngine Engine = null;
        /// <summary>
        /// One worker object serves every thread started here, so StopRequested and Exiting are
        /// shared across those threads.
        /// </summary>
        private EventQueueWorker worker = null;
        private ResultCollection queue = null;
        /// <summary>
        /// The last thread started for the worker. It is replaced only under the queue lock in
        /// QueueEvent, when it is missing, no longer alive, or its worker has flagged Exiting.
        /// </summary>
        private Thread workerThread = null;

        public EventDispatcher(ScriptEngine engine)
        {
            // The events directory is chosen in this order: a server context maps ~/events;
            // otherwise the engine's base path is used; otherwise a relative ./events, which then
            // depends on the process's current directory.
            ServerContext server = ConfigReader.GetServerContext();
            if (server != null)
            {
                eventsDirectory = server.MapPath("~/events");
            }
            else if (engine.GetBasePath() != null)
            {
                eventsDirectory = PathHelper.Combine(engine.GetBasePath(), "events");
            }
            else
            {
                eventsDirectory = PathHelper.Combine(".", "events");
            }
            this.Engine = engine;
            queue = new ResultCollection();
            // The worker queues log entries for failed events straight to this path, without the
            // file check that QueueEvent does.
            string logEventPath = PathHelper.Combine(eventsDirectory, "log.rsb");
            this.worker = new EventQueueWorker(engine, queue, logEventPath);
        }

        /// <summary>
        /// Only sets the flag and wakes nothing. A running thread notices it at the top of its next
        /// loop pass, after its current wait of up to 100 ms, a 500 ms sleep, or the event it is
        /// running.
        /// </summary>
        public void Stop()
        {
            lock (queue)
            {
                this.worker.StopRequested = true;
            }
        }

        /// <summary>
        /// Uses Combine rather than the script-context Resolve used by the other two methods, and
        /// adds .rsb only when it is missing, so "orders" and "orders.rsb" both test the same
        /// orders.rsb file.
        /// </summary>
        public bool EventExists(string eventName)
        {
            string path = PathHelper.Combine(eventsDirectory, eventName);
            if (!path.EndsWith(".rsb"))
            {
                path += ".rsb";
            }
            if (File.Exists(path))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the event script synchronously on the calling thread and returns the captured
        /// results. Returns null for a null or empty name, a missing engine, a script file that
        /// does not exist, or any exception; exceptions are never rethrown to the caller.
        /// </summary>
        public ResultCollection ExecuteEvent(string eventName, AttributeItem data)
        {
            try
            {
                if (eventName == null || eventName.Length < 1 || this.Engine == null)
                {
                    return null;
                }
                ResultCapture capture = new ResultCapture(null);
                capture.SetBuffered(true);
                ExecutionContext execution = this.Engine.CreateContext(capture, null, null);
                ScriptContext scriptContext = ((ScriptExecution)execution).GetScriptContext();
                // The name is resolved against the events directory through the new context's
                // ScriptContext, and .rsb is appended when absent, so "orders" becomes orders.rsb.
                string path = PathHelper.Resolve(scriptContext, eventsDirectory, eventName);
                if (!path.EndsWith(".rsb"))
                {
                    path += ".rsb";
                }
                if (File.Exists(path))
                {
                    // EventMode and the caller's data as input are both put in place on this
                    // execution before Run starts the script.
                    scriptContext.Settings.EventMode = true;
                    this.Engine.AttachInput(execution, new EventCallback(data));
                    ((ScriptExecution)execution).Run(path);
                    return capture.GetResults();
                }
            }
            catch (Exception exception)
            {
                // A failure while running "log", in any letter case, is swallowed without another
                // log call, so a failing log script cannot recurse. Other failures run the log
                // event synchronously with message, type and timestamp attributes.
                if (!eventName.ToLower().Equals("log"))
                {
                    AttributeItem logEntry = new AttributeItem();
                    logEntry.AddAttribute("message", "Exception caused when trying to execute the event " + eventName + ".\n" + ExceptionText.Format(exception));
                    logEntry.AddAttribute("type", "error");
                    logEntry.AddAttribute("timestamp", ClockHelper.Timestamp());
                    ExecuteEvent("log", logEntry);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns at once without calling the callback when PathHelper.IsDisabled is true. For a
        /// null or empty name the callback, if any, is called with null.
        /// </summary>
        public void QueueEvent(string eventName, AttributeItem data, IResultHandler callback)
        {
            if (PathHelper.IsDisabled())
            {
                return;
            }
            try
            {
                // With no usable name or engine the callback gets null at once. When the script
                // file does not exist (checked below), the method returns without calling the
                // callback at all.
                if (eventName == null || eventName.Length < 1 || this.Engine == null)
                {
                    if (callback != null)
                    {
                        callback.OnResult(null);
                    }
                    return;
                }
                ResultCapture capture = new ResultCapture(null);
                // This context is used only to resolve the path; the worker builds its own context
                // when it runs the event.
                ExecutionContext execution = this.Engine.CreateContext(capture, null, null);
                ScriptContext scriptContext = ((ScriptExecution)execution).GetScriptContext();
                string path = PathHelper.Resolve(scriptContext, eventsDirectory, eventName);
                if (!path.EndsWith(".rsb"))
                {
                    path += ".rsb";
                }
                if (File.Exists(path))
                {
                    // The resolved path is stored as the QueuedEvent's EventName and the bare name
                    // as its EventType, which the worker checks against "log".
                    QueuedEvent queuedEvent = new QueuedEvent(path, eventName, data, callback);
                    lock (queue)
                    {
                        queue.Add(queuedEvent);
                        // A new thread is needed when none was started, the last one has ended, or
                        // it has flagged Exiting after its idle limit. Such a thread may still be
                        // alive but takes no more work, so Exiting is cleared and a fresh thread
                        // is started while the lock is still held.
                        if (workerThread == null || !workerThread.IsAlive || this.worker.Exiting)
                        {
                            this.worker.Exiting = false;
                            workerThread = new Thread(new ThreadStart(this.worker.ProcessQueue));
                            workerThread.Start();
                        }
                        // Wakes a worker waiting on the queue, so the new event is taken without
                        // waiting out the 100 ms timeout.
                        ThreadHelper.NotifyAll(queue);
                    }
                }
            }
            catch (Exception exception)
            {
                // The failure is reported by queueing a log event with the same callback, so that
                // callback may receive the log event's results instead; a failing "log" is not
                // reported again.
                if (!eventName.ToLower().Equals("log"))
                {
                    AttributeItem logEntry = new AttributeItem();
                    logEntry.AddAttribute("message", "Exception caused when trying to execute the event " + eventName + ".\n" + ExceptionText.Format(exception));
                    logEntry.AddAttribute("type", "error");
                    logEntry.AddAttribute("timestamp", ClockHelper.Timestamp());
                    QueueEvent("log", logEntry, callback);
                }
            }
        }
    }
}
