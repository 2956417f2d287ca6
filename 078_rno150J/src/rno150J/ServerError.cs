/*
 * Pairs an error code with an SQL state and a message. Shared static instances cover a set of
 * known codes, each with an empty message. WithMessage returns a new error with the same code and
 * state, so a shared instance keeps its empty message when a specific one is attached.
 */
namespace rno150J
{
    using System;

    internal sealed class ServerError
    {
        private int code;
        private string sqlState;
        private string message;

        public ServerError(int code, string sqlState, string message)
        {
            this.code = code;
            this.sqlState = sqlState;
            this.message = message;
        }

        public int GetCode()
        {
            return code;
        }

        public string GetSqlState()
        {
            return sqlState;
        }

        public string GetMessage()
        {
            return message;
        }

        public ServerError WithMessage(string message)
        {
            return new ServerError(code, sqlState, message);
        }

        /// <summary>
        /// Returns the exception's Message; a null error throws NullReferenceException.
        /// </summary>
        public static string GetExceptionMessage(System.Exception error)
        {
            return error.Message;
        }

        public static ServerError OutOfMemory = new ServerError(1037, "HY001", "");
        public static ServerError HandshakeError = new ServerError(1043, "08S01", "");
        public static ServerError ParseError = new ServerError(1064, "42000", "");
        public static ServerError CommandNotAllowed = new ServerError(1148, "42000", "");
        public static ServerError UnknownCommand = new ServerError(1047, "08S01", "");
        public static ServerError StatementNotAllowed = new ServerError(1314, "0A000", "");
        public static ServerError AccessDenied = new ServerError(1045, "28000", "");
        /// <summary>
        /// ClientError shares state 42000 with ParseError and CommandNotAllowed, so only the code
        /// tells them apart.
        /// </summary>
        public static ServerError ClientError = new ServerError(2001, "42000", "");
    }
}
