/*
 * A request listener that only acts on body data. Chunks of kind 1 are fed to decoder, and the
 * decoded characters go through Q to output.B. All other callbacks do nothing.
 */
using System;
namespace rxo220u
{
	internal class SVp : cl, cd, Bh
	{
		private Sf output;
		private pI decoder;
		private Af error;
		public void u(int a, string b)
		{
		}
		public void e(string a, int b, string c)
		{
		}
		public void k(int a, string b)
		{
		}
		public void v(int a)
		{
		}
		public void M(int a, string b)
		{
		}
		public void J(string a, string b)
		{
		}
		public void o(int a, string b, string c)
		{
		}
		public void F(string a, bool[] b)
		{
		}
		public void W(string a, string b, string c, string d, string g, bool i)
		{
		}
		public void s(byte[] a, string b, string c, string d, bool[] g)
		{
		}
		public void u(string a)
		{
		}
		public void k(int a)
		{
		}
		public void r(string a, int b, string c)
		{
		}
		public void s(int kind, long offset, int length, byte[] data)
		{
			if (kind == 1 && error == null)
			{
				try
				{
					decoder.Y(data, 0, data.Length);
				}
				catch (System.Exception ex)
				{
					// Only the first failure is kept, with non-Af exceptions wrapped in pS. After
					// that, later chunks are skipped.
					error = ex is Af ? (Af)ex : new pS(ex);
				}
			}
		}
		public void Q(char[] chars, int offset, int count)
		{
			output.B(chars, offset, count);
		}
	}
}
