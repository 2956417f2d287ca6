/*
 * Pairs an unsigned integer with a double pointer to signed bytes.
 */
namespace ks230A
{
	internal struct CiQ
	{
		public uint U;

		public unsafe sbyte** T;
	}
}
