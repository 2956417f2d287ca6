/*
 * Passes a GET or POST method name to I.F and streams the received data into the sink r. Header
 * callbacks reach je, where a Content-Type charset replaces the decoder. Body bytes reach O, which
 * keeps a bounded copy in dgo and feeds the decoder; the decoder is given this object, and
 * characters handed to jl(char[],int,int) are passed on to the sink. Errors during decoding are
 * stored in dgn and reported only after the request finishes. When a dgm listener is set, outcomes
 * go to it instead of being thrown.
 */
using System;
using MelmeTro;
using dwo230R;
using cwh230R;
namespace dwo230R
{
	internal class jFs : Ns, NR, QK
	{
		protected internal jQ I;
		protected internal jO R;
		protected internal GN r;
		protected internal jFO dgm;
		private KG decoder;
		private string decoderEncoding = null;

		public jFs(jO settings, GN sink) : this(settings, sink, null)
		{
		}

		protected internal System.Exception dgn = null;
		protected internal yI dgo = new yI();
		private int maxCapturedBytes = 1024;

		public jFs(jO settings, GN sink, string encoding)
		{
			r = sink;
			this.R = settings;
			I = new jQ(settings);
			I.Y(this);
			decoderEncoding = encoding;
			// The decoder starts with the charset from settings.Y(); je may replace it once a
			// Content-Type header arrives.
			decoder = new KG(4096, settings.Y(), decoderEncoding, this);
		}

		public void J()
		{
			D("GET");
		}

		public void F()
		{
			D("POST");
		}

		/// <summary>
		/// The finally step calls I.J() whether or not the send failed, and before any error is
		/// reported. A send failure is reported from the catch, which then returns, so a stored
		/// decoding error is not reported in that case.
		/// </summary>
		public virtual void D(string method)
		{
			try
			{
				I.F(method);
			}
			catch (System.Exception ex)
			{
				HandleError(ex);
				return;
			}
			finally
			{
				I.J();
			}

			HandleError(dgn);
		}

		/// <summary>
		/// With a listener, this passes on I.Y(), the captured bytes and the converted error, or
		/// null on success, and throws nothing. Without a listener, it throws only when the error
		/// is non-null.
		/// </summary>
		private void HandleError(System.Exception error)
		{
			bool skip = dgm == null;
			if (!skip)
			{
				dgm.P(I.Y(), dgo.R(), error == null ? null : ToRsbException(error));
			}
			else
			{
				skip = error == null;
				if (!skip)
				{
					throw ToRsbException(error);
				}
			}
		}

		/// <summary>
		/// A yO is returned as is, while da and BGG are rethrown directly. Other RSBExceptions
		/// whose KK.BG text matches 'Connection reset' become yO, those matching 'HTTP protocol
		/// error. 401' become da with code 401, and the rest are returned unchanged. A
		/// non-RSBException is wrapped in ye using KK.BG's text, or KK.Bi's when that text is
		/// empty.
		/// </summary>
		private MelmeTro.RSBException ToRsbException(System.Exception error)
		{
			string message;
			MelmeTro.RSBException result;
			bool skip = !(error is yO);
			if (!skip)
			{
				result = (yO)error;
			}
			else
			{
				skip = !(error is da);
				if (!skip)
				{
					throw (da)error;
				}
				else
				{
					skip = !(error is BGG);
					if (!skip)
					{
						throw (BGG)error;
					}
					else
					{
						skip = !(error is MelmeTro.RSBException);
						if (!skip)
						{
							message = KK.BG(error);
							skip = !KK.mY(message, "Connection reset", true);
							if (!skip)
							{
								result = new yO("", message);
							}
							else
							{
								skip = !KK.mY(message, "HTTP protocol error. 401", true);
								if (!skip)
								{
									result = new da("401", KK.BG(error));
								}
								else
								{
									result = (MelmeTro.RSBException)error;
								}
							}
						}
						else
						{
							result = new ye(!KK.aG(KK.BG(error)) ? KK.BG(error) : KK.Bi(error));
						}
					}
				}
			}

			return result;
		}

		public jQ U()
		{
			jQ request = null;
			request = I;
			return request;
		}

		public void S(string value)
		{
			I.Q(value);
		}

		public void jl(int code, string text)
		{
		}

		public void B(string text, int code, string detail)
		{
		}

		public void jj(int code, string text)
		{
		}

		public void jl(int code)
		{
		}

		public void jy(int code, string text)
		{
		}

		public virtual void je(string name, string value)
		{
			string charset;
			bool skip = !KK.Rd(name, "Content-Type");
			if (!skip)
			{
				skip = dgm == null;
				if (!skip)
				{
					dgm.S(value);
				}

				// The charset starts 8 characters after 'charset', which skips 'charset='. For
				// 'text/html; charset=utf-8; x' this gives 'utf-8; x', which is then cut at ';' to
				// 'utf-8'. The value 'windows-31j' is renamed to 'shift_jis' before use.
				skip = !value.ToLower().Contains("charset");
				if (!skip)
				{
					charset = jNR.C(value, value.ToLower().IndexOf("charset") + 8);
					skip = !charset.Contains(";");
					if (!skip)
					{
						charset = jNR.L(charset, 0, charset.IndexOf(";"));
					}

					skip = !KK.Rd(charset, "windows-31j");
					if (!skip)
					{
						charset = "shift_jis";
					}

					// If no decoder can be built for the charset, the exception is ignored and the
					// previous decoder stays in use.
					try
					{
						decoder = new KG(4096, charset, decoderEncoding, this);
					}
					catch (System.Exception)
					{
					}
				}
			}
		}

		public void K(int code, string text, string detail)
		{
		}

		public void jO(string text, bool[] flags)
		{
		}

		public void y(string first, string second, string third, string fourth, string fifth, bool flag)
		{
		}

		public void u(string text, int code, string detail)
		{
		}

		/// <summary>
		/// Only kind 1 is handled. Bytes are captured while fewer than maxCapturedBytes (1024) are
		/// held, but each chunk is appended whole, so 1000 held bytes plus a 500-byte chunk leave
		/// 1500.
		/// </summary>
		public void O(int kind, long position, int length, byte[] data)
		{
			bool skip;
			skip = !(kind == 1);
			if (!skip)
			{
				try
				{
					skip = dgo.C() >= maxCapturedBytes;
					if (!skip)
					{
						dgo.g(data);
					}

					// Once an error is stored, later chunks are no longer decoded; D reports the
					// stored error after the request ends.
					skip = !(dgn == null);
					if (!skip)
					{
						decoder.o(data, 0, data.Length);
					}
				}
				catch (System.Exception ex)
				{
					dgn = ex;
				}
			}
		}

		public void jy(int code)
		{
		}

		public void jj(string text)
		{
		}

		public void O(byte[] data, string first, string second, string third, bool[] flags)
		{
		}

		public virtual void jl(char[] buffer, int offset, int count)
		{
			bool skip;
			skip = r == null;
			if (!skip)
			{
				r.jy(buffer, offset, count);
			}
		}

		public void H()
		{
			I.o();
		}

		public void p()
		{
			I.J();
		}
	}
}
