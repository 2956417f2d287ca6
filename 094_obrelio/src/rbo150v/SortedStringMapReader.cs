/*
 * Subclass of tCC whose one constructor passes size and encoding unchanged to tCC.
 */
using System;

namespace rbo150v
{
	internal class SortedStringMapReader : tCC
	{
		public SortedStringMapReader(int size, String encoding) : base(size, encoding) 
		{
		}
	}
}
