using System;

namespace ProviderMetadata
{
	/// <summary>
	/// Collects the headers and cookies of a response and passes the content
	/// type on to the receiver.
	/// </summary>
	internal sealed class ResponseHeaderCollector : qDz {

		private readonly ElementPaths connectorCallback;

		private readonly KeyedMap<string, string> headers = new KeyedMap<string, string>();

		private bool dontSetContentType;

		private readonly KeyedMap<string, string> rawHeaders = new KeyedMap<string, string>();

		
		public ResponseHeaderCollector(qFx session, ElementPaths connectorCallback): base(session) {
			this.connectorCallback = connectorCallback;
		}
		
		public void SetIgnoreContentType(bool ignoreContentType) {
			dontSetContentType = ignoreContentType;
		}

		/// <param name="key">
		///            This is the header name you are wanting to set ie Cookie,
		///            Content-Type, ect.. </param>
		/// <param name="value">
		///            This is the header value you are wanting to set. </param>
		public override void AddHeader(string key, string value) {
			base.AddHeader(key, value);

			if (!StringUtil.fB(key, "Set-Cookie")) {
				if (this.rawHeaders.ContainsKey(key.ToLower())) {
					value = this.rawHeaders.Q(key.ToLower()) + "," + value;
				}
				this.rawHeaders.rZ(key.ToLower(), value);
			}

			if (connectorCallback != null && !dontSetContentType && StringUtil.fB(key, "Content-Type")) {
				connectorCallback.e(value);
			}
		}

		
		public override void AddCookie(string key, string value, string path, string expires, string domain, bool secure) {
			base.AddCookie(key, value, path, expires, domain, secure);
			this.headers.rZ(key, value);
		}

		/// <returns> Returns the cookies received </returns>
		public KeyedMap<string, string> GetCookies() {
			return headers;
		}

		/// <returns> Returns the headers received </returns>
		public KeyedMap<string, string> GetHeaders() {
			return rawHeaders;
		}
	}
}
