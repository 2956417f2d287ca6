/*
 * Exception base that carries the failing command and a detail text next to the message. The first
 * two constructors build the detail as "cmd -- msg". The third stores the given detail verbatim,
 * and M can replace it later. T, K and C return message, detail and command.
 */
namespace welleFen
{
    using System;

    /// <summary>
    /// Exception carrying the failing command and a detail message.
    /// </summary>
    class CRt : Exception
    {
        private string command;
        private string detail;

#pragma warning disable 1591
        public CRt(string cmd, string msg)
            : base(msg)
        {
            command = cmd;
            // A null command becomes empty: cmd null and msg "bad" give " -- bad".
            detail = (cmd == null ? "" : cmd) + " -- " + msg;
        }

        public CRt(string cmd, string msg, Exception nestedEx)
            : base(msg, nestedEx)
        {
            command = cmd;
            detail = (cmd == null ? "" : cmd) + " -- " + msg;
        }

        public CRt(string cmd, string msg, String detail)
            : base(msg)
        {
            command = cmd;
            this.detail = detail;
        }

        public string T()
        {
            return this.Message;
        }

        public string K()
        {
            return detail;
        }

        public void M(String detail)
        {
            this.detail = detail;
        }

        public string C()
        {
            return command;
        }
#pragma warning restore 1591
    }

#pragma warning restore 1591

}
