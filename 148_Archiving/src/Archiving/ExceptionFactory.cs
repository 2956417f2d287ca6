/*
 * Turns error reports and caught exceptions into the program's LogException family and inspects
 * them afterwards. Code and message are always resolved report first with the exception as
 * fallback, then most factories wrap them in one concrete type; CreateTypedError first classifies
 * the report's numeric code into a kind and SQLSTATE through BuildErrorInfo. The query helpers
 * match a NestedErrorException by the type of its ErrorDetail context and any other exception by
 * its own runtime type. The code, subcode and options helpers touch either a CodeDetail context or
 * DetailedException's own methods.
 */
namespace Archiving
{
    using System;

    internal class ExceptionFactory
    {
        /// <summary>
        /// The report's "exception.code" detail wins; if it is blank, a LogException's category is
        /// used; the value then goes through StringUtil2.No with "" as the second argument.
        /// </summary>
        public static string GetErrorCode(ErrorReport report, System.Exception error)
        {
            string code = null;
            if (report != null)
            {
                code = report.GetDetail("exception.code");
            }
            if (StringUtil2.IsBlank(code) && error is LogException)
            {
                code = ((LogException)error).GetCategory();
            }
            string result = StringUtil2.No(code, "");
            return result;
        }

        /// <summary>
        /// The report's message comes first, then the exception's message when the report gives a
        /// blank one.
        /// </summary>
        public static string GetErrorMessage(ErrorReport report, System.Exception error)
        {
            string message = null;
            if (report != null)
            {
                message = report.Message();
            }
            if (StringUtil2.IsBlank(message) && error != null)
            {
                message = StringUtil2.GetExceptionMessage(error);
            }
            string result = StringUtil2.No(message, "");
            return result;
        }

        /// <summary>
        /// The report must be non-null because Code() is read unconditionally. Listed codes map to
        /// a fixed SQLSTATE and kind; 393218 and all other codes depend on report details and
        /// return null when no SQLSTATE is found, which CreateTypedError passes on.
        /// </summary>
        public static ErrorInfo BuildErrorInfo(ErrorReport report, System.Exception error)
        {
            string code = ExceptionFactory.GetErrorCode(report, error);
            string message = ExceptionFactory.GetErrorMessage(report, error);
            string sqlState;
            int kind;
            switch (report.Code())
            {
                // These four codes give kind 2, which CreateTypedError turns into
                // PermissionException.
                case 65539:
                case 196612:
                case 196613:
                case 262147:
                    {
                        sqlState = "42506";
                        kind = 2;
                        break;
                    }
                // Kind 7 becomes ConnectionLostException.
                case 131073:
                    {
                        sqlState = "08001";
                        kind = 7;
                        break;
                    }
                // Same SQLSTATE as the previous case but kind 1, which becomes
                // ConnectFailedException.
                case 196610:
                case 196611:
                case 196609:
                case 327683:
                    {
                        sqlState = "08001";
                        kind = 1;
                        break;
                    }
                case 393218:
                    {
                        // Example: with "exception.required_columns" set, the SQLSTATE is "07007"
                        // and the message is replaced by the MessageFormatter2.gg result for those
                        // columns; without it, the report's "exception.sqlstate" is used and a
                        // blank one yields null.
                        string columns = report.GetDetail("exception.required_columns");
                        kind = 8;
                        if (StringUtil2.IsBlank(columns))
                        {
                            sqlState = report.GetDetail("exception.sqlstate");
                            if (StringUtil2.IsBlank(sqlState))
                            {
                                return null;
                            }
                        }
                        else
                        {
                            sqlState = "07007";
                            message = MessageFormatter2.gg("The query requires {0} in the where clause.", new object[] { columns });
                        }

                        return new ErrorInfo(kind, sqlState, code, message);
                    }
                default:
                    {
                        // A client SQLSTATE detail gives kind 10; failing that, the server
                        // SQLSTATE detail gives kind 9; neither gives null.
                        sqlState = report.GetDetail("exception.sqlstate");
                        kind = 10;
                        if (StringUtil2.IsBlank(sqlState))
                        {
                            sqlState = report.GetDetail("exception.server_sqlstate");
                            kind = 9;
                        }

                        if (StringUtil2.IsBlank(sqlState))
                        {
                            return null;
                        }
                        return new ErrorInfo(kind, sqlState, code, message);
                    }
            }

            return new ErrorInfo(kind, sqlState, code, message);
        }

        /// <summary>
        /// Plain LogException from the report alone, with no cause.
        /// </summary>
        public static LogException CreateDefaultError(ErrorReport report)
        {
            string code = ExceptionFactory.GetErrorCode(report, null);
            string message = ExceptionFactory.GetErrorMessage(report, null);
            LogException result = new LogException(code, message);
            return result;
        }

