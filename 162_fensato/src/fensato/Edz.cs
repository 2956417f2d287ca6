/*
 * Reads through an ECy stream, with each EJW override forwarding to a single stream call. qk
 * reports whether stream.M() is above zero, and yG reads count bytes into a fresh buffer that is
 * then dropped.
 */
using System.Runtime.CompilerServices;

namespace fensato
{
	internal class Edz : EJW
	{
		private ECy stream;

		override public void qq()
		{
			stream.w();
		}
		override public void qx()
		{
			stream.j();
		}
		override public void ys(int count)
		{
			stream.s(count);
		}

		override public int qv()
		{
			int result = stream.M();
			return result;
		}

		override public bool qk()
		{
			bool result = stream.M() > 0;
			return result;
		}

		override public void yG(int count)
		{

			byte[] buffer = new byte[count];
			stream.e(buffer, count);

		}

		override public int Jy(byte[] buffer, int offset, int count)
		{

			int read = stream.s(buffer, offset, count);

			return read;

		}

	}

}
