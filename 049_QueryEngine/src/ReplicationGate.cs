/*
 * Lets threads wait for and release a named signal, and all gates with the same name share one
 * state. Create returns a MonitorReplicationGate for kind 0, throws for kind 1 and returns null
 * for any other kind. The monitor gate keeps a static map from resource name to GateState, guarded
 * by syncRoot. Each state starts signaled, so the first Wait on a name passes at once and clears
 * the signal, and later Waits block until a Release sets it and pulses one waiter. Locks are taken
 * in the same order throughout: syncRoot first, then the state.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// Wait support class which replaces .NET Monitor.Wait/Pulse.
    /// </summary>
    internal  abstract class ReplicationGate
    {
        public abstract void Wait(int timeout);
        public abstract void Release();
        public static ReplicationGate Create(string resourceName, int kind)
        {
           ReplicationGate gate = default;
            int selector = kind;
                 switch (selector)
            {
            case 0:
                    gate = new MonitorReplicationGate(resourceName);
                    break;
            case 1:
                    throw new SinkException("NotImplemented","This feature is not yet implemented.");
            default:
                    gate = default;
                    break;
            }
            return gate;
        }
        protected ReplicationGate()
        {
        }
    }
}
namespace QueryEngine
{
    using System.Runtime.CompilerServices;
	using System.Threading;

      internal sealed class MonitorReplicationGate : ReplicationGate
        {
            // Monitor objects should be private.
            private static readonly System.Object syncRoot = new Object();
             /// <summary>
             /// Key into States; gates created with the same name share one GateState.
             /// </summary>
             private string resourceName;
             public MonitorReplicationGate(string resourceName)
             {
            this.resourceName = resourceName;
            }
            public override void Wait(int timeout)
            {
 MonitorReplicationGate.GateState state = default;
            bool lockTaken = false;
            bool stateLockTaken;
            System.Object lockObject = default(System.Object);
            bool condition = default;
            // Looking up and creating the state under syncRoot makes check and insert one step, so
            // two threads cannot create separate states for the same name.
            try { Monitor.Enter(lockObject = syncRoot, ref lockTaken);
                condition = !States.ContainsKey(this.resourceName);
                if (!condition)
                {
                    state = States.GetItem(this.resourceName);
                }
                else
                {
                    state = new MonitorReplicationGate.GateState();
                    States.Swap(this.resourceName, state);
                }
                lock (state)
                {
                    // Fast path: a set signal is taken and cleared here without waiting.
                    condition = !state.IsSignaled;
                    if (!condition)
                    {
                        state.IsSignaled = false;
                        return;
                    }
                }
            } finally { if (lockTaken) { Monitor.Exit(lockObject);
                }
            }
            // IsSignaled is checked again under the state lock, so a Release between leaving the
            // shared lock and entering the state lock is not missed.
            stateLockTaken = false;
            MonitorReplicationGate.GateState stateLock = default(MonitorReplicationGate.GateState);
            try { Monitor.Enter(stateLock = state, ref stateLockTaken);
                    try
                {
                    // timeout is in milliseconds, as Monitor.Wait takes it. When a wait times out,
                    // the loop ends and the signal is still cleared, so the method returns
                    // normally without a Release having happened.
                    while (!state.IsSignaled)
                    {
                        if (!WaitOn(state, timeout)) break;
                    }
                    state.IsSignaled = false;
                }
                catch (Exception )
                {
                    // Any exception from the wait, such as ThreadInterruptedException, is reported
                    // as ReplicateBusyException, and the original exception is not kept.
                    throw new ReplicateBusyException("Replicate is busy.");
                }
            } finally { if (stateLockTaken) { Monitor.Exit(stateLock);
                }
            }
        }
            /// <summary>
            /// Does nothing when no Wait has yet created a state for this name, so a Release before
            /// the first Wait is not remembered. Otherwise it sets the signal and pulses one thread
            /// waiting on the state.
            /// </summary>
            public override void Release()
            {
           string name;
            MonitorReplicationGate.GateState state = default;
            bool stateLockTaken;
            bool lockTaken = false;
            System.Object lockObject = default(System.Object);
            bool condition = default;
            MonitorReplicationGate.GateState stateLock = default;
            try { Monitor.Enter(lockObject = syncRoot, ref lockTaken);
                name = this.resourceName;
                condition = !States.ContainsKey(name);
                if (!condition)
                {
                    state = States.GetItem(this.resourceName);
                    stateLockTaken = false;
                    try { Monitor.Enter(stateLock = state, ref stateLockTaken);
                        state.IsSignaled = true;
                        PulseOn(state);
                    } finally { if (stateLockTaken) { Monitor.Exit(stateLock);
                        }
                    }
                }
            } finally { if (lockTaken) { Monitor.Exit(lockObject);
                }
            }
        }
        private static bool WaitOn(object target, int timeout)
            { return System.Threading.Monitor.Wait(target, timeout); }
                private static void PulseOn(object target)
                { Monitor.Pulse(target); }
        /// <summary>
            /// Check-signal map.
            /// </summary>
            // Map all string to check signal.
            private static readonly SynchronizedTable<string,MonitorReplicationGate.GateState> States = new SynchronizedTable<string,MonitorReplicationGate.GateState> ();

            /// <summary>
            /// Check signal for each resource.
            /// </summary>
            internal sealed class GateState
            {
                public object LockObject = new Object();
                /// <summary>
                /// Starts true, so a newly created state lets its first waiter through.
                /// </summary>
                public bool IsSignaled = true;
                public GateState()
                {
                }
            }
        }
}
