/*
 * Wraps an HttpSession for one URL and tracks three things: a transferred-byte offset, a connected
 * flag, and whether the server answered with Persistent-Auth true. Most getters and setters
 * forward to the session. ResetTransfer inspects the response headers between requests and, on
 * that header, turns off PostDataAfterNegotiate.
 */
using System;
using DataProviders.pQ;

namespace DataProviders
{
	internal class HttpConnection
	{
		private string url;

		private long transferredBytes;

		private int timeout;

		private bool connected;

		private HttpSession session;

		private bool persistentAuth = false;

		public HttpConnection(string url, int timeout)
		{
			this.url = url;
			session = new HttpSession(null);
			this.timeout = timeout;
			// Keep-alive and connection-preserving options are set only for a non-empty URL.
			if (this.url != null && this.url.Length > 0)
			{
				session.dI("KeepAlive=True");
				session.dI("PreserveConnection=true");
			}
			connected = false;
		}

		public bool IsConnected()
		{
			return connected;
		}

		public string GetUrl()
		{
			return url;
		}

		public long GetTransferredBytes()
		{
			return transferredBytes;
		}

		public bool IsReady()
		{
			return session.U() && session.h();
		}

		public bool IsReadyAndSent()
		{
			return IsReady() && persistentAuth;
		}

		public string GetContentType()
		{
			return session.q();
		}

		public string GetProxy()
		{
			return session.e();
		}

		public string GetCookies()
		{
			return session.C();
		}

		public void SetUrl(string url)
		{
			ApplyHost(url);
			session.dt(url);
		}

		public void SetAuthToken(string token)
		{
			session.dq(token);
		}

		public void SetContentType(string contentType)
		{
			session.dh(contentType);
		}

		public HttpSession ApplyHandler(HandlerOptions handler)
		{
			session.h(handler);
			return session;
		}

		/// <summary>
		/// A negative offset leaves the stored count unchanged. The headers are scanned before
		/// session.t() and vd() run, and when several Persistent-Auth headers appear the last one
		/// decides. persistentAuth is never cleared once set, so IsReadyAndSent depends on it from
		/// then on.
		/// </summary>
		public void ResetTransfer(long offset)
		{
			if (offset >= 0)
			{
				transferredBytes = offset;
			}
			session.h(null);
			session.dI("ResetTransferredData");
			bool persistent = false;
			for (int i = 0; i < session.Y(); i++)
			{
				string name = session.l(i);
				if (name.Equals("Persistent-Auth"))
				{
					string value = session.Z(i);
					persistent = SqlFormatter.r(value, "true");
				}
			}
			session.t();
			session.vd();
			if (persistent)
			{
				session.dI("PostDataAfterNegotiate=false");
				persistentAuth = true;
			}
		}

		internal void Reset()
		{
			ResetTransfer(0L);
		}

		internal void MarkConnected()
		{
			connected = true;
		}

		/// <summary>
		/// A ClientException from the session is swallowed; other exceptions propagate.
		/// </summary>
		internal void Close()
		{
			try
			{
				session.h(null);
				session.C(false);
			}
			catch (ClientException)
			{
			}
		}

		/// <summary>
		/// new Uri throws for a relative or malformed URL, so SetUrl then stops before the session
		/// URL changes.
		/// </summary>
		private void ApplyHost(string url)
		{
			Uri uri = new Uri(url);
			session.dw(uri.Host);
			session.du(uri.Scheme);
		}
	}
}
