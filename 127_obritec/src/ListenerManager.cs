/*
 * Starts and stops a fixed list of listener objects as one group and tells subscribers when the
 * whole group has started or stopped. The constructor seeds the list with a single ndY.
 * Subscription methods change the two event delegates under the instance lock, while starting and
 * stopping run under one static lock. A start succeeds only if every eligible listener starts.
 * Otherwise every listener is stopped again and no event fires, and a stop reports failure if any
 * listener threw.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace obritec
{
    internal sealed class ListenerManager : nOn
    {
        /// <summary>
        /// Invoked once after each successful start; stopped is invoked once after each stop in
        /// which no listener threw.
        /// </summary>
        private EventHandler<EventArgs> started;
        private EventHandler<EventArgs> stopped;
        /// <summary>
        /// Becomes true only after a full successful start and false only after a stop with no
        /// exceptions, so a failed start or stop leaves it unchanged.
        /// </summary>
        private bool running = false;
        private List<nOT> listeners = new List<nOT>();

        public ListenerManager()
        {
            listeners.Add(new ndY());
        }

        /// <summary>
        /// MethodImplOptions.Synchronized locks the instance for the call, so concurrent subscribe
        /// and unsubscribe calls cannot lose a delegate while it is being combined or removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void kf(EventHandler<EventArgs> handler)
        {
            started += handler;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void ke(EventHandler<EventArgs> handler)
        {
            started -= handler;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void km(EventHandler<EventArgs> handler)
        {
            stopped += handler;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void kg(EventHandler<EventArgs> handler)
        {
            stopped -= handler;
        }

        public bool ke()
        {
            return running;
        }

        /// <summary>
        /// km starts with silent false and kg with silent true; they differ only in that flag.
        /// </summary>
        public bool km()
        {
            return Start(false);
        }

        public bool kg()
        {
            return Start(true);
        }

        private bool Start(bool silent)
        {
            // Sets running and raises started only on full success, because on failure
            // StartListeners has already stopped everything.
            if (StartListeners(silent))
            {
                running = true;
                // With no subscribers the delegate is null, and invoking it would throw
                // NullReferenceException.
                if (started != null)
                {
                    started(this, EventArgs.Empty);
                }
                return true;
            }
            return false;
        }

        public bool kp()
        {
            if (StopListeners())
            {
                running = false;
                if (stopped != null)
                {
                    stopped(this, EventArgs.Empty);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A listener is started with kL(silent) only when kL() is true and kz() is false. A false
        /// result or an exception ends the loop. For example, with listeners A and B, if A returns
        /// false then B is never reached, and the rollback still stops both.
        /// </summary>
        private bool StartListeners(bool silent)
        {
            lock (SyncRoot)
            {
                bool success = true;
                foreach (nOT listener in listeners)
                {
                    try
                    {
                        if (listener.kL() && !listener.kz())
                        {
                            if (!listener.kL(silent))
                            {
                                success = false;
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception from one listener is logged unless silent and clears
                        // success, so the loop stops and the start fails.
                        if (!silent)
                        {
                            nOH.s("Listeners could not be initialized.", ex);
                        }
                        success = false;
                        break;
                    }
                }
                if (!success)
                {
                    // Rolls back by stopping every listener, including those never started, and
                    // ignores the stop result, so the start still returns false.
                    StopListeners();
                }
                return success;
            }
        }

        /// <summary>
        /// Unlike starting, this does not break on failure: DY is called on each listener even
        /// after an earlier one throws, and the result is false if any threw.
        /// </summary>
        private bool StopListeners()
        {
            lock (SyncRoot)
            {
                bool success = true;
                foreach (nOT listener in listeners)
                {
                    try
                    {
                        listener.DY();
                    }
                    catch (Exception ex)
                    {
                        success = false;
                        nOH.s("Listeners could not be stopped.", ex);
                    }
                }
                return success;
            }
        }

        /// <summary>
        /// The lock is static, so one lock serializes starts and stops across all instances; it is
        /// separate from the instance lock used by the subscription methods.
        /// </summary>
        private static object SyncRoot = new object();
    }
}
