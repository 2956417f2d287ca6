/*
 * Wraps one FO HTTP object together with a URL, a transfer offset and a released flag. The
 * constructor turns on kept-alive, preserved connections when a URL is given. h resets the FO
 * between transfers and reads a Persistent-Auth header. Once that header says "true",
 * persistentAuth stays set for the object's lifetime, and r reports it while C is true.
 */
using System;


namespace fi240Q
{
	internal class CO
	{
		private string url;

		private long offset;

		private int index;

		private bool released;

		private FO http;

		private bool persistentAuth = false;

		public bool D()
		{
			return this.released;
		}

		public string u()
		{
			return this.url;
		}

		public long k()
		{
			return this.offset;
		}

		public bool C()
		{
			return this.http.S() && this.http.a();
		}

		public bool r()
		{
			return this.C() && this.persistentAuth;
		}

		public string F()
		{
			return this.http.MW();
		}

		public string N()
		{
			return this.http.Md();
		}

		public string L()
		{
			return this.http.N();
		}

		/// <summary>
		/// ApplyUrl runs first, so a relative or malformed address throws from the Uri constructor
		/// before es receives it.
		/// </summary>
		public void T(string address)
		{
			this.ApplyUrl(address);
			this.http.es(address);
		}

		public void o(string value)
		{
			this.http.ea(value);
		}

		public void v(string value)
		{
			this.http.w(value);
		}

		public FO B(Fs handler)
		{
			this.http.e(handler);
			return this.http;
		}

		/// <summary>
		/// A negative newOffset keeps the current offset. Of all the header entries named
		/// "Persistent-Auth", the last one decides flag. The header is read before O and Ml are
		/// called on the FO.
		/// </summary>
		public void h(long newOffset)
		{
			if (newOffset >= 0L)
			{
				this.offset = newOffset;
			}
			this.http.e(null);
			this.http.ex("ResetTransferredData");
			bool flag = false;
			for (int i = 0; i < this.http.i(); i++)
			{
				if (this.http.F(i).Equals("Persistent-Auth"))
				{
					string text = this.http.Y(i);
					flag = hdP.C(text, "true");
				}
			}
			this.http.O();
			this.http.Ml();
			if (flag)
			{
				// Applied only when Persistent-Auth was "true", and persistentAuth is never
				// cleared afterward.
				this.http.ex("PostDataAfterNegotiate=false");
				this.persistentAuth = true;
			}
		}

		internal void g()
		{
			this.h(0L);
		}

		internal void m()
		{
			this.released = true;
		}

		internal void y()
		{
			// Clears the handler before calling i(false). A KQB thrown by either call is ignored.
			try
			{
				this.http.e(null);
				this.http.i(false);
			}
			catch (KQB)
			{
			}
		}

		private void ApplyUrl(string address)
		{
			Uri uri = new Uri(address);
			this.http.eP(uri.Host);
			this.http.eK(uri.Scheme);
		}

		public CO(string url, int index)
		{
			this.url = url;
			this.http = new FO(null);
			this.index = index;
			// A null or empty URL leaves the KeepAlive and PreserveConnection settings unapplied.
			if (this.url != null && this.url.Length > 0)
			{
				this.http.ex("KeepAlive=True");
				this.http.ex("PreserveConnection=true");
			}
			this.released = false;
		}
	}
}
