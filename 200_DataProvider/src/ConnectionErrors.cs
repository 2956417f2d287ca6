/*
 * Turns a connection failure into one message and throws ParseErrorDetails when that message or
 * the error shows a known connection failure. ResolveMessage picks the text: the caller's message,
 * the fallback, or the text StringUtil.xB gives for the error. GetHostAndPort adds the endpoint.
 * ValidateConnection runs its checks in a fixed order, and the first match throws. If nothing
 * matches it returns normally. The fatalMessages patterns are checked whether or not
 * checkConnection is set.
 */
using System;
using System.Security;

namespace DataProvider
{
    /// <exclude />
    internal class ConnectionErrors
    {
        /// <exclude />
        public static string ResolveMessage(System.Exception error, string message, string fallback, int statusCode)
        {
            // The caller's message is kept unless an error is present and StringUtil.vO holds for
            // it, so a null error returns message as it is, even when it is null.
            string result = message;
            if (error != null)
            {
                if (StringUtil.vO(result))
                {
                    // The type test comes before the cast, so the cast cannot throw. For q() 301,
                    // a 2xx status uses the fallback instead of the error text: status 204 gives
                    // fallback, while 500 gives StringUtil.xB(error).
                    if (error is AbortException && ((AbortException)error).q() == 301)
                    {
                        if (statusCode >= 200 && statusCode <= 299)
                        {
                            result = fallback;
                        }
                        else
                        {
                            result = StringUtil.xB(error);
                        }
                    }
                    else
                    {
                        result = StringUtil.xB(error);
                    }
                }
            }

            string resolved = result;
            return resolved;
        }

        /// <exclude />
        public static string GetHostAndPort(string url)
        {
            // Any parse failure returns null instead of throwing, so callers treat null as having
            // no endpoint to report.
            if (StringUtil.vO(url))
            {
                return null;
            }

            try
            {
                UrlParts parts = new UrlParts(url);
                string host = parts.GetHost();
                // A port of -1 is left out: host "db" with port 5432 gives "db:5432", while port
                // -1 gives "db".
                if (parts.GetPort() != -1)
                {
                    host += ":" + parts.GetPort();
                }

                return host;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <exclude />
        public static void ValidateConnection(System.Exception error, string message, string url, int statusCode, string statusText, bool checkConnection, string[] fatalMessages)
        {
            // The ?? means resolved is never null afterwards, so the Contains and StartsWith calls
            // below cannot throw on it. statusText is passed as the fallback.
            string resolved = ResolveMessage(error, message, statusText, statusCode) ?? "";
            string text = (resolved != null && !StringUtil.vO(resolved) ? resolved : statusText) ?? "";
            string hostAndPort = GetHostAndPort(url);
            if (!StringUtil.vO(hostAndPort))
            {
                // The prefix is added only when text does not already name the endpoint, so it is
                // never doubled. For example, "db:5432" with "Timeout" becomes "Unable to connect
                // to db:5432. Timeout".
                if (!text.Contains(hostAndPort))
                {
                    text = "Unable to connect to " + hostAndPort + ". " + text;
                }
            }

            if (checkConnection)
            {
                // These checks read resolved, which is empty when both error and message are null.
                if (resolved.Contains("Action impossible while not connected."))
                {
                    throw new ParseErrorDetails(statusCode.ToString(), text);
                }

                if (resolved.StartsWith("Timeout"))
                {
                    throw new ParseErrorDetails(statusCode.ToString(), text);
                }

                if (resolved.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond"))
                {
                    throw new ParseErrorDetails(statusCode.ToString(), text);
                }

                if (resolved.Contains("Connection failed: An existing connection was forcibly closed") || resolved.StartsWith("Connection failed: Connection reset by peer"))
                {
                    throw new ParseErrorDetails(statusCode.ToString(), text);
                }

                // This check and the one at 112 test text rather than resolved, so they also match
                // a phrase that came from statusText.
                if (text.Contains("Remote host disconnected during SSL negotiation"))
                {
                    throw new ParseErrorDetails(statusCode.ToString(), text);
                }

                if (resolved.StartsWith("Connection Closed") || resolved.StartsWith("Connection closed"))
                {
                    throw new ParseErrorDetails(statusCode.ToString(), text);
                }

                if (text.Contains("An established connection was aborted by the software in your host machine"))
                {
                    throw new ParseErrorDetails(statusCode.ToString(), text);
                }

                // A 504 message is built only from resolved, without the endpoint prefix or
                // statusText.
                if (statusCode == 504)
                {
                    SqlBuilder builder = new SqlBuilder();
                    builder.NM("HTTP protocol error. 504 GATEWAY_TIMEOUT. ");
                    if (!StringUtil.vO(resolved))
                    {
                        builder.NM(resolved);
                    }

                    throw new ParseErrorDetails(statusCode.ToString(), builder.ToString());
                }

                if (error != null && error is AbortException)
                {
                    AbortException aborted = (AbortException)error;
                    // For these codes the detail falls back in order: resolved, then statusText
                    // unless StringUtil.tA holds for it and "OK", then StringUtil.xB(error).
                    if (aborted.q() == 276 || aborted.q() == 163 || aborted.q() == 164 || aborted.q() == 165 || aborted.q() == 10035 || aborted.q() == 10052 || aborted.q() == 10054 || aborted.q() == 10060 || aborted.q() == 32000)
                    {
                        string detail = resolved;
                        if (StringUtil.vO(detail) && !StringUtil.tA(statusText, "OK"))
                        {
                            detail = statusText;
                        }

                        if (StringUtil.vO(detail))
                        {
                            detail = StringUtil.xB(error);
                        }

                        // Unlike the prefix for text, this one is added without checking whether
                        // detail already names the endpoint.
                        if (!StringUtil.vO(hostAndPort))
                        {
                            detail = "Unable to connect to " + hostAndPort + ". " + detail;
                        }

                        throw new ParseErrorDetails(statusCode.ToString(), detail);
                    }
                }
            }

            // The patterns are matched against resolved, and the exception carries text. An empty
            // pattern matches any message, because Contains("") is true.
            if (fatalMessages != null)
            {
                string[] patterns = fatalMessages;
                for (int index = 0; index < patterns.Length; index++)
                {
                    string pattern = patterns[index];
                    if (resolved.Contains(pattern))
                    {
                        throw new ParseErrorDetails(statusCode.ToString(), text);
                    }
                }
            }
        }
    }
}
