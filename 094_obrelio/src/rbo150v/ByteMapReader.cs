/*
 * Subclass of tCC whose constructors only forward their arguments to it.
 */
using System;

namespace rbo150v
{
	internal class ByteMapReader : tCC
	{
		/// <summary>
		/// Passes a size of zero to tCC.
		/// </summary>
		public ByteMapReader() : base(0)
		{
		}

		public ByteMapReader(int size, String encoding) : base(size, encoding)
		{
		}

		public ByteMapReader(String encoding) : base(encoding)
		{
		}
	}
}
