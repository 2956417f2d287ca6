using System;
using System.Runtime.CompilerServices;

namespace zenrovik
{
	internal class COd : Xa, Xj, sL
	{
		protected internal Xg s;

		protected internal Cw Q;

		protected internal CM q;

		protected internal COM S;

		private fg decoder;

		protected internal Exception dkz = null;

		protected internal fi dla = new fi();

		private int maxCapturedBytes = 1024;

		public COd(Cw request, CM handler)
		{
			this.Q = request;
			this.s = new Xg(request);
			this.s.W(this);
			this.decoder = new fg(request.Q(), this);
			this.q = handler;
		}

		public void J()
		{
			this.C("GET");
		}

		public void N()
		{
			this.C("POST");
		}

		public void b()
		{
			this.C("DELETE");
		}

		public void C()
		{
			this.C("PATCH");
		}

		/// <summary>
		/// s.b runs in finally whether or not sending throws. An error saved in dkz is reported
		/// only after a normal return.
		/// </summary>
		public void C(string method)
		{
			try
			{
				this.s.Y(method);
			}
			catch (Exception ex)
			{
				this.ReportResult(ex);
				return;
			}
			finally
			{
				this.s.b();
			}
			this.ReportResult(this.dkz);
		}

		private void ReportResult(Exception error)
		{
			dM ex = null;
			if (error != null)
			{
				// Non-dM errors are wrapped by COV.t under 'ExecuteRequest'. When S is set,
				// nothing is thrown, even on error.
				ex = (error is dM) ? ((dM)error) : COV.t("ExecuteRequest", fb.qu(error));
			}
			if (this.S != null)
			{
				this.S.i(this.s.g(), this.dla.nu(), ex);
			}
			else
			{
				if (ex != null)
				{
					throw ex;
				}
			}
		}

		public void e(string body)
		{
			this.s.g(body);
		}

		public void g(CM handler)
		{
			this.q = handler;
		}

		public void k(int code, string message)
		{
		}

		public void a(string protocol, int status, string description)
		{
		}

		public void f(int code, string message)
		{
		}

		public void r(int code)
		{
		}

		public void L(int code, string message)
		{
		}

		public virtual void y(string name, string value)
		{
			if (fb.he(name, "Content-Type"))
			{
				if (this.S != null)
				{
					this.S.L(value);
				}
				if (value.ToLower().Contains("charset"))
				{
					// Reads from 8 characters past 'charset' (the length of 'charset=') up to the
					// next ';', so 'text/csv; charset=UTF-8; x=1' gives 'UTF-8'. windows-31j
					// becomes shift_jis, and if building the new decoder throws, the current one
					// stays.
					string charset = XbZ.W(value, value.IndexOf("charset") + 8);
					if (charset.Contains(";"))
					{
						charset = XbZ.x(charset, 0, charset.IndexOf(";"));
					}
					if (fb.he(charset, "windows-31j"))
					{
						charset = "shift_jis";
					}
					try
					{
						this.decoder = new fg(charset, this);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public void d(int code, string name, string value)
		{
		}

		public void j(string name, bool[] flags)
		{
		}

		public void O(string name, string domain, string path, string expires, string value, bool secure)
		{
		}

		public void P(string host, int port, string message)
		{
		}

		public void n(int type, long offset, int length, byte[] data)
		{
			if (type == 1)
			{
				try
				{
					if (this.dla.nT() < this.maxCapturedBytes)
					{
						this.dla.Y(data);
					}
					// After the first decoding error, chunks are still captured but no longer
					// decoded.
					if (this.dkz == null)
					{
						this.decoder.D(data, 0, data.Length);
					}
				}
				catch (Exception ex)
				{
					this.dkz = ex;
				}
			}
		}

		public void f(int code)
		{
		}

		public void k(string message)
		{
		}

		public void n(byte[] data, string name, string value, string description, bool[] flags)
		{
		}

		public void I(char[] buffer, int offset, int count)
		{
			if (this.q != null)
			{
				this.q.B(buffer, offset, count);
			}
		}

		public void W()
		{
			this.s.b();
		}
	}
}
