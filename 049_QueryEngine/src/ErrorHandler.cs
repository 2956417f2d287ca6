/*
 * Turns an exception, a message and an HTTP status into a ParseErrorInfo, which is thrown when the
 * text matches a known connection failure or any fragment the caller supplies. ResolveMessage
 * picks the text first, falling back to the status text or to StringUtil.vb(error). ThrowIfFatal
 * then tests that text against a fixed chain of patterns, then the 504 status, then a set of
 * ConnectionRefusedException codes, and last against fatalMessages. When nothing matches, it
 * returns normally.
 */
using System;
using System.Security;

namespace QueryEngine
{
    internal class ErrorHandler
    {
        /// <summary>
        /// message is kept unless an error is given and StringUtil.yv(message) holds. For a
        /// ConnectionRefusedException whose W() is 301, statusText is used when StringUtil.Qn does
        /// not match it with OK. Every other case takes StringUtil.vb(error).
        /// </summary>
        public static string ResolveMessage(System.Exception error, string message, string statusText)
        {
            string result = message;
            if (error != null && StringUtil.yv(result))
            {
                if (error is ConnectionRefusedException && ((ConnectionRefusedException)error).W() == 301)
                {
                    if (!StringUtil.Qn(statusText, "OK"))
                    {
                        result = statusText;
                    }
                    else
                    {
                        result = StringUtil.vb(error);
                    }
                }
                else
                {
                    result = StringUtil.vb(error);
                }
            }
            string resolved = result;
            return resolved;
        }

        /// <summary>
        /// The checks run in order and the first hit throws. So a text starting with Timeout throws
        /// its own message even when status is 504. Each pattern case throws status as a string,
        /// with the text, or with statusText when StringUtil.yv(text) holds.
        /// </summary>
        public static void ThrowIfFatal(System.Exception error, string message, int status, string statusText, bool checkConnection, string[] fatalMessages)
        {
            string text = ResolveMessage(error, message, statusText);
            if (checkConnection)
            {
                if (text.Contains("Action impossible while not connected."))
                {
                    throw new ParseErrorInfo(status + "", !StringUtil.yv(text) ? text : statusText);
                }
                else if (text.StartsWith("Timeout"))
                {
                    throw new ParseErrorInfo(status + "", !StringUtil.yv(text) ? text : statusText);
                }
                else if (text.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond"))
                {
                    throw new ParseErrorInfo(status + "", !StringUtil.yv(text) ? text : statusText);
                }
                else if (text.Contains("Connection failed: An existing connection was forcibly closed") || text.StartsWith("Connection failed: Connection reset by peer"))
                {
                    throw new ParseErrorInfo(status + "", !StringUtil.yv(text) ? text : statusText);
                }
                else if (text.Contains("Remote host disconnected during SSL negotiation"))
                {
                    throw new ParseErrorInfo(status + "", !StringUtil.yv(text) ? text : statusText);
                }
                else if (text.StartsWith("Connection Closed") || text.StartsWith("Connection closed"))
                {
                    throw new ParseErrorInfo(status + "", !StringUtil.yv(text) ? text : statusText);
                }
                else if (text.Contains("An established connection was aborted by the software in your host machine"))
                {
                    throw new ParseErrorInfo(status + "", !StringUtil.yv(text) ? text : statusText);
                }
                else if (status == 504)
                {
                    // The 504 message starts with the fixed prefix, and the resolved text is
                    // passed on only when StringUtil.yv(text) is false.
                    TextBuilder builder = new TextBuilder();
                    builder.NV("HTTP protocol error. 504 GATEWAY_TIMEOUT. ");
                    if (!StringUtil.yv(text))
                    {
                        builder.NV(text);
                    }
                    throw new ParseErrorInfo(status + "", builder.ToString());
                }
                else if (error != null && error is ConnectionRefusedException)
                {
                    ConnectionRefusedException refused = (ConnectionRefusedException) error;
                    // Only these W() codes throw here. Any other refused code falls through to the
                    // fatalMessages check.
                    if (refused.W() == 276 || refused.W() == 163 || refused.W() == 164 || refused.W() == 165 || refused.W() == 10035 || refused.W() == 10052 || refused.W() == 10054 || refused.W() == 10060 || refused.W() == 32000)
                    {
                        // The detail falls back first to statusText, unless Qn matches it with OK,
                        // and then to StringUtil.vb(error).
                        string detail = text;
                        if (StringUtil.yv(detail) && !StringUtil.Qn(statusText, "OK"))
                        {
                            detail = statusText;
                        }

                        if (StringUtil.yv(detail))
                        {
                            detail = StringUtil.vb(error);
                        }

                        throw new ParseErrorInfo(status + "", detail);
                    }
                }
            }
            // Runs whether or not checkConnection is set. The first fragment found anywhere in the
            // text throws, and a null array skips this check.
            if (fatalMessages != null)
            {
                foreach (string fatal in fatalMessages)
                {
                    if (text.Contains(fatal))
                    {
                        throw new ParseErrorInfo(status + "", text);
                    }
                }
            }
        }
    }
}
