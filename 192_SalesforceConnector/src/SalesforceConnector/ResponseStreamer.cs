/*
 * Sends one HTTP request through an HttpCall and streams the response body. Raw data chunks are
 * decoded by a stream writer that targets this object, and the decoded characters are passed to
 * the content sink. Errors raised while handling data are held in pendingException and reported
 * when the request completes. They go either to a result writer or out as a thrown
 * SoapFaultException produced by WrapException. A Content-Type header with a charset replaces the
 * decoder, so later chunks use that encoding.
 */
using System;

namespace SalesforceConnector
{
	// Sends an HTTP request and streams the response body to a content sink.
	internal class ResponseStreamer : ResponseReaderBase, IHttpResponseListener, IBatchFileSource
	{
		protected internal HttpCall exchange;
		protected internal HttpRequestBuilder request;
		protected internal IResponseSource contentSink;
		protected internal ResultWriter resultWriter;
		private IStreamWriter streamWriter;
		private string replacement;
		protected internal Exception pendingException = null;
		protected internal ByteBuffer2 responseBuffer = new ByteBuffer2();
		/// <summary>
		/// Limit on bytes kept in responseBuffer. Whole chunks are appended while the buffer is
		/// below it, so the buffer can overshoot by up to one chunk.
		/// </summary>
		private int maxBufferedBytes = 1024;

		public ResponseStreamer(HttpRequestBuilder request, IResponseSource contentSink) : this(request, contentSink, (string)null)
		{
		}

		public ResponseStreamer(HttpRequestBuilder request, IResponseSource contentSink, string replacement)
		{
			this.contentSink = contentSink;
			this.request = request;
			exchange = new HttpCall(request);
			exchange.d(this);
			this.replacement = replacement;
			streamWriter = new IStreamWriter(4096, request.p(), this.replacement, (IBatchFileSource)this);
		}

		public void SendGet()
		{
			Send("GET");
		}

		public void SendPost()
		{
			Send("POST");
		}

		public void SendDelete()
		{
			Send("DELETE");
		}

		public void SendPatch()
		{
			Send("PATCH");
		}

		public virtual void Send(string method)
		{
			try
			{
				try
				{
					// When the call itself throws, the finally block still runs exchange.u()
					// before that exception is completed. Otherwise, any error stored during
					// OnData is reported.
					exchange.L(method);
				}
				catch (Exception ex)
				{
					CompleteRequest(ex);
					return;
				}
			}
			finally
			{
				exchange.u();
			}
			CompleteRequest(pendingException);
		}

		private void CompleteRequest(Exception error)
		{
			// With a result writer set, the error is handed to it along with the status and
			// buffered bytes instead of being thrown.
			if (resultWriter != null)
			{
				resultWriter.t(exchange.A(), responseBuffer.p(), error == null ? null : WrapException(error));
			}
			else if (error != null)
			{
				throw WrapException(error);
			}
		}

		private SoapFaultException WrapException(Exception error)
		{
			// ConnectionException is checked before SoapFaultException, so it is returned
			// unchanged. AuthenticationException and TransportException are thrown directly from
			// here.
			if (error is ConnectionException)
			{
				return (ConnectionException)error;
			}
			if (error is AuthenticationException)
			{
				throw (AuthenticationException)error;
			}
			if (error is TransportException)
			{
				throw (TransportException)error;
			}
			if (error is SoapFaultException)
			{
				string message = DataUtils.vg(error);
				// A SoapFaultException is mapped by its message text: connection resets become
				// ConnectionException, and HTTP 401 errors become AuthenticationException.
				if (DataUtils.FO(message, "Connection reset", true))
				{
					return new ConnectionException("", message);
				}
				if (DataUtils.FO(message, "HTTP protocol error. 401", true))
				{
					return new AuthenticationException("401", DataUtils.vg(error));
				}
				return (SoapFaultException)error;
			}
			// Any other exception becomes a ServiceException, using DataUtils.vt when the message
			// is empty.
			return new ServiceException(!DataUtils.sg(DataUtils.vg(error)) ? DataUtils.vg(error) : DataUtils.vt(error));
		}

		public void SetBody(string body)
		{
			exchange.A(body);
		}

		public void SetContentSink(IResponseSource sink)
		{
			contentSink = sink;
		}

		public void OnStatusText(int code, string text)
		{
		}

		public void OnCell(string value, int index, string name)
		{
		}

		public void OnRowEnd(int index, string value)
		{
		}

		public void OnRowStart(int index)
		{
		}

		public void OnFieldValue(int index, string value)
		{
		}

		public virtual void OnHeader(string name, string value)
		{
			if (DataUtils.AM(name, "Content-Type"))
			{
				if (resultWriter != null)
				{
					resultWriter.t(value);
				}
				if (value.ToLower().Contains("charset"))
				{
					// The +8 skips the word charset and the character after it, so "text/csv;
					// charset=UTF-8; x" yields "UTF-8".
					string charset = StringHelper.H(value, value.ToLower().IndexOf("charset") + 8);
					if (charset.Contains(";"))
					{
						charset = StringHelper.J(charset, 0, charset.IndexOf(";"));
					}
					if (DataUtils.AM(charset, "windows-31j"))
					{
						charset = "shift_jis";
					}
					// If a decoder cannot be built for the encoding name, the catch keeps the
					// previous decoder.
					try
					{
						streamWriter = new IStreamWriter(4096, charset, replacement, (IBatchFileSource)this);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public void OnFieldHeader(int index, string name, string value)
		{
		}

		public virtual void OnFieldNames(string names, bool[] flags)
		{
		}

		public void OnXmlElement(string namespaceUri, string localName, string qname, string prefix, string value, bool empty)
		{
		}

		public virtual void OnStatus(string version, int code, string reason)
		{
		}

		public virtual void OnData(int type, long offset, int length, byte[] data)
		{
			// Only chunks of type 1 are handled.
			if (type == 1)
			{
				try
				{
					if (responseBuffer.L() < maxBufferedBytes)
					{
						responseBuffer.J(data);
					}
					// After the first error, no further chunks are decoded, though the buffer can
					// still take them.
					if (pendingException == null)
					{
						streamWriter.G(data, 0, data.Length);
					}
				}
				catch (Exception ex)
				{
					pendingException = ex;
				}
			}
		}

		public void OnIndex(int index)
		{
		}

		public void OnText(string text)
		{
		}

		public void OnFileData(byte[] data, string name, string contentType, string encoding, bool[] flags)
		{
		}

		public virtual void OnChars(char[] chars, int start, int length)
		{
			if (contentSink != null)
			{
				contentSink.gj(chars, start, length);
			}
		}

		public void Close()
		{
			exchange.u();
		}
	}
}
