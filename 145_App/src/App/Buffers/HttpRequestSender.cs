namespace App.Buffers {
    using System;

    /// <summary>
    /// Make an HTTP request using the specified method and handle the response
    /// </summary>
    internal class HttpRequestSender : HttpTransportBase, IDataHandler, IResponseHandler {
        /// <summary>
        /// Object holding the http headers
        /// </summary>
        protected internal na Transport;

        /// <summary>
        /// Connection for making the request
        /// </summary>
        protected internal IHttpUrl Connection;

        /// <summary>
        /// result receiving response (data, error or exception)
        /// </summary>
        protected internal IResponseWriter Sink;

        /// <summary>
        /// Response listener to process the http response handling
        /// </summary>
        protected internal nCQ Listener;
        /// <summary>
        /// Decoder converting the response bytes into text
        /// </summary>
        private an decoder;
        /// <summary>
        /// Override text encoding for the body of the response
        /// </summary>
        private string overrideEncoding;
        internal static byte[] Buffer;

        /// <summary>
        /// Create a new request for the specified connection and response handler with the default return type.
        /// </summary>
        /// <param name="connection">the connection to use</param>
        /// <param name="sink">the handler, as an IResponseWriter</param>
        public HttpRequestSender(IHttpUrl connection, IResponseWriter sink) : 
                this(connection, sink, (string)null) {
        }
        /// <summary>
        /// Exception captured receiving data
        /// </summary>
        protected internal System.Exception Failure = null;
        /// <summary>
        /// Buffer for the response data
        /// </summary>
        protected internal PR ReadBuffer = new PR();
        /// <summary>
        /// Maximum size of data to hold in memory for the response
        /// </summary>
        private int maxBufferedBytes = 1024;

        /// <summary>
        /// Create a new request for the connection.
        /// </summary>
        /// <param name="connection">the connection to use</param>
        /// <param name="sink">the handler, as an IResponseWriter</param>
        /// <param name="encoding">text encoding (e.g. UTF-8)</param>
        public HttpRequestSender(IHttpUrl connection, IResponseWriter sink, string encoding) {
            Sink = sink;
            this.Connection = connection;
            this.Transport = new na(connection);
            // This object registers itself with the transport so that header and data callbacks
            // reach it.
            this.Transport.m(this);
            overrideEncoding = encoding;
            // The decoder starts with the connection's charset and may be replaced when a
            // Content-Type header names another one.
            decoder = new an(4096, connection.n(), overrideEncoding, (IResponseHandler)this);
        }

        /// <summary>
        /// Issue a GET request.
        /// </summary>
        public void Get() {
            Send("GET");
        }

        /// <summary>
        /// Issues a POST request.
        /// </summary>
        public void Post() {
            Send("POST");
        }

        /// <summary>
        /// Issues a DELETE request.
        /// </summary>
        public void Delete() {
            Send("DELETE");
        }

        /// <summary>
        /// Issue a HTTP PATCH request.
        /// </summary>
        public void Patch() {
            Send("PATCH");
        }

        /// <summary>
        /// Issue a request with the given HTTP method.
        /// </summary>
        public virtual void Send(string method) {
            try {
                // A transport exception goes to the listener, or is thrown, before the transport
                // is cleaned up in finally.
                this.Transport.F(method);
            } catch (System.Exception error) {
                NotifyListener(error);
                return;
            } finally {
                this.Transport.P();
            }
            // This runs only when the transport did not throw. With no failure it is still
            // called with null to deliver the status
            // and buffered body.
            NotifyListener(Failure);
        }

        /// <summary>
        /// Invoke the response handler for the result of issuing the request, or throw an exception if there is no handler.
        /// </summary>
        /// <param name="error">the exception or null if there is no exception</param>
        private void NotifyListener(System.Exception error) {
            if (Listener != null) {
                Listener.HandleError(this.Transport.B(), ReadBuffer.L(),
                    (error == null) ? null : ToKnownException(error));
            } else if (error != null) {
                // Without a listener, only errors throw; a successful call with no listener does
                // nothing.
                throw ToKnownException(error);
            }
        }

        /// <summary>
        /// Convert a request exception to a known exception.
        /// </summary>
        /// <param name="error">the exception</param>
        private ConfigurationException ToKnownException(System.Exception error) {
            string message;
            if (error is PS) {
                // Ru and YnG are thrown from here rather than returned, so they pass through
                // unchanged.
                return (PS)error;
            } else if (error is Ru) {
                throw (Ru)error;
            } else if (error is YnG) {
                throw (YnG)error;
            } else if (error is ConfigurationException) {
                message = StringHelper.As(error);
                // Connection-reset messages are mapped to PS, and HTTP 401 messages to Ru with
                // code "401".
                if (StringHelper.bJ(message, "Connection reset", true)) {
                    return (new PS("", message));
                } else if (StringHelper.bJ(message, "HTTP protocol error. 401", true)) {
                    return (new Ru("401", StringHelper.As(error)));
                } else {
                    return ((ConfigurationException)error);
                }
            } else {
				// When the exception message is empty, the Af form of the exception is used as the
				// message.
				return (new DataProviderException(!StringHelper.Uh(StringHelper.As(error))?StringHelper.As(error):StringHelper.Af(error)));
            }
        }

        /// <inherits/>
        public void SetBody(string body) {
            this.Transport.o(body);
        }

        /// <inherits/>
        public void SetListener(nCQ listener) {
            Listener = listener;
        }

        /// <inherits/>
        public void OnInfo(int code, string message) {
            // no-op
        }

        /// <inherits/>
        public void OnMessage(string message, int code, string detail) {
            // no-op
        }

        /// <inherits/>
        public void OnError(int code, string message) {
            // no-op
        }

        /// <inherits/>
        public void OnStatus(int status) {
            // no-op
        }

        /// <inherits/>
        public void OnTrace(int level, string message) {
            // no-op
        }

        /// <inherits/>
        public virtual void OnHeader(string name, string value) {
            if (StringHelper.si(name, "Content-Type")) {
                if (Listener != null) {
                    // The raw Content-Type value is passed on as a warning.
                    Listener.OnWarning(value);
                }
                // The response media type might have a different charset encoding
                if (value.ToLower().Contains("charset")) {
                    // Skip "charset=", which is 8 characters, to get the value, e.g. "text/json;
                    // charset=utf-8" gives "utf-8".
                    string charset = global::StringHelper.B(value, (value.ToLower().IndexOf("charset") + 8));
                    if (charset.Contains(";")) {
                        // Cut off any parameters after the charset value.
                        charset = global::StringHelper.K(charset, 0, charset.IndexOf(";"));
                    }
                    if (StringHelper.si(charset, "windows-31j")) {
                        // windows-31j is mapped to shift_jis before the decoder is built.
                        charset = "shift_jis";
                    }
                    try {
                        // make upstream converter
                        decoder = new an(4096, charset, overrideEncoding, (IResponseHandler)this);
                    } catch (System.Exception) {
                    }
                }
            }
        }

        /// <inherits/>
        public void OnEvent(int code, string name, string value) {
            // no-op 
        }

        /// <inherits/>
        public virtual void OnNullFlags(string name, bool[] flags) {
            // no-op
        }

        /// <inherits/>
        public void OnSection(string name, string type, string schema, string catalog, string label, bool flag) {
            // no-op
        }

        /// <inherits/>
        public virtual void OnWarning(string message, int code, string detail) {
            // no-op
        }

        /// <inherits/>
        public virtual void OnData(int kind, long position, int count, byte[] data) {
            if (1 == kind) {
                try {
                    // The size check happens before appending, so the buffer can go past
                    // maxBufferedBytes by one chunk.
                    if (ReadBuffer.v() < maxBufferedBytes) {
                        ReadBuffer.L(data);
                    }
                    // Once decoding has failed, later chunks are still buffered but no longer
                    // decoded.
                    if (Failure == null) {
                        decoder.F(data, 0, data.Length);
                    }
                } catch (System.Exception error) {
                    Failure = error;
                }
            }
        }

        /// <inherits/>
        public void OnClose(int code) {
            // no-op
        }

        /// <inherits/>
        public void OnName(string name) {
            // no-op
        }

        /// <inherits/>
        public void OnRecord(byte[] data, string name, string type, string format, bool[] flags) {
            // no-op
        }

        /// <inherits/>
        public virtual void OnChars(char[] chars, int offset, int count) {
            if (Sink != null) {
                Sink.O(chars, offset, count);
            }
        }
    }
}
