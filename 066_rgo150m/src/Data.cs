/*
 * DuH subclass with no added members, the plain data ContentInfo reads for the data OID.
 */
namespace rgo150m
{
	internal sealed class Data : DuH
	{

		public Data()
		{
		}
	}
}
