/*
 * A struct whose StructLayout attribute fixes its size at 512 bytes; its fields fill the start in
 * declaration order, and the remaining bytes are unnamed padding.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ks230A
{
	[StructLayout(LayoutKind.Sequential, Size = 512)]
	internal struct Ciu
	{
		public unsafe char* p;

		public unsafe char* E;

		public uint W;

		public uint H;

		public uint O;

		public unsafe void* eui;

		public uint M;
	}
}
