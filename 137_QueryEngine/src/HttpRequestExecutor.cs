/*
 * Sends an HTTP request through a ScriptRequest and handles its callbacks. A Content-Type header
 * can switch the character decoder, and body chunks are decoded into characters for the text sink.
 * Roughly the first kilobyte of raw bytes is also kept. After the send, the outcome goes to
 * responseHandler when one is set, with the raw bytes and a converted exception; otherwise a
 * failure is thrown as a CdcException type. Decoding errors raised inside data callbacks are
 * stored in lastError instead of escaping. Most listener methods here have empty bodies.
 */
using System;
namespace QueryEngine {
    internal class HttpRequestExecutor : ConnectionOptions2, ConnectionSettings, IHttpDataSink {
        protected internal ScriptRequest httpClient;
        protected internal HttpRequest config;
        protected internal ITextBufferWriter sink;
        protected internal ResponseHandler responseHandler;
        private ChunkWriter decoder;
        private string writerOption;
        /// <summary>
        /// Passes a null writer option, which is also used for any decoder built later in
        /// ReadHeader.
        /// </summary>
        public HttpRequestExecutor(HttpRequest request, ITextBufferWriter output) : this(request, output, (string)null) {
        }
        protected internal System.Exception lastError = null;
        protected internal ByteBuffer2 responseBuffer = new ByteBuffer2();
        /// <summary>
        /// Buffering stops once the buffer holds 1024 bytes or more, but the chunk that crosses the
        /// limit is appended whole. For example, with 1000 bytes held, a 500-byte chunk is stored,
        /// giving 1500 bytes, and every later chunk is skipped.
        /// </summary>
        private int maxBufferedBytes = 1024;
        public HttpRequestExecutor(HttpRequest request, ITextBufferWriter output, string option) {
            sink = output;
            config = request;
            httpClient = new ScriptRequest(request);
            httpClient.F(this);
            writerOption = option;
            // This decoder stays in use unless a later Content-Type header names a charset that
            // ReadHeader can build a decoder for.
            decoder = new ChunkWriter(4096, request.B(), writerOption, this);
        }
        public void Post() {
            SendRequest("POST");
        }
        /// <summary>
        /// A send failure is handled right away and ends the call. Otherwise lastError is handled
        /// after cleanup, so decoding errors that arose in callbacks still surface, or reach the
        /// handler.
        /// </summary>
        public void SendRequest(string method) {
            try {
                try {
                    httpClient.x(method);
                } catch (System.Exception error) {
                    HandleResult(error);
                    return;
                }
            } finally {
                httpClient.T();
            }
            HandleResult(lastError);
        }
        /// <summary>
        /// With a handler set, an error is passed to it instead of thrown, and a null error is
        /// passed on success. Without a handler, success does nothing and a failure is converted
        /// and thrown.
        /// </summary>
        private void HandleResult(System.Exception error) {
            if (responseHandler != null) {
                responseHandler.C(httpClient.j(), responseBuffer.ToArray(), error == null ? null : ToProviderException(error));
            } else if (error != null) {
                throw ToProviderException(error);
            }
        }
        /// <summary>
        /// A FilterClause is returned as it is. AuthException and KeyNotFoundError are thrown from
        /// here rather than returned, so they escape even when responseHandler is set. Any
        /// non-CdcException is wrapped in WrappedException, using the StringUtil.jE text, or
        /// StringUtil.jp when that text is empty.
        /// </summary>
        private CdcException ToProviderException(System.Exception error) {
            CdcException result;
            if (error is FilterClause) {
                result = (FilterClause)error;
            } else {
                if (error is AuthException) {
                    throw (AuthException)error;
                }
                if (error is KeyNotFoundError) {
                    throw (KeyNotFoundError)error;
                }
                if (error is CdcException) {
                    string message = StringUtil.jE(error);
                    // The reset check runs first, so a message containing both phrases becomes a
                    // FilterClause rather than an AuthException with code "401".
                    if (StringUtil.k(message, "Connection reset", true)) {
                        result = new FilterClause("", message);
                    } else if (StringUtil.k(message, "HTTP protocol error. 401", true)) {
                        result = new AuthException("401", StringUtil.jE(error));
                    } else {
                        result = (CdcException)error;
                    }
                } else {
                    result = new WrappedException(!StringUtil.wF(StringUtil.jE(error)) ? StringUtil.jE(error) : StringUtil.jp(error));
                }
            }
            return result;
        }
        public void SetPayload(string payload) {
            httpClient.j(payload);
        }
        public void lK(int a, string b) {
        }
        public void Ef(string a, int b, string d) {
        }
        public void lc(int a, string b) {
        }
        public void tl(int a) {
        }
        public void lf(int a, string b) {
        }
        public virtual void ReadHeader(string name, string value) {
            if (StringUtil.Ay(name, "Content-Type")) {
                if (responseHandler != null) {
                    responseHandler.C(value);
                }
                string lowerValue = value.ToLower();
                if (lowerValue.Contains("charset")) {
                    // The offset of 8 is the length of "charset=". It is measured in the
                    // lower-cased copy but applied to the original value, so the charset keeps its
                    // original case.
                    string charset = LikeMatcher.F(value, lowerValue.IndexOf("charset") + 8);
                    if (charset.Contains(";")) {
                        charset = LikeMatcher.R(charset, 0, charset.IndexOf(";"));
                    }
                    // The name "windows-31j" is swapped for "shift_jis" before the decoder is
                    // built.
                    if (StringUtil.Ay(charset, "windows-31j")) {
                        charset = "shift_jis";
                    }
                    // If no decoder can be built for the named charset, the exception is swallowed
                    // and the previous decoder stays in use.
                    try {
                        decoder = new ChunkWriter(4096, charset, writerOption, this);
                    } catch (System.Exception) {
                    }
                }
            }
        }
        public void Em(int a, string b, string d) {
        }
        public void lX(string a, bool[] b) {
        }
        public void s(string a, string b, string d, string f, string g, bool h) {
        }
        public void EX(string a, int b, string d) {
        }
        /// <summary>
        /// Only kind 1 is handled; all other kinds are ignored.
        /// </summary>
        public void OnDataReceived(int kind, long offset, int length, byte[] data) {
            if (kind == 1) {
                try {
                    if (responseBuffer.Length() < maxBufferedBytes) {
                        responseBuffer.Append(data);
                    }
                    // After the first error, chunks are still buffered but no longer decoded, so
                    // sink output stops at that point. SendRequest passes the stored error to
                    // HandleResult once the client is closed.
                    if (lastError == null) {
                        decoder.O(data, 0, data.Length);
                    }
                } catch (System.Exception error) {
                    lastError = error;
                }
            }
        }
        public void ti(int a) {
        }
        public void ty(string a) {
        }
        public void v(byte[] a, string b, string d, string f, bool[] g) {
        }
        /// <summary>
        /// With a null sink, decoded characters are dropped.
        /// </summary>
        public virtual void OnCharsReceived(char[] buffer, int offset, int count) {
            if (sink != null) {
                sink.WriteRange(buffer, offset, count);
            }
        }
    }
}
