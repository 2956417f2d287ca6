/*
 * ValuePacket preset to tag 10, argument 4, flag false, indent depth 3.
 */
namespace QueryRewriting
{
	internal sealed class Placeholder : ValuePacket
	{
		public Placeholder()
		{
			SetTagWithFlag(10, 4, false);
			indentDepth = 3;
		}
	}
}
