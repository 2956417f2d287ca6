/*
 * Sends one JSON POST built from the input and feeds the response into a BiZ parser, whose count,
 * offset and hasMore are then read through j, P and W. Response bytes of kind 1 go to a UTF-8
 * decoder, character chunks reach q, and the Content-Type header is handed to the parser. The
 * first decode failure or nonzero error code is kept in g and raised once the request returns;
 * several callbacks do nothing.
 */
using System;
using System.Web;

namespace dno220A
{
	internal class Bip : Wl, UK, UB, fa
	{
		private int statusCode = 0;

		public System.Exception g = null;

		private aN decoder = null;

		private BiZ parser = null;

		public string gS()
		{
			string result = "";
			return result;
		}

		public void Yq(UJv input)
		{
			BS request = new BS(input.ca());
			UM client = new UM(request);
			client.K(this);
			client.T(input.Jt("postdata"));
			string url = input.Jt("");
			request.XX(BNS.C(input, input.ca(), url));
			request.XM("application/json");
			request.Xg("NONE");
			parser = new BiZ(input);
			parser.X(true);
			((BG)parser).f(input.Jt("repeatpath"));
			UGq keyIndex = (UGq)input.JH("keyindex");
			if (keyIndex != null)
			{
				parser.i(keyIndex);
			}
			decoder = new aN("utf-8", this);
			try
			{
				client.E(url);
			}
			catch (To ex)
			{
				if (ap.bd(ex).Contains("Search error occurred: Record '"))
				{
					throw new yUD(ex.A());
				}
				if (ap.bd(ex).Contains("Unknown identifier"))
				{
					throw new To("BAD_REQUEST", ap.bd(ex) + " This error may be thrown either due to an invalid identifier, or because of incorrect permissions. If you are confident the query is correct, check your permissions for the role associated with this connection.");
				}
				throw ex;
			}
			if (g != null)
			{
				throw new To("HttpException", ap.bd(g), g);
			}
		}

		public int j()
		{
			int count = parser.s;
			return count;
		}

		public int P()
		{
			int offset = parser.P;
			return offset;
		}

		public bool W()
		{
			bool hasMore = parser.f;
			return hasMore;
		}

		public void w(int code, string text)
		{
		}

		public void H(int code, string message)
		{
			// Only the first nonzero code is kept.
			if (g == null && code != 0)
			{
				g = new To(string.Concat(code), message);
			}
		}

		public void p(int code, string name, string value)
		{
		}

		public void F(string text, bool[] flags)
		{
		}

		public void x(string name, string value, string domain, string path, string expires, bool secure)
		{
		}

		public void O(string version, int code, string description)
		{
			statusCode = code;
		}

		public void l(int kind, long position, int length, byte[] data)
		{
			if (kind == 1 && g == null)
			{
				try
				{
					decoder.y(data, 0, data.Length);
				}
				catch (System.Exception ex)
				{
					g = ex;
				}
			}
		}

		public void e(string text, int code, string description)
		{
		}

		public void I(int code)
		{
		}

		public void J(int code, string text)
		{
		}

		public void c(string name, string value)
		{
			if (name.Equals("Content-Type"))
			{
				parser.X(value);
			}
		}

		public void l(byte[] data, string name, string value, string path, bool[] flags)
		{
		}

		public void w(string text)
		{
		}

		public void H(int code)
		{
		}

		public void q(char[] buffer, int offset, int length)
		{
			// Bodies of 400 and 403 responses never reach the parser, so j, P and W keep their
			// defaults of zero and false.
			if (statusCode != 400 && statusCode != 403)
			{
				parser.R(buffer, offset, length);
			}
		}
	}
}
