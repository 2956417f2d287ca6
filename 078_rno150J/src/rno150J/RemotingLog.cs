namespace rno150J
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// The remoting service's trace log, written through the Trace listeners.
    /// </summary>
    internal static class RemotingLog
    {
        private static TraceSwitch level = new TraceSwitch("Remoting", "Remoting service log", "Error");

        public static void j(TraceLevel traceLevel)
        {
            level.Level = traceLevel;
        }

        public static void j(string message, Exception ex)
        {
            if (level.TraceError)
                Trace.TraceError("{0} {1}", message, ex.Message);
        }

        public static void D(string message)
        {
            if (level.TraceError)
                Trace.TraceError(message);
        }
    }
}