        public static LogException CreateBareError(ErrorReport report)
        {
            LogException result = ExceptionFactory.CreateErrorWithOptions(report, null, null);
            return result;
        }

        public static LogException CreateErrorWithCause(ErrorReport report, System.Exception error)
        {
            LogException result = ExceptionFactory.CreateErrorWithOptions(report, null, error);
            return result;
        }

        public static LogException CreateErrorWithOptions(ErrorReport report, MatchRule options, System.Exception error)
        {
            string code = ExceptionFactory.GetErrorCode(report, error);
            string message = ExceptionFactory.GetErrorMessage(report, error);
            DetailedException detailed;
            if (error == null)
            {
                detailed = new DetailedException(code, message);
            }
            else
            {
                detailed = new DetailedException(code, message, error);
            }

            if (options != null)
            {
                detailed.I(options);
            }
            LogException result = detailed;
            return result;
        }

        public static LogException CreateMessageError(ErrorReport report)
        {
            LogException result = ExceptionFactory.CreateSimpleError(report, null);
            return result;
        }

        /// <summary>
        /// Only the message survives; SimpleException carries no code.
        /// </summary>
        public static LogException CreateSimpleError(ErrorReport report, System.Exception error)
        {
            string message = ExceptionFactory.GetErrorMessage(report, error);
            LogException result = new SimpleException(message);
            return result;
        }

        /// <summary>
        /// The code may come from the cause, but the message comes from the report alone, so a
        /// blank report message does not take the cause's text.
        /// </summary>
        public static LogException CreateWrappedError(ErrorReport report, System.Exception error)
        {
            string code = ExceptionFactory.GetErrorCode(report, error);
            string message = ExceptionFactory.GetErrorMessage(report, null);
            LogException result = new WrappedException2(code, message, error);
            return result;
        }

        /// <summary>
        /// The error argument is not used; only the report's message is kept.
        /// </summary>
        public static LogException CreateMessageOnlyError(ErrorReport report, System.Exception error)
        {
            string message = ExceptionFactory.GetErrorMessage(report, null);
            LogException result = new MessageOnlyException(message);
            return result;
        }

        public static LogException CreateErrorFromInfo(ErrorReport report)
        {
            LogException result = ExceptionFactory.CreateTypedError(report, null);
            return result;
        }

        /// <summary>
        /// Returns null when BuildErrorInfo finds nothing or the kind is not listed. Kinds 2, 8, 7
        /// and 1 attach error as the cause when one is given, while kinds 9 and 10 never do.
        /// </summary>
        public static LogException CreateTypedError(ErrorReport report, System.Exception error)
        {
            ErrorInfo info = ExceptionFactory.BuildErrorInfo(report, error);
            if (info == null)
            {
                return null;
            }
            switch (info.A)
            {
                case 2:
                    {
                        if (error == null)
                        {
                            return new PermissionException(info.a, info.c);
                        }
                        return new PermissionException(info.a, info.c, error);
                    }
                case 8:
                    {
                        if (error == null)
                        {
                            return new ColumnRequiredException(info.Y, info.a, info.c);
                        }
                        return new ColumnRequiredException(info.Y, info.a, info.c, error);
                    }
                case 7:
                    {
                        if (error == null)
                        {
                            return new ConnectionLostException(info.a, info.c);
                        }
                        return new ConnectionLostException(info.a, info.c, error);
                    }
                case 1:
                    {
                        if (error == null)
                        {
                            return new ConnectFailedException(info.a, info.c);
                        }
                        return new ConnectFailedException(info.a, info.c, error);
                    }
                case 9:
                    {
                        return new ServerErrorException(info.Y, info.a, info.c);
                    }
                case 10:
                    {
                        return new UnknownServerException(info.a, info.Y, info.c);
                    }
            }

            return null;
        }

        /// <summary>
        /// An existing LogException is returned as is and the report is ignored; anything else is
        /// wrapped with the report-first code and message and kept as the cause.
        /// </summary>
        public static LogException ToHttpTestException(System.Exception error, ErrorReport report)
        {
            if (error is LogException)
            {
                LogException existing = (LogException)error;
                return existing;
            }
            return new LogException(ExceptionFactory.GetErrorCode(report, error), ExceptionFactory.GetErrorMessage(report, error), error);
        }

        /// <summary>
        /// Each Wrap helper builds a report from the exception through ErrorReport.FromException
        /// and its builder calls, then delegates to ToHttpTestException.
        /// </summary>
        public static LogException WrapException(System.Exception error)
        {
            LogException result = ExceptionFactory.ToHttpTestException(error, ErrorReport.FromException(error).b());
            return result;
        }

