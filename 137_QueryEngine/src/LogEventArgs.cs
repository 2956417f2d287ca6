/*
 * Immutable event data carrying a numeric log level and its message; ConnectionBase creates it
 * when forwarding log messages.
 */
using System;

namespace QueryEngine
{
    class LogEventArgs : EventArgs
    {
        private int level;

        private string message;
        public int Level { get { return level; } }
        public string Message { get { return message; } }
        public LogEventArgs(int level, string message)
        {
            this.level = level;
            this.message = message;
        }
    }
}
