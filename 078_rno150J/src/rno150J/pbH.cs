/*
 * pbH drives the installed Windows service through ServiceManager instead of in-process listeners.
 * RY and RO record the requested status and the request time, start the poll timer and send the
 * start or stop request. OnPollTimerElapsed then runs on a timer thread and compares the live
 * status with currentStatus and requestedStatus. It raises start or stop when the requested status
 * is reached, and raises the event for the status being left when the 10-second window runs out.
 * RP reads the live status every time.
 */
namespace rno150J
{
    using System;
    using System.ServiceProcess;
    using System.Timers;

    /// <summary>
    /// Controls the service from outside through ServiceManager and polls every 100 ms until the status
    /// changes or 10 seconds pass, then raises start or stop.
    /// </summary>
    internal sealed class pbH : IListenerHost
    {
        // Methods
        public pbH(string[] args)
        {
            // System.Timers.Timer repeats by default, so Elapsed keeps firing every 100 ms until
            // Stop is called.
            this.requestedStatusPollTimer = new Timer(100.0);
            this.requestedStatusPollTimer.Elapsed += new ElapsedEventHandler(OnPollTimerElapsed);
            value = args;
        }

        /// <summary>
        /// Synchronized subscriptions on the instance, as in the other host: RU and Rg for start,
        /// RP and RY with a handler for stop.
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
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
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
            // Reads the live status from ServiceManager instead of a cached value.
            bool flag = ServiceManager.v() == ServiceControllerStatus.Running;
            return flag;
        }

        public bool RY()
        {
            try
            {
                RemotingLog.v("Starting Remoting Win32 Service...");
                requestedStatus = ServiceControllerStatus.Running;
                // Snapshot taken before the request, so the poll can tell a real change apart from
                // the status that was already there.
                currentStatus = ServiceManager.v();
                ServiceManager.w();
                // The timeout is measured from this moment, and the timer starts only after
                // ServiceManager.w has returned.
                statusRequestTime = DateTime.Now;
                this.requestedStatusPollTimer.Start();
                return true;
            }
            catch (Exception exception)
            {
                // The inner exception is logged in place of the outer one when there is one.
                Exception exception1 = exception.InnerException;
                if (exception1 == null)
                {
                    exception1 = exception;
                }
                exception = exception1;
                RemotingLog.j("Failed to start Remoting Win32 Service.", exception);
                return false;
            }
        }

        /// <summary>
        /// This host has no silent mode, so Rd behaves the same as RY.
        /// </summary>
        public bool Rd()
        {
            bool result = RY();
            return result;
        }

        public bool RO()
        {
            try
            {
                // currentStatus is not refreshed here; it keeps the last status recorded by RY or
                // by the poll handler.
                requestedStatus = ServiceControllerStatus.Stopped;
                statusRequestTime = DateTime.Now;
                // The timer starts before Q runs, so the 10-second window includes the time the
                // stop request takes.
                this.requestedStatusPollTimer.Start();
                ServiceManager.Q();
                return true;
            }
            catch (Exception exception)
            {
                Exception exception1 = exception.InnerException;
                if (exception1 == null)
                {
                    exception1 = exception;
                }
                exception = exception1;
                RemotingLog.j("Failed to stop Win32 Remoting Service.", exception);
                return false;
            }
        }

        private void OnPollTimerElapsed(object sender, ElapsedEventArgs e)
        {
            ServiceControllerStatus status = ServiceManager.v();
            // Polling waits while the status is unchanged or is not yet the requested one.
            // Example: after RY with Stopped recorded, a tick reading StartPending returns early,
            // and a tick reading Running goes to the else branch.
            if ((status == currentStatus) || (status != requestedStatus))
            {
                // 10000 ms is the 10-second window, about 100 ticks at 100 ms each.
                if ((DateTime.Now - statusRequestTime).TotalMilliseconds <= 10000.0)
                {
                    return;
                }
                this.requestedStatusPollTimer.Stop();
                RemotingLog.D("Win32 status did not change within the expected time interval");
                // When a stop request times out, start is raised, and when a start request times
                // out, stop is raised: the event matches the status that was being left.
                if (requestedStatus == ServiceControllerStatus.Stopped)
                {
                    if (start != null)
                    {
                        start(this, EventArgs.Empty);
                    }
                    return;
                }
                if (stop != null)
                {
                    stop(this, EventArgs.Empty);
                }
            }
            else
            {
                // This branch runs only when the status equals requestedStatus, which RY and RO
                // set to Running or Stopped, so one of the two events below fires.
                currentStatus = status;
                if (currentStatus == ServiceControllerStatus.Running)
                {
                    if (start != null)
                    {
                        start(this, EventArgs.Empty);
                    }
                }
                else if (currentStatus == ServiceControllerStatus.Stopped)
                {
                    if (stop != null)
                    {
                        stop(this, EventArgs.Empty);
                    }
                    RemotingLog.v("Win32 Remoting Service stopped");
                }
                // The timer stops only after the event handlers have returned.
                this.requestedStatusPollTimer.Stop();
            }
        }

        // Fields
        ServiceControllerStatus currentStatus;
        ServiceControllerStatus requestedStatus;
        private DateTime statusRequestTime;
        private Timer requestedStatusPollTimer;
        EventHandler<EventArgs> start;
        EventHandler<EventArgs> stop;
        private string[] value = null;
    }
}
