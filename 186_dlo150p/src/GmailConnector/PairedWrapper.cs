/*
 * A sealed pair type that only forwards both objects to its base constructor.
 */
namespace GmailConnector
{
	internal sealed class PairedWrapper : PairBase
	{
		public PairedWrapper(object first, object second) : base(first, second)
		{
		}
	}
}