        public static LogException WrapWithOption(System.Exception error, ErrorCode option)
        {
            LogException result = ExceptionFactory.ToHttpTestException(error, ErrorReport.FromException(error).c(option).f());
            return result;
        }

        public static LogException WrapWithCode(System.Exception error, int code)
        {
            LogException result = ExceptionFactory.ToHttpTestException(error, ErrorReport.FromException(error).b(code).f());
            return result;
        }

        public static LogException WrapWithOptionAndCode(System.Exception error, ErrorCode option, int code)
        {
            LogException result = ExceptionFactory.ToHttpTestException(error, ErrorReport.FromException(error).c(option).b(code).b());
            return result;
        }

        public static System.Exception ToSystemException(LogException error)
        {
            System.Exception result = new System.Exception(ExceptionFactory.GetErrorMessage(null, error), error);
            return result;
        }

        /// <summary>
        /// A NestedErrorException is extended with the report through Append instead of being
        /// wrapped.
        /// </summary>
        public static LogException ConvertException(System.Exception error, ErrorReport report)
        {
            if (error is NestedErrorException)
            {
                LogException appended = NestedErrorException.Append((NestedErrorException)error, report);
                return appended;
            }
            return new LogException(ExceptionFactory.GetErrorCode(report, error), ExceptionFactory.GetErrorMessage(report, error), error);
        }

        /// <summary>
        /// For a NestedErrorException only the context type counts, and exceptionType and search
        /// are ignored. Otherwise search delegates to StringUtil2.fx and casts its result, while a
        /// non-search call requires error itself to be an exceptionType. Example:
        /// IsNetworkException is true for a plain NetworkException, but for a nested error only
        /// when its context is a NetworkDetail.
        /// </summary>
        public static LogException FindException(System.Exception error, System.Type detailType, System.Type exceptionType, bool search)
        {
            if (error is NestedErrorException)
            {
                NestedErrorException nested = (NestedErrorException)error;
                bool matches = detailType.IsInstanceOfType(nested.GetErrorContext());
                if (matches)
                {
                    return nested;
                }
                return null;
            }
            else
            {
                if (search)
                {
                    LogException found = (LogException)StringUtil2.fx(error, exceptionType);
                    return found;
                }
                if (exceptionType.IsInstanceOfType(error))
                {
                    return (LogException)error;
                }
            }

            return null;
        }

        /// <summary>
        /// The Is helpers pass search false and the Get helpers below pass true, each with its own
        /// detail and exception type pair.
        /// </summary>
        public static bool IsDetailedException(System.Exception error)
        {
            bool result = ExceptionFactory.FindException(error, typeof(ErrorDetail.CodeDetail), typeof(DetailedException), false) != null;
            return result;
        }

        public static bool IsNetworkException(System.Exception error)
        {
            bool result = ExceptionFactory.FindException(error, typeof(ErrorDetail.NetworkDetail), typeof(NetworkException), false) != null;
            return result;
        }

        public static bool IsSimpleException(System.Exception error)
        {
            bool result = ExceptionFactory.FindException(error, typeof(ErrorDetail.EncryptionDetail), typeof(SimpleException), false) != null;
            return result;
        }

        public static bool IsWrappedException(System.Exception error)
        {
            bool result = ExceptionFactory.FindException(error, typeof(ErrorDetail.CertificateDetail), typeof(WrappedException2), false) != null;
            return result;
        }

        public static LogException GetDetailedException(System.Exception error)
        {
            LogException result = ExceptionFactory.FindException(error, typeof(ErrorDetail.CodeDetail), typeof(DetailedException), true);
            return result;
        }

        public static LogException GetFilteredException(System.Exception error)
        {
            LogException result = ExceptionFactory.FindException(error, typeof(ErrorDetail.BaseDetail), typeof(FilteredException), true);
            return result;
        }

        public static LogException GetNetworkException(System.Exception error)
        {
            LogException result = ExceptionFactory.FindException(error, typeof(ErrorDetail.NetworkDetail), typeof(NetworkException), true);
            return result;
        }

        public static LogException GetEncryptionException(System.Exception error)
        {
            LogException result = ExceptionFactory.FindException(error, typeof(ErrorDetail.ServerDetail), typeof(EncryptionException), true);
            return result;
        }

        public static LogException GetMessageOnlyException(System.Exception error)
        {
            LogException result = ExceptionFactory.FindException(error, typeof(ErrorDetail.ArgumentDetail), typeof(MessageOnlyException), true);
            return result;
        }

