/*
 * An int, two unsigned ints and a wide character pointer.
 */
namespace ks230A
{
	internal struct Ciw
	{
		public int D;

		public uint F;

		public uint h;

		public unsafe char* H;
	}
}
