/*
 * A sealed class holds two public integer fields, both starting at zero until assigned.
 */
namespace dpp230u {
	sealed class WBT
	{
		public int i;
		public int P;
	}
}
