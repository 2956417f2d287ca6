/*
 * Hosts in-process listeners for the service: the list holds one pbi built from the command-line
 * arguments. RY and Rd start every listener, set isRunning and raise the start event, while RO
 * stops them, clears isRunning and raises stop. Starting and stopping both run under one static
 * lock. If any listener fails to start, all of them are stopped again, so a partial start does not
 * remain. The handler methods add and remove start and stop subscribers.
 */
namespace rno150J
{
    using System;
    using System.Collections.Generic;

    internal sealed class pbD : IListenerHost
    {
        // Methods
        public pbD(string[] args)
        {
            listeners.Add(new pbi(args));
        }

        /// <summary>
        /// RU and Rg add and remove start subscribers, and RP and RY with a handler do the same for
        /// stop. Synchronized locks the instance, so two subscriptions at once cannot lose a
        /// handler.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        [System.Runtime.CompilerServices.SpecialName]
        public void RU(EventHandler<EventArgs> value)
        {
            start += value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void Rg(EventHandler<EventArgs> value)
        {
            start -= value;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        [System.Runtime.CompilerServices.SpecialName]
        public void RP(EventHandler<EventArgs> value)
        {
            stop += value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        [System.Runtime.CompilerServices.SpecialName]
        public void RY(EventHandler<EventArgs> value)
        {
            stop -= value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool RP()
        {
            return this.isRunning;
        }

        public bool RY()
        {
            // silently=false lets pbi show a message box and StartListeners log when a start
            // fails; Rd passes true, so failures are only logged by pbi.
            return Start(false);
        }

        public bool Rd()
        {
            return Start(true);
        }

        private bool Start(bool silently)
        {
            bool result;
            if (this.StartListeners(silently))
            {
                this.isRunning = true;
                if (start != null)
                {
                    // The start event is raised after isRunning is set, so handlers already see
                    // RP() as true.
                    start(this, EventArgs.Empty);
                }
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        public bool RO()
        {
            bool result;
            // isRunning is cleared and stop raised only when every listener stopped without an
            // exception; otherwise isRunning keeps its value.
            if (this.StopListeners())
            {
                this.isRunning = false;
                if (stop != null)
                {
                    stop(this, EventArgs.Empty);
                }
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        private bool StartListeners(bool silently)
        {
            bool result;
            lock (locker)
            {
                result = true;
                foreach (IListener listener in listeners)
                {
                    try
                    {
                        // A listener is started only when RZ is true and MI is false. One that is
                        // already enabled, or one that RZ leaves out, counts as a success.
                        if (listener.RZ() && !listener.MI() && !listener.RO(silently))
                        {
                            result = false;
                            break;
                        }
                    }
                    catch (Exception exception)
                    {
                        // An exception here clears result, so a listener that throws fails the
                        // start.
                        if (!silently)
                            RemotingLog.j("Listeners could not be initialized.", exception);
                        result = false;
                        break;
                    }
                }
                // Rolls back by stopping every listener, not only the ones that started.
                // StopListeners takes the same lock again, which works because Monitor locks can
                // be re-entered on the same thread.
                if (!result) this.StopListeners();
            }
            return result;
        }
        private bool StopListeners()
        {
            bool result;
            lock (locker)
            {
                result = true;
                foreach (IListener listener in listeners)
                {
                    try
                    {
                        // Each Ma call is caught on its own, so one failing listener does not keep
                        // the rest from being stopped.
                        listener.Ma();
                    }
                    catch (Exception exception)
                    {
                        result = false;
                        RemotingLog.j("Listeners could not be stopped.", exception);
                    }
                }
            }
            return result;
        }

        // Fields
        private EventHandler<EventArgs> start;
        private EventHandler<EventArgs> stop;
        private bool isRunning = false;
        private List<IListener> listeners = new List<IListener>();
        /// <summary>
        /// The lock is static, so all pbD instances share it.
        /// </summary>
        static object locker = new object();
    }
}
