/*
 * ValuePacket preset to tag 4, argument 5, flag false, indent depth 3.
 */
namespace QueryRewriting
{
	internal sealed class ExportableCertification : ValuePacket
	{
		public ExportableCertification()
		{
			SetTagWithFlag(4, 5, false);
			indentDepth = 3;
		}
	}
}
