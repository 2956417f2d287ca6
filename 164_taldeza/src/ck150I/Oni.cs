/*
 * Runs a start/stop cycle over a list of listeners and tells subscribers when the state changes.
 * The constructor puts one Ogz in the list. he starts it with logging and hm starts it quietly, hI
 * stops it, and hg() reports the started flag. If any listener fails during start, every listener
 * is stopped before false is returned. Callbacks added through hF/hg and he/hm fire only after a
 * start or stop succeeds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ck150I
{
    internal sealed class Oni : Onh
    {
        /// <summary>
        /// syncRoot is static, so starts and stops on every Oni instance run one at a time against
        /// each other, not just per instance.
        /// </summary>
        static object syncRoot = new object();
        private EventHandler<System.EventArgs> startedHandlers;
        private EventHandler<System.EventArgs> stoppedHandlers;
        private bool started = false;
        private List<One> listeners = new List<One>();

        public Oni()
        {
            listeners.Add(new Ogz());
        }

        /// <summary>
        /// Synchronized locks on the instance, so concurrent calls that add or remove handlers do
        /// not interleave.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void hF(EventHandler<System.EventArgs> b)
        {
            this.startedHandlers += b;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void hg(EventHandler<System.EventArgs> b)
        {
            this.startedHandlers -= b;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void he(EventHandler<System.EventArgs> b)
        {
            this.stoppedHandlers += b;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void hm(EventHandler<System.EventArgs> b)
        {
            this.stoppedHandlers -= b;
        }

        public bool hg()
        {
            return started;
        }

        public bool he()
        {
            return this.Start(false);
        }

        public bool hm()
        {
            return this.Start(true);
        }

        /// <summary>
        /// quiet is passed on to the listeners and turns off the logging of start failures. The
        /// flag is set and startedHandlers is raised only when StartListeners reports success.
        /// </summary>
        private bool Start(bool quiet)
        {
            if (this.StartListeners(quiet))
            {
                this.started = true;
                if (this.startedHandlers != null)
                {
                    this.startedHandlers(this, System.EventArgs.Empty);
                }
                return true;
            }
            return false;
        }

        public bool hI()
        {
            if (this.StopListeners())
            {
                this.started = false;
                if (this.stoppedHandlers != null)
                {
                    this.stoppedHandlers(this, System.EventArgs.Empty);
                }
                return true;
            }
            return false;
        }

        private bool StartListeners(bool quiet)
        {
            bool result;
            lock (syncRoot)
            {
                result = true;
                foreach (One current in this.listeners)
                {
                    try
                    {
                        // A listener counts as failed only when hV() is true, hZ() is false and
                        // hV(quiet) returns false. When hV() is false or hZ() is true, the
                        // short-circuit skips calling hV(quiet).
                        if (current.hV() && !current.hZ() && !current.hV(quiet))
                        {
                            result = false;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception logs and clears the result, so a throwing listener stops
                        // the rest and fails the start; quiet mode logs nothing.
                        if (!quiet)
                        {
                            OnM.O("Listeners could not be initialized.", ex);
                        }
                        result = false;
                        break;
                    }
                }
                if (!result)
                {
                    // The rollback calls Tk on every listener, including ones the loop never
                    // reached. The same thread takes the lock again here, which Monitor allows.
                    this.StopListeners();
                }
            }
            return result;
        }

        private bool StopListeners()
        {
            bool result;
            lock (syncRoot)
            {
                result = true;
                // Unlike start, one throwing listener does not end this loop: the remaining
                // listeners are still stopped, and the false result reports the failure.
                foreach (One current in this.listeners)
                {
                    try
                    {
                        current.Tk();
                    }
                    catch (Exception ex)
                    {
                        result = false;
                        OnM.O("Listeners could not be stopped.", ex);
                    }
                }
            }
            return result;
        }
    }
}
