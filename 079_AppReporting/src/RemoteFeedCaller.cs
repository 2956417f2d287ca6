/*
 * Fetches a feed over HTTP from the base URL plus the feed name set by SetFeedName, and parses the
 * response body into a ResponseStatus bound to the batch. Credentials, headers, method, timeout
 * and a per-URL proxy come from the batch's authentication settings. The general proxy or firewall
 * comes from the batch settings. The instance registers itself as both listeners of the request,
 * and those callbacks do nothing.
 */
using System;
namespace App.Reporting
{
	internal sealed class RemoteFeedCaller : RemoteCallBase, IHeaderListener, IProgressListener
	{
		private HttpRequest request;
		private string feedName = "";
		private ResponseStatus status = null;
		private string baseUrl = "";
		public RemoteFeedCaller(string baseUrl)
		{
			this.baseUrl = baseUrl;
		}
		private void SetPostData(FeedResponse input)
		{
			request.SetPostData(ByteConverter.GetAnsiBytes(FeedHelpers.ToFormData(input)));
		}
		private void ConfigureProxy(RequestSettings settings, HttpRequest target)
		{
			HttpOptions proxy = new HttpOptions();
			// Auto-detection is off only when ProxyAutoDetect is null or exactly "false"; in that
			// case the explicit server, credentials and port are used.
			if(settings.ProxyAutoDetect != null && !settings.ProxyAutoDetect.Equals("false"))
			{
				proxy.SetAutoDetect(true);
			}
			else
			{
				if(settings.ProxyServer != null)
				{
					proxy.SetServer(settings.ProxyServer);
				}
				if(settings.ProxyUser != null)
				{
					proxy.SetUser(settings.ProxyUser);
				}
				if(settings.ProxyPassword != null)
				{
					proxy.SetPassword(settings.ProxyPassword);
				}
				if(settings.ProxyPort != null)
				{
					int port = FeedHelpers.ParseInt(settings.ProxyPort);
					// A port that parses to 0 is not set.
					if(port != 0)
					{
						proxy.SetPort(port);
					}
				}
				string scheme = settings.ProxyAuthScheme;
				if(scheme != null)
				{
					// Scheme names map case-insensitively to codes, and the codes themselves are
					// accepted too: basic or "0" gives 0, digest or "1" gives 1, ntlm or "4" gives
					// 4. Any other value leaves the scheme unset.
					if(scheme.ToLower().Equals("basic") || scheme.Equals("0"))
					{
						proxy.SetAuthScheme(0);
					}
					else if(scheme.ToLower().Equals("digest") || scheme.Equals("1"))
					{
						proxy.SetAuthScheme(1);
					}
					else if(scheme.ToLower().Equals("ntlm") || scheme.Equals("4"))
					{
						proxy.SetAuthScheme(4);
					}
				}
				string ssl = settings.ProxySsl;
				if(ssl != null)
				{
					// Any value starting with auto, or "0", gives 0; always or "1" gives 1; never
					// or "2" gives 2; tunnel or "3" gives 3. Unmatched values leave the SSL mode
					// unset.
					if(ssl.ToLower().StartsWith("auto") || ssl.Equals("0"))
					{
						proxy.SetSsl(0);
					}
					else if(ssl.ToLower().Equals("always") || ssl.Equals("1"))
					{
						proxy.SetSsl(1);
					}
					else if(ssl.ToLower().Equals("never") || ssl.Equals("2"))
					{
						proxy.SetSsl(2);
					}
					else if(ssl.ToLower().Equals("tunnel") || ssl.Equals("3"))
					{
						proxy.SetSsl(3);
					}
				}
			}
			target.SetProxy(proxy);
		}
		/// <summary>
		/// Mirrors ConfigureProxy for non-HTTP proxy types, mapping tunnel, socks4 and socks5, or
		/// "1" to "3", to types 1 to 3.
		/// </summary>
		private void ConfigureFirewall(RequestSettings settings, HttpRequest target)
		{
			ProxyOptions firewall = new ProxyOptions();
			if(settings.ProxyAutoDetect != null && !settings.ProxyAutoDetect.Equals("false"))
			{
				firewall.SetAutoDetect(true);
			}
			else
			{
				if(settings.ProxyServer != null)
				{
					firewall.SetServer(settings.ProxyServer);
				}
				if(settings.ProxyUser != null)
				{
					firewall.SetUser(settings.ProxyUser);
				}
				if(settings.ProxyPassword != null)
				{
					firewall.SetPassword(settings.ProxyPassword);
				}
				if(settings.ProxyPort != null)
				{
					int port = FeedHelpers.ParseInt(settings.ProxyPort);
					if(port != 0)
					{
						firewall.SetPort(port);
					}
				}
				string type = settings.ProxyType;
				if(type != null)
				{
					if(type.ToLower().Equals("tunnel") || type.Equals("1"))
					{
						firewall.SetType(1);
					}
					else if(type.ToLower().Equals("socks4") || type.Equals("2"))
					{
						firewall.SetType(2);
					}
					else if(type.ToLower().Equals("socks5") || type.Equals("3"))
					{
						firewall.SetType(3);
					}
				}
			}
			target.SetFirewall(firewall);
		}
		public void SetFeedName(string name)
		{
			feedName = name;
		}
		public void Fetch(FeedRequestBatch batch, bool unused)
		{
			string url = this.baseUrl + feedName;
			try
			{
				// Settings are looked up by the URL's key first, then under the empty-string key.
				// If neither exists, the request goes out without credentials or extra headers.
				AuthenticationSettings auth = (AuthenticationSettings)batch.AuthSettings.Get(FeedHelpers.GetUrlKey(url));
				if(auth == null)
				{
					auth = (AuthenticationSettings)batch.AuthSettings.Get("");
				}
				request = new HttpRequest(this, this);
				request.SetMaxLength(-1L);
				if(auth != null)
				{
					string headers = "";
					if(auth.Authorization != null)
					{
						// OtherHeaders is appended directly after the Authorization line, and this
						// code inserts no separator between them.
						headers = ErrorPrefixes.Authorization + ": " + auth.Authorization;
					}
					if(auth.User != null)
					{
						request.SetUser(auth.User);
					}
					if(auth.Password != null)
					{
						request.SetPassword(auth.Password);
					}
					// An AuthScheme of -1 skips setting the scheme, and a Timeout below 0 is
					// skipped the same way.
					if(auth.AuthScheme != -1)
					{
						request.SetAuthScheme(auth.AuthScheme);
					}
					if(auth.Method != null)
					{
						request.SetMethod(auth.Method);
					}
					if(auth.OtherHeaders != null)
					{
						headers += auth.OtherHeaders;
					}
					request.SetOtherHeaders(headers);
					if(auth.Timeout > -1)
					{
						request.SetTimeout(auth.Timeout);
					}
					if(auth.ProxyServer != null)
					{
						HttpOptions proxy = new HttpOptions();
						proxy.SetServer(auth.ProxyServer);
						proxy.SetPort(auth.ProxyPort);
						// With no proxy auth scheme, the proxy gets scheme 3 and no credentials;
						// otherwise the scheme, user and password are all passed on.
						if(auth.ProxyAuthScheme == -1)
						{
							proxy.SetAuthScheme(3);
						}
						else
						{
							proxy.SetAuthScheme(auth.ProxyAuthScheme);
							proxy.SetUser(auth.ProxyUser);
							proxy.SetPassword(auth.ProxyPassword);
						}
						proxy.SetSsl(auth.ProxySsl);
						request.SetProxy(proxy);
					}
				}
				((IHeaderSink)request).Config("useragent=FeedAgent - http://www.feedagent.example");
				request.SetFollowRedirects(1);
				string proxyType = batch.Settings.ProxyType;
				// A null or "http" ProxyType, in any case, selects ConfigureProxy; every other
				// type goes through ConfigureFirewall.
				if(proxyType == null || StringHelper.EqualsIgnoreCase(proxyType, "http"))
				{
					ConfigureProxy(batch.Settings, request);
				}
				else
				{
					ConfigureFirewall(batch.Settings, request);
				}
				status = new ResponseStatus(batch);
				FeedResponse input = batch.GetCurrent();
				// Any method other than GET, compared case-insensitively, posts the current
				// response as URL-encoded form data; otherwise a GET is sent.
				if(auth != null && auth.Method != null && !"get".Equals(auth.Method.ToLower()))
				{
					SetPostData(input);
					request.SetMethod(auth.Method);
					request.SetContentType("application/x-www-form-urlencoded");
					request.Post(url);
				}
				else
				{
					request.Get(url);
				}
				request.Encoding.SetCharset("UTF-8");
				if(!request.Encoding.GetCharset().Equals(""))
				{
					status.Parse(request.Encoding.Decode(request.GetResponseBody()));
				}
				else
				{
					status.Parse(request.GetResponseBody());
				}
				// An error code parsed from the response body is raised as a FeedException
				// carrying the parsed message.
				if(status.GetErrorCode() != null)
				{
					throw new FeedException(status.GetErrorCode(), status.GetErrorMessage());
				}
			}
			catch(CodedMessageBase ex)
			{
				// Errors derived from CodedMessageBase are replaced by one that names the URL and
				// the original error code.
				throw new FeedException("rsb:remote_feed_call", "Failed to get the feed '" + url + "' because of the following error. " + ex.GetCode());
			}
		}
		public void OnStatusLine(int code, string text)
		{
		}
		public void OnHeader(string name, int index, string value)
		{
		}
		public void OnCookie(int index, string value)
		{
		}
		public void OnContentLength(int length)
		{
		}
		public void OnProtocol(int code, string text)
		{
		}
		public void OnSetting(string name, string value)
		{
		}
		public void OnOption(string name, bool[] result)
		{
		}
		public void OnRequestLine(string method, string url, string version, string host, string path, bool secure)
		{
		}
		public void OnVerify(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
		}
		public void OnRealm(string realm)
		{
		}
		public void OnRetry(int attempt)
		{
		}
		public void OnMessage(string source, int code, string message)
		{
		}
		public void OnProgress(int direction, long bytes, int percent, byte[] data)
		{
		}
		/// <summary>
		/// Remote calls offer no operation info, so this always throws.
		/// </summary>
		public Operation GetInfo(FeedRequestBatch batch)
		{
			throw new FeedException("info_not_available", "Info is not available for remote calls.");
		}
	}
}
