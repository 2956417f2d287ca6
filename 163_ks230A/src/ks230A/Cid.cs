/*
 * Pairs an int with an embedded CiN, which itself embeds a CiQ.
 */
namespace ks230A
{
	internal struct Cid
	{
		public int B;

		public CiN a;
	}
}
