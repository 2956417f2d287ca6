/*
 * Drains the dispatcher's shared queue on a background thread, one event at a time, always from
 * the head of the queue. Each pass takes an event under the queue lock, then runs its script
 * outside the lock so QueueEvent can keep adding. The result goes to the event's callback, if it
 * has one. The loop ends when StopRequested is set or the queue stays empty too long, and the
 * thread touches the queue only while the engine has a host.
 */
using System;
using System.Threading;

namespace DataAccess
{
    internal sealed class EventQueueWorker
    {
        private ScriptEngine engine;
        private ResultCollection queue = null;
        private string logEventPath = null;
        /// <summary>
        /// Read without the lock at each loop check; set by EventDispatcher.Stop.
        /// </summary>
        public bool StopRequested = false;
        // Set under the queue lock when the idle limit is reached, so QueueEvent starts a new worker.
        public bool Exiting = false;
        
        public EventQueueWorker(ScriptEngine engine, ResultCollection queue, string logEventPath)
        {
            this.engine = engine;
            this.queue = queue;
            this.logEventPath = logEventPath;
        }

        /// <summary>
        /// Thread entry point. idleCount is local, so each new thread starts counting from zero
        /// while sharing the flags above.
        /// </summary>
        public void ProcessQueue()
        {
            ResultCollection results = null;
            int idleCount = 0;
            // The loop ends after 20 empty waits of about 100 ms each, roughly 2 s idle;
            // QueueEvent starts a new thread when this one has ended or is exiting.
            while (!StopRequested && idleCount < 20)
            {
                QueuedEvent queuedEvent = null;
                // Without a host the thread sleeps 500 ms per pass and leaves both the queue and
                // idleCount alone. It therefore never times out, and ends only on StopRequested or
                // when the sleep throws.
                if (this.engine.GetHost() != null)
                {
                    lock (queue)
                    {
                        if (queue.Count() > 0)
                        {
                            // The entry at index 0 is taken and removed inside the lock, so two
                            // threads can never take the same event.
                            queuedEvent = (QueuedEvent)queue.GetAt(0);
                            queue.RemoveAt(0);
                        }
                        else
                        {
                            ThreadHelper.Wait(queue, 100);
                            // Only a wait that leaves the queue empty counts as idle; an event
                            // that arrived during the wait is taken on the next pass.
                            if (queue.Count() == 0)
                            {
                                idleCount++;
                            }
                            // Exiting is set under the same lock QueueEvent takes. An event added
                            // after this point therefore sees Exiting true and gets a new thread,
                            // rather than sitting unserved on the queue.
                            if (idleCount >= 20)
                            {
                                Exiting = true;
                            }
                        }
                        ThreadHelper.NotifyAll(queue);
                    }
                    if (queuedEvent == null)
                    {
                        continue;
                    }
                    // Any event resets the count, so after 19 empty waits a single event buys
                    // another full 20 waits, about 2 s.
                    idleCount = 0;
                    bool callbackInvoked = false;
                    try
                    {
                        ResultCapture capture = new ResultCapture(null);
                        capture.SetBuffered(true);
                        ExecutionContext execution = this.engine.CreateContext(capture, null, null);
                        ((ScriptExecution)execution).GetScriptContext().Settings.EventMode = true;
                        this.engine.AttachInput(execution, new EventCallback(queuedEvent.Data));
                        ((ScriptExecution)execution).Run(queuedEvent.EventName);
                        results = capture.GetResults();
                        if (queuedEvent.Callback != null)
                        {
                            callbackInvoked = true;
                            queuedEvent.Callback.OnResult(results);
                        }
                    }
                    catch (Exception exception)
                    {
                        // On failure the callback still receives null unless it has already been
                        // called. A log event is queued unless the failed event was itself a log,
                        // so a failing log script cannot feed the queue again.
                        if (queuedEvent.Callback != null && !callbackInvoked)
                        {
                            queuedEvent.Callback.OnResult(null);
                        }
                        // The log entry goes to the path given at construction and is added to the
                        // queue directly rather than through QueueEvent, so no file check is made;
                        // it carries no callback.
                        if (!queuedEvent.EventType.ToLower().Equals("log") && logEventPath != null && !logEventPath.Equals(""))
                        {
                            AttributeItem logEntry = new AttributeItem();
                            logEntry.AddAttribute("message", "Exception caused when trying to execute the event " + queuedEvent.EventName + ".\n" + ExceptionText.Format(exception));
                            logEntry.AddAttribute("type", "error");
                            logEntry.AddAttribute("timestamp", ClockHelper.Timestamp());
                            QueuedEvent logEvent = new QueuedEvent(logEventPath, "log", logEntry, null);
                            lock (queue)
                            {
                                queue.Add(logEvent);
                                ThreadHelper.NotifyAll(queue);
                            }
                        }
                    }
                }
                else
                {
                    try
                    {
                        // Thread.Sleep throws ThreadInterruptedException if the thread is
                        // interrupted; the thread then returns at once.
                        Thread.Sleep(500);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            }
        }
    }
}
