using System;

namespace zenrovik
{
	internal class CTw : Xa, Xj, sL
	{
		private CM writer;

		private fg decoder;

		private dM error;

		public void k(int code, string text)
		{
		}

		public void a(string name, int code, string text)
		{
		}

		public void f(int code, string text)
		{
		}

		public void r(int state)
		{
		}

		public void L(int code, string text)
		{
		}

		public void y(string name, string value)
		{
		}

		public void d(int code, string name, string text)
		{
		}

		public void j(string name, bool[] flags)
		{
		}

		public void O(string name, string value, string path, string domain, string expiry, bool secure)
		{
		}

		public void n(byte[] data, string name, string value, string text, bool[] flags)
		{
		}

		public void k(string text)
		{
		}

		public void f(int code)
		{
		}

		public void P(string name, int code, string text)
		{
		}

		public void n(int kind, long position, int length, byte[] data)
		{
			if (kind == 1 && error == null)
			{
				try
				{
					decoder.D(data, 0, data.Length);
				}
				catch (Exception ex)
				{
					// Only the first error is kept, wrapping non-dM exceptions in fd, and later
					// chunks are skipped.
					error = (((object)ex is dM) ? ((dM)(object)ex) : new fd(ex));
				}
			}
		}

		public void I(char[] buffer, int offset, int count)
		{
			writer.B(buffer, offset, count);
		}
	}
}
