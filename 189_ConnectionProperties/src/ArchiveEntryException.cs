/*
 * Exception raised with fixed error code 310 and a caller-supplied message.
 */
namespace ConnectionProperties
{
	internal sealed class ArchiveEntryException : EdiException
	{
		public ArchiveEntryException(string message) : base(310, message)
		{
		}
	}
}
