/*
 * Sends one signed HTTP request at a time. Each request is built through SkJ.G with the body
 * length, or -1 when there is no body. The last request is kept so that its response headers can
 * be read with E() after the call, and it is closed in a finally block whether the send succeeds
 * or fails.
 */
namespace rxo220u
{
	internal sealed class SMG
	{
		private ct request;

		public string R(cOA settings, string url, string account, string method, cut headers)
		{
			return this.E(settings, url, account, method, headers, null);
		}

		public string E(cOA settings, string url, string account, string method, cut headers, byte[] body)
		{
			SB builder = SkJ.G(settings, url, account, method, headers, (body == null) ? -1 : body.Length);
			this.request = new ct(builder);
			if (body != null)
			{
				this.request.w(body);
			}
			string response;
			try
			{
				response = new SW().E(this.request, method);
			}
			finally
			{
				this.request.j();
			}
			return response;
		}

		/// <summary>
		/// Streams the response into output instead of returning it as a string.
		/// </summary>
		public void A(cOA settings, cl output, string url, string account, string method, cut headers)
		{
			SB builder = SkJ.G(settings, url, account, method, headers, -1);
			this.request = new ct(builder);
			this.request.d(output);
			try
			{
				this.request.G(method);
			}
			finally
			{
				this.request.j();
			}
		}

		/// <summary>
		/// Returns the headers of the most recent request, or null before any request. Callers read
		/// it right after R to pick up continuation tokens.
		/// </summary>
		public cut E()
		{
			if (this.request != null)
			{
				return this.request.P();
			}
			return null;
		}

		public void R()
		{
			if (this.request != null)
			{
				this.request.j();
			}
		}

		public void m()
		{
			if (this.request != null)
			{
				this.request.l();
			}
		}
	}
}
