/*
 * Sends buffered request bytes as one HTTP POST with the application/x-thrift content type and
 * then serves the reply body back through reads. Writes through dl go only into requestBuffer. aR
 * posts those bytes, copies the response headers into httpClient the first time, and on status 200
 * wraps the body in responseStream for dE to consume. aS drops the response stream, so a dE call
 * after it, or before any successful aR, throws hLC.
 */
using System;
using System.IO;

namespace fi240Q
{
	internal class ChA : hYe
	{
		private readonly hs httpClient;

		private hdF responseHeaders;

		private readonly hdM requestBuffer = new hdM();

		private hFP responseStream = null;

		private bool hasCredentials = false;

		private string logFile = null;

		private int verbosity = 0;

		private tj logger = null;

		/// <summary>
		/// Any exception while configuring the client is rethrown as hLC carrying only its message,
		/// so the original exception is not attached. Verbosity is read with 0 as its fallback
		/// value, and logging is hooked up only when the "logfile" property is non-empty.
		/// </summary>
		public ChA(string tablePath, hIA prop, RI env)
		{
			try
			{
				httpClient = new hs(prop, env.dW());
				if (!jF.oI(tablePath))
				{
					httpClient.jY(tablePath);
				}
				httpClient.DP("application/x-thrift");
				httpClient.v("application/x-thrift");
				// The XSRF header is added only when the EnableXSRF setting reads as true, with
				// false as the fallback.
				if (jF.oW(env.dJ("EnableXSRF"), false))
				{
					httpClient.j("X-XSRF-HEADER", "valid");
				}
				httpClient.It(true);
				if (!jF.oI(prop.OU("")) || !jF.oI(prop.OU("")))
				{
					hasCredentials = true;
				}
				logFile = prop.OU("logfile");
				verbosity = jF.oX(prop.OU("verbosity"), 0);
				if (!jF.oI(logFile))
				{
					logger = env.dW();
					httpClient.IN(logger);
				}
			}
			catch (Exception ex)
			{
				throw new hLC(ex.Message);
			}
		}

		public override void aV()
		{
		}

		/// <summary>
		/// An IOException while closing is ignored, and the field is cleared either way, so later
		/// dE calls report that there is no request.
		/// </summary>
		public override void aS()
		{
			if (null != responseStream)
			{
				try
				{
					responseStream.GE();
				}
				catch (IOException)
				{
				}
				responseStream = null;
			}
		}

		public override bool aY()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// A -1 from WO means the body is exhausted and is raised as hLC instead of being returned
		/// to the caller.
		/// </summary>
		public override int dE(byte[] buf, int off, int len)
		{
			if (responseStream == null)
			{
				throw new hLC("Response buffer is empty, no request.");
			}
			try
			{
				int bytesRead = responseStream.WO(buf, off, len);
				if (bytesRead == -1)
				{
					throw new hLC("No more data available.");
				}
				int result = bytesRead;
				return result;
			}
			catch (IOException ex)
			{
				throw new hLC(ex.Message);
			}
		}

		/// <summary>
		/// Nothing is sent here; the bytes wait in requestBuffer until aR.
		/// </summary>
		public override void dl(byte[] buf, int off, int len)
		{
			requestBuffer.I(buf, off, len);
		}

		/// <summary>
		/// Factory for the sender that aR uses to run the POST; being virtual, it lets a subclass
		/// substitute its own.
		/// </summary>
		public virtual hA B()
		{
			hA result = new hA();
			return result;
		}

		public override void aR()
		{
			if (null == httpClient)
			{
				throw new hLC("Null HttpClient, aborting.");
			}
			hC httpPost = null;
			try
			{
				httpPost = new hC(httpClient);
				byte[] sendBuf = requestBuffer.j();
				requestBuffer.s();
				httpPost.r(sendBuf);
				// The bytes are taken from requestBuffer and s is called on it before the exchange
				// runs, so that step happens even when the POST fails.
				hA tReq = B();
				byte[] responseData = tReq.n(httpPost, "POST");
				// The dump is requested at verbosity 3 or more, but dR returns unless verbosity is
				// at least 4, so level 3 logs nothing.
				if (verbosity >= 3)
				{
					dR("Request Data", sendBuf, true);
					dR("Response Data", responseData, true);
				}
				int code = httpPost.w();
				// Headers are copied only on the first response of this instance, because
				// responseHeaders stays set afterwards.
				if (responseHeaders == null)
				{
					responseHeaders = httpPost.s();
					htx headerNames = responseHeaders.n();
					while (headerNames.HE())
					{
						string headerName = (string)headerNames.Hd();
						string headerValue = (string)responseHeaders.y(headerName);
						httpClient.I(headerName, headerValue);
					}
				}
				// Only a 200 status installs the body as the new response stream.
				if (code != 200)
				{
					throw new hLC("HTTP Response code: " + code);
				}
				responseStream = new hdA(responseData);
			}
			catch (tW ex)
			{
				string message = ex.Message;
				hLC transportException;
				// Only Gj failures keep the original exception as the inner exception; other tW
				// failures pass on only the message.
				if (ex is Gj)
				{
					transportException = new hLC(message, ex);
				}
				else
				{
					transportException = new hLC(message);
				}
				throw transportException;
			}
			finally
			{
				if (httpPost != null)
				{
					httpPost.I();
				}
			}
		}

		protected override void Kc(bool disposing)
		{
		}

		/// <summary>
		/// Returns without logging below verbosity 4 or when there is no logger. Binary buffers are
		/// first converted through jF.oX. Any exception raised while logging is swallowed so that a
		/// log failure cannot break the request.
		/// </summary>
		protected internal void dR(string action, byte[] buf, bool binary)
		{
			try
			{
				if (verbosity < 4 || logger == null)
				{
					return;
				}
				if (binary)
				{
					buf = jF.oX(buf);
				}
				tj log = logger;
				int level = 4;
				dW tag = dW.WJ;
				object[] parts = new object[] { "HttpClient ", action, " ", buf };
				string message = string.Concat(parts);
				object[] args = new object[] { 0, buf.Length };
				log.f(level, tag, message, args);
			}
			catch (Exception)
			{
			}
		}
	}
}
