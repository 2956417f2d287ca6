/*
 * Static helpers that turn a format string and arguments into a DriverException. Each one builds a
 * message record with MessageFormatter2, optionally adding an error code and severity, and then
 * wraps the record with ExceptionConverter. WrapException also carries the inner exception.
 */
using System;

namespace QueryRewriting
{
    using System;

    internal class SqlExceptionFactory : ExceptionConverter
    {
        public static EvdeFen.Sql.DriverException CreateException(string format, params object[] args)
        {
            EvdeFen.Sql.DriverException result = ExceptionConverter.WrapRecord(MessageFormatter2.b(format, args).N());
            return result;
        }

        /// <summary>
        /// Delegates with severity 0.
        /// </summary>
        public static EvdeFen.Sql.DriverException CreateExceptionForInstance(ErrorCode code, string format, params object[] args)
        {
            EvdeFen.Sql.DriverException result = SqlExceptionFactory.CreateExceptionWithSeverity(code, 0, format, args);
            return result;
        }

        public static EvdeFen.Sql.DriverException CreateExceptionWithSeverity(ErrorCode code, int severity, string format, params object[] args)
        {
            EvdeFen.Sql.DriverException result = ExceptionConverter.WrapRecord(MessageFormatter2.b(format, args).N(code).b(severity).N());
            return result;
        }

        /// <summary>
        /// Unlike the other helpers, this one sets no severity and goes through WrapWithRecord so
        /// the inner exception is kept.
        /// </summary>
        public static EvdeFen.Sql.DriverException WrapException(ErrorCode code, System.Exception inner, string format, params object[] args)
        {
            EvdeFen.Sql.DriverException result = ExceptionConverter.WrapWithRecord(inner, MessageFormatter2.b(format, args).N(code).N());
            return result;
        }
    }
}
