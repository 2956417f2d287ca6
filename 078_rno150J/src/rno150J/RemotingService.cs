/*
 * Runs the remoting listeners as a Windows service. Construction sets the service flags and puts
 * one event-log trace listener, named after the service, in place of any earlier one. OnStart
 * wraps the start arguments in a pbD host and stops the service if the host cannot start. OnStop
 * stops the host and then closes and removes that trace listener.
 */
namespace rno150J
{
    using System;
    using System.Diagnostics;
    using System.ServiceProcess;

    internal sealed class RemotingService : ServiceBase
    {
        private IListenerHost host;

        public RemotingService()
        {
            InitializeComponent();
        }

        // Methods
        protected override void OnStart(string[] args)
        {
            base.OnStart(args);
            var pS = new pbD(args);
            host = pS;

            // RY returns false when a listener fails to start, and Stop is called then so the
            // service does not go on running with nothing listening.
            if (!host.RY())
            {
                Stop();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (host != null) { host.RO();}
            Terminate();
        }

        private void InitializeComponent()
        {
            this.ServiceName = EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME;
            this.CanStop = true;
            this.CanPauseAndContinue = false;
            this.AutoLog = true;
            this.CanShutdown = true;
            
            AssemblyInitialize();
        }

        private void Terminate()
        {
            // The loop stops at the first listener whose name matches, so it removes at most one
            // entry per call.
            for (int i = 0; i < Trace.Listeners.Count; i++)
            {
                if (Trace.Listeners[i] is EventLogTraceListener)
                {
                    var l = (EventLogTraceListener)Trace.Listeners[i];
                    if (EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME.Equals(l.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        l.Close();
                        Trace.Listeners.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        private void AssemblyInitialize()
        {
            // Terminate runs first so that building the service more than once does not leave two
            // event-log listeners with the same name.
            Terminate();
            RemotingLog.j(TraceLevel.Verbose);
            TraceListener customerTraceListener = new EventLogTraceListener(EvdeFen.ODBC.Remoting.ODBCRemotingConfig.REMOTING_SERVICE_NAME);
            Trace.AutoFlush = true;
            Trace.Listeners.Add(customerTraceListener);
        }
    }
}