        /// <summary>
        /// A nested error reads ErrorCode from a CodeDetail context and a DetailedException answers
        /// through D(); anything else, including a nested error with another context, gives -1.
        /// </summary>
        public static int GetDetailCode(LogException error)
        {
            int code;
            if (error is NestedErrorException)
            {
                ErrorDetail detail = ((NestedErrorException)error).GetErrorContext();
                if (detail is ErrorDetail.CodeDetail)
                {
                    return ((ErrorDetail.CodeDetail)detail).ErrorCode;
                }
                return -1;
            }
            else
            {
                if (error is DetailedException)
                {
                    code = ((DetailedException)error).D();
                    return code;
                }
            }

            return -1;
        }

        /// <summary>
        /// Same shape as GetDetailCode, reading Subcode or U().
        /// </summary>
        public static int GetDetailSubcode(LogException error)
        {
            int subcode;
            if (error is NestedErrorException)
            {
                ErrorDetail detail = ((NestedErrorException)error).GetErrorContext();
                if (detail is ErrorDetail.CodeDetail)
                {
                    return ((ErrorDetail.CodeDetail)detail).Subcode;
                }
                return -1;
            }
            else
            {
                if (error is DetailedException)
                {
                    subcode = ((DetailedException)error).U();
                    return subcode;
                }
            }

            return -1;
        }

        /// <summary>
        /// On a nested error with a CodeDetail context the value is stored in Subcode; on a
        /// DetailedException it goes through O; other errors are left unchanged.
        /// </summary>
        public static void SetErrorCode(LogException error, int code)
        {
            if (error is NestedErrorException)
            {
                ErrorDetail detail = ((NestedErrorException)error).GetErrorContext();
                if (detail is ErrorDetail.CodeDetail)
                {
                    ErrorDetail.CodeDetail codeDetail = (ErrorDetail.CodeDetail)detail;
                    codeDetail.Subcode = code;
                }
                return;
            }
            else
            {
                if (error is DetailedException)
                {
                    ((DetailedException)error).O(code);
                }
            }
        }

        /// <summary>
        /// On a nested CodeDetail error the options are stored and -1 leaves a field alone: limit 5
        /// with offset -1 sets Subcode to 5 and keeps ErrorCode. options must be non-null on that
        /// path; a DetailedException gets options.Accept instead, and other errors are untouched.
        /// </summary>
        public static void ApplyOptions(LogException error, MatchRule options)
        {
            if (error is NestedErrorException && ((NestedErrorException)error).GetErrorContext() is ErrorDetail.CodeDetail)
            {
                ((ErrorDetail.CodeDetail)((NestedErrorException)error).GetErrorContext()).Options = options;
                if (options.GetLimit() != -1)
                {
                    ((ErrorDetail.CodeDetail)((NestedErrorException)error).GetErrorContext()).Subcode = options.GetLimit();
                }
                if (options.GetOffset() != -1)
                {
                    ((ErrorDetail.CodeDetail)((NestedErrorException)error).GetErrorContext()).ErrorCode = options.GetOffset();
                }
            }
            else
            {
                if (error is DetailedException)
                {
                    options.Accept((DetailedException)error);
                }
            }
        }

        /// <summary>
        /// A nested error whose context matches detailType loses that context and comes back as the
        /// same instance; one with another context comes back unchanged. Any other error is
        /// replaced by a new plain LogException with only category and message, so its cause and
        /// subtype are not kept.
        /// </summary>
        public static LogException CastToType(LogException error, System.Type detailType)
        {
            if (error is NestedErrorException)
            {
                NestedErrorException nested = (NestedErrorException)error;
                bool matches = detailType.IsInstanceOfType(nested.GetErrorContext());
                if (matches)
                {
                    nested.WithContext(null);
                }
                return nested;
            }
            else
            {
                return new LogException(error.GetCategory(), error.GetMessageText());
            }
        }

        public static LogException AsCodeDetail(LogException error)
        {
            LogException result = ExceptionFactory.CastToType(error, typeof(ErrorDetail.CodeDetail));
            return result;
        }

        public static LogException AsValueDetail(LogException error)
        {
            LogException result = ExceptionFactory.CastToType(error, typeof(ErrorDetail.NetworkDetail));
            return result;
        }

        /// <summary>
        /// Nested errors look up "exception.code" through FindValue; others return their category.
        /// </summary>
        public static string GetErrorCodeOf(LogException error)
        {
            if (error is NestedErrorException)
            {
                string code = ((NestedErrorException)error).FindValue("exception.code");
                return code;
            }
            return error.GetCategory();
        }
    }
}
