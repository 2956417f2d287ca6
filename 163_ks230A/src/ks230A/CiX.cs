/*
 * Three char pointers, each followed by an int, plus one final int.
 */
namespace ks230A
{
	internal struct CiX
	{
		public unsafe char* X;

		public int K;

		public unsafe char* A;

		public int c;

		public unsafe char* p;

		public int h;

		public int L;
	}
}
