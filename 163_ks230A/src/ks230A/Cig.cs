/*
 * Three ints followed by a double pointer to untyped data.
 */
using System.Runtime.CompilerServices;

namespace ks230A
{
	internal struct Cig
	{
		internal int b;

		internal int q;

		internal int A;

		internal unsafe void** R;
	}
}
