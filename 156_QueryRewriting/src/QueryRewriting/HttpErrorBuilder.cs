/*
 * Turns a failed HTTP request (exception, url, status code and optional messages) into a
 * LogException with a mapped error code. Callers set options through the chainable With methods
 * and then call ThrowMappedError. That method throws when the status checks or a configured
 * pattern match, and returns normally otherwise. The static helpers classify exceptions and status
 * codes, and ResponseProcessor also uses MapStatusCode.
 */
namespace QueryRewriting
{
    using System;
	using EvdeFen.Sql;

    internal class HttpErrorBuilder
    {
        private Exception exception;

        private string message;

        private string url;

        private int statusCode;

        private string fallbackMessage;

        private bool checkStatus;

        private string[] errorPatterns;

        /// <summary>
        /// Used by the next CreateError call in place of the default record, then cleared.
        /// </summary>
        private ErrorRecord.ErrorRecordBuilder errorRecord = null;

        public HttpErrorBuilder(Exception exception, string url, int statusCode)
        {
            this.exception = exception;
            this.url = url;
            this.statusCode = statusCode;
        }

        public HttpErrorBuilder WithMessage(string message)
        {
            this.message = message;
            HttpErrorBuilder builder = this;
            return builder;
        }

        public HttpErrorBuilder WithFallbackMessage(string message)
        {
            this.fallbackMessage = message;
            HttpErrorBuilder builder = this;
            return builder;
        }

        public HttpErrorBuilder WithStatusCheck(bool enabled)
        {
            this.checkStatus = enabled;
            HttpErrorBuilder builder = this;
            return builder;
        }

        public HttpErrorBuilder WithErrorPatterns(string[] patterns)
        {
            this.errorPatterns = patterns;
            HttpErrorBuilder builder = this;
            return builder;
        }

        public HttpErrorBuilder WithErrorRecord(ErrorRecord.ErrorRecordBuilder record)
        {
            this.errorRecord = record;
            HttpErrorBuilder builder = this;
            return builder;
        }

        /// <summary>
        /// An explicit message wins. Otherwise, when an exception is present, a
        /// WrappedResolverException whose I() is 301 yields the exception text for a 2xx status and
        /// the fallback message for any other status. Every other exception yields its own text.
        /// Example: I() of 301 with status 503 returns fallbackMessage.
        /// </summary>
        public string ResolveMessage()
        {
            string result = this.message;
            if (this.exception != null && StringUtil2.CZ(result))
            {
                if (this.exception is WrappedResolverException && ((WrappedResolverException) this.exception).I() == 301)
                {
                    if (this.statusCode >= 200 && this.statusCode <= 299)
                    {
                        result = StringUtil2.xq(this.exception);
                    }
                    else
                    {
                        result = this.fallbackMessage;
                    }
                }
                else
                {
                    result = StringUtil2.xq(this.exception);
                }
            }

            string resolved = result;
            return resolved;
        }

        /// <summary>
        /// True for a WrappedResolverException whose I() is 11001, or for any exception whose
        /// message contains one of the two phrases below.
        /// </summary>
        public static bool IsUnknownHostError(Exception error)
        {
            if (error != null)
            {
                if (error is WrappedResolverException && ((WrappedResolverException) error).I() == 11001)
                {
                    bool isResolverError = true;
                    return isResolverError;
                }

                string text = error.Message;
                if (text.Contains("System error: UnknownHostException"))
                {
                    bool isUnknownHost = true;
                    return isUnknownHost;
                }

                if (text.Contains("No such host is known"))
                {
                    bool isNoSuchHost = true;
                    return isNoSuchHost;
                }
            }

            bool result = false;
            return result;
        }

        /// <summary>
        /// Retryable means I() is one of the three codes IsTimeoutCode accepts; null is never
        /// retryable.
        /// </summary>
        public static bool IsRetryableError(WrappedResolverException error)
        {
            if (error != null)
            {
                int code = error.I();
                bool isTimeout = HttpErrorBuilder.IsTimeoutCode(code);
                bool result = isTimeout;
                return result;
            }

            bool none = false;
            return none;
        }

        private static bool IsTimeoutCode(int code)
        {
            switch (code)
            {
                case 201:
                case 10060:
                case 10052:
                return true;
            }

            return false;
        }

        /// <summary>
        /// Specific statuses are tested before the ranges, so 404 keeps its own code instead of the
        /// general 4xx one. Example: 403 gives 262146, 503 gives 262149, and 302 falls through to
        /// defaultCode.
        /// </summary>
        public static int MapStatusCode(int statusCode, int defaultCode)
        {
            if (statusCode == 401)
            {
                int unauthorized = 262147;
                return unauthorized;
            }

            if (statusCode == 429)
            {
                int tooManyRequests = 262148;
                return tooManyRequests;
            }

            if (statusCode == 404)
            {
                int notFound = 262150;
                return notFound;
            }

            if (statusCode >= 400 && statusCode <= 499)
            {
                int clientError = 262146;
                return clientError;
            }

            if (statusCode >= 500 && statusCode <= 599)
            {
                int serverError = 262149;
                return serverError;
            }

            int result = defaultCode;
            return result;
        }

        /// <summary>
        /// Returns the host, or host:port when UriInfo reports a port other than -1. An empty url
        /// or any parse failure yields null.
        /// </summary>
        public static string FormatHostPort(string url)
        {
            if (!StringUtil2.CZ(url))
            {
                try
                {
                    UriInfo uri = new UriInfo(url);
                    string hostPort = uri.GetHost();
                    if (uri.GetPort() != - 1)
                    {
                        hostPort = hostPort + ":" + uri.GetPort();
                    }

                    string result = hostPort;
                    return result;
                }
                catch (Exception)
                {
                }
            }

            string none = null;
            return none;
        }

