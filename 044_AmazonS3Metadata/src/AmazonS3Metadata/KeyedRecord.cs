/*
 * A sealed internal CodedException subclass that adds no members of its own.
 */
namespace AmazonS3Metadata
{
	internal sealed class KeyedRecord : CodedException
	{
		/// <summary>
		/// Passes the code and message unchanged to the base constructor.
		/// </summary>
		public KeyedRecord(int code, string message) : base(code, message) 
		{
		}
    }
}
