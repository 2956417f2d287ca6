/*
 * Forwards error, info and warning messages to an ILogSink2 under LogCategory.p, and does nothing
 * while no sink is set.
 */
using System;
namespace ConnectionProperties
{
    internal class ConfigLogger : ILogger
    {
        private ILogSink2 sink;

        public void LogError(int code, String message)
        {
            if (null != sink)
            {
                // Errors are written at level 0, with the code put into the message text.
                sink.WriteLog(0, LogCategory.p, "Error code: " + code + "Error message: " + message);
            }
        }

        public void LogInfo(int level, String message, String source)
        {
            if (null != sink)
            {
                sink.WriteLog(level, LogCategory.p, message);
            }
        }

        public void LogWarning(int code, String message)
        {
            if (null != sink)
            {
                // Warnings use the fixed level 3, and the code is not written.
                sink.WriteLog(3, LogCategory.p, message);
            }
        }
    }
}
