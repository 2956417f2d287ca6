/*
 * Keeps a running flag over a list of listeners and raises one of two handler chains when that
 * flag changes. IsClosed and IsReadable both go through StartCore, which starts the listeners
 * under a static lock, then sets running and fires DataHandler. IsWritable stops every listener,
 * clears running and fires ErrorHandler. If a start fails, all listeners are stopped and running
 * is left as it was. Handler registration locks on the instance, while listener start and stop
 * share one lock across all instances.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvdeFen.AppServer;
namespace Codec
{
    internal sealed class PageCache : IObservableSource
    {
        /// <summary>
        /// Holds the two delegate chains: the Add and Remove methods combine into DataHandler and
        /// ErrorHandler, which StartCore and IsWritable invoke.
        /// </summary>
        private Base64Decoder.EventSlots events = new Base64Decoder.EventSlots();
        private bool running = false;
        private List<ZalroRex.IListener> listeners = new List<ZalroRex.IListener>();
        /// <summary>
        /// Because this is static, starting or stopping listeners in one instance blocks every
        /// other instance.
        /// </summary>
        private static object syncRoot = new object();

        static PageCache()
        {
            PacketCodec.RegisterResourceResolver();
        }

        public PageCache()
        {
            // Each instance starts with one listener already in the list.
            listeners.Add(new DefaultListener());
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddChangeHandler(EventHandler<EventArgs> handler)
        {
            events.DataHandler = (EventHandler<EventArgs>)Delegate.Combine(events.DataHandler, handler);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveChangeHandler(EventHandler<EventArgs> handler)
        {
            events.DataHandler = Delegate.Remove(events.DataHandler, handler) as EventHandler<EventArgs>;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddCompleteHandler(EventHandler<EventArgs> handler)
        {
            events.ErrorHandler = (EventHandler<EventArgs>)Delegate.Combine(events.ErrorHandler, handler);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveCompleteHandler(EventHandler<EventArgs> handler)
        {
            events.ErrorHandler = Delegate.Remove(events.ErrorHandler, handler) as EventHandler<EventArgs>;
        }

        public bool IsOpen()
        {
            return running;
        }

        public bool IsClosed()
        {
            return StartCore(false);
        }

        public bool IsReadable()
        {
            return StartCore(true);
        }

        /// <summary>
        /// The flag b goes to each listener's Start, and it also controls logging: when b is true,
        /// start exceptions are not logged.
        /// </summary>
        private bool StartCore(bool b)
        {
            if (!StartListeners(b))
            {
                return false;
            }

            running = true;
            // This fires only after every enabled listener has started.
            if (events.DataHandler != null) events.DataHandler(this, EventArgs.Empty);

            return true;
        }

        public bool IsWritable()
        {
            if (!StopListeners())
            {
                return false;
            }

            running = false;
            // Stop failures make this return false before running is cleared, so the flag stays
            // true and no handler fires.
            if (events.ErrorHandler != null) events.ErrorHandler(this, EventArgs.Empty);

            return true;
        }

        private bool StartListeners(bool b)
        {
            bool result;
            lock (syncRoot)
            {
                result = true;
                foreach (var l in listeners)
                {
                    try
                    {
                        // Disabled or already started listeners are skipped, so a repeated start
                        // only starts the rest.
                        if (l.Enable)
                        {
                            if (!l.Started)
                            {
                                if (!l.Start(b))
                                {
                                    result = false;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception does not set result to false, so the loop goes on; only a
                        // false return from Start aborts.
                        if (!b)
                        {
                            EncodingHelper.LogError<Exception, string>(AssemblyLoader.DecodeString(127056897, 8, null), e, 858, '\u0306');
                        }
                    }
                }

                if (!result)
                {
                    // Rolls back by stopping every listener. C# locks are reentrant, so taking
                    // syncRoot again inside StopListeners cannot deadlock.
                    StopListeners();
                }
            }
            return result;
        }

        private bool StopListeners()
        {
            bool b;
            lock (syncRoot)
            {
                b = true;
                foreach (var l in listeners)
                {
                    try
                    {
                        l.Stop();
                    }
                    catch (Exception e)
                    {
                        // The loop keeps going after a failure, so every listener still gets a
                        // Stop call.
                        b = false;
                        EncodingHelper.LogError<Exception, string>(ResourceStrings.GetString(0, 824810015, 3), e, 381, '\u0121');
                    }
                }
            }
            return b;
        }
    }
}
