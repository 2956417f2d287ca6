/*
 * ValuePacket preset to tag 24, argument 1, flag false, indent depth 3.
 */
namespace QueryRewriting
{
	internal sealed class PreferredKeyServer : ValuePacket
	{
		public PreferredKeyServer()
		{
			SetTagWithFlag(24, 1, false);
			indentDepth = 3;
		}
	}
}
