/*
 * ValuePacket preset to tag 23, argument 4, flag false, indent depth 3.
 */
namespace QueryRewriting
{
	internal sealed class KeyServerPreferences : ValuePacket
	{
		public KeyServerPreferences()
		{
			SetTagWithFlag(23, 4, false);
			indentDepth = 3;
		}
	}
}