        /// <summary>
        /// Uses and clears a record preset through WithErrorRecord. Otherwise it builds one with
        /// the status code stored under both http.status_code and exception.code, and adds the url
        /// through WithPropertyIfValid. The code and text are set last, so they override anything
        /// on a preset record.
        /// </summary>
        private LogException CreateError(int code, string text)
        {
            ErrorRecord.ErrorRecordBuilder builder = this.errorRecord;
            this.errorRecord = null;
            if (builder == null)
            {
                builder = new ErrorRecord.ErrorRecordBuilder().WithSource(ErrorCode.None).WithProperty("http.status_code", string.Concat(this.statusCode)).WithProperty("exception.code", string.Concat(this.statusCode)).WithPropertyIfValid("http.url", this.url);
            }

            builder.WithCode(code).WithMessage(text);
            LogException error = ExceptionConverter.CreateDriverExceptionFrom(builder.BuildRecord(), this.exception);
            return error;
        }

        public void ThrowMappedError()
        {
            // The ?? "" guards keep resolved and text non-null for the Contains and StartsWith
            // tests below.
            string resolved = this.ResolveMessage() ?? "";
            string text = (!StringUtil2.CZ(resolved) ? resolved : this.fallbackMessage) ?? "";
            string hostPort = HttpErrorBuilder.FormatHostPort(this.url);
            int code = HttpErrorBuilder.MapStatusCode(this.statusCode, 0);
            // The host prefix is added only when a host is known and the text does not already
            // name it.
            if (!(StringUtil2.CZ(hostPort) || text.Contains(hostPort)))
            {
                text = "Unable to connect to " + hostPort + ". " + text;
            }

            // These tests run in a fixed order and the first match throws. Most test resolved, the
            // unprefixed message. The SSL and aborted-connection checks test text instead, which
            // may carry the fallback and the host prefix.
            if (this.checkStatus)
            {
                if (resolved.Contains("Action impossible while not connected."))
                {
                    throw this.CreateError(code, text);
                }

                // Timeout-style messages use 262145 instead of the status-based code.
                if (resolved.StartsWith("Timeout"))
                {
                    throw this.CreateError(262145, text);
                }

                if (resolved.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond"))
                {
                    throw this.CreateError(262145, text);
                }

                if (resolved.Contains("Connection failed: An existing connection was forcibly closed") || resolved.StartsWith("Connection failed: Connection reset by peer"))
                {
                    throw this.CreateError(code, text);
                }

                if (text.Contains("Remote host disconnected during SSL negotiation"))
                {
                    throw this.CreateError(code, text);
                }

                if (resolved.StartsWith("Connection Closed") || resolved.StartsWith("Connection closed"))
                {
                    throw this.CreateError(code, text);
                }

                if (text.Contains("An established connection was aborted by the software in your host machine"))
                {
                    throw this.CreateError(code, text);
                }

                // A 504 builds its own message from resolved, without the host prefix, and always
                // uses 262149.
                if (this.statusCode == 504)
                {
                    TextBuilder builder = new TextBuilder();
                    builder.Md("HTTP protocol error. 504 GATEWAY_TIMEOUT. ");
                    if (!StringUtil2.CZ(resolved))
                    {
                        builder.Md(resolved);
                    }

                    throw this.CreateError(262149, builder.ToString());
                }

                // Hands off to socket-code handling, which may return without throwing.
                if (this.exception is WrappedResolverException)
                {
                    this.ThrowSocketError((WrappedResolverException) this.exception, resolved, hostPort);
                }
            }

            // Pattern checks run even when the status check is off; a pattern found in resolved
            // throws with the status-based code.
            if (this.errorPatterns != null)
            {
                string[] patterns = this.errorPatterns;
                foreach (string pattern in patterns)
                {
                    if (resolved.Contains(pattern))
                    {
                        throw this.CreateError(code, text);
                    }
                }
            }
        }

        /// <summary>
        /// Throws only for recognized codes: the timeout codes get 262145, 276 gets 0, and the
        /// listed group gets the status-based code. Any other code returns, so ThrowMappedError
        /// goes on to the patterns.
        /// </summary>
        private void ThrowSocketError(WrappedResolverException error, string message, string hostPort)
        {
            bool matched = false;
            int code = 0;
            int errorCode = error.I();
            if (HttpErrorBuilder.IsTimeoutCode(errorCode))
            {
                code = 262145;
                matched = true;
            }
            else
            {
                if (errorCode == 276)
                {
                    matched = true;
                }
                else if (errorCode == 163 || errorCode == 164 || errorCode == 165 || errorCode == 32000 || errorCode == 10054 || errorCode == 10035)
                {
                    code = HttpErrorBuilder.MapStatusCode(this.statusCode, 0);
                    matched = true;
                }
            }

            if (!matched)
            {
                return;
            }

            string text = message;
            // The fallback replaces an empty message unless StringUtil2.uQ(fallbackMessage, "OK")
            // is true. If the text is still empty, the exception text is used.
            if (StringUtil2.CZ(text) && !StringUtil2.uQ(this.fallbackMessage, "OK"))
            {
                text = this.fallbackMessage;
            }

            if (StringUtil2.CZ(text))
            {
                text = StringUtil2.xq(this.exception);
            }

            // Unlike ThrowMappedError, this adds the host prefix without checking whether the text
            // already contains it.
            if (!StringUtil2.CZ(hostPort))
            {
                text = "Unable to connect to " + hostPort + ". " + text;
            }

            throw this.CreateError(code, text);
        }
    }
}
