/*
 * A record type that can be built with no arguments, from a code and text, or from text alone.
 */
namespace ODataConnector
{
	internal class FlexibleRecord : RecordBase
	{
		/// <summary>
		/// The parameterless form passes 0 to the base constructor.
		/// </summary>
		public FlexibleRecord() : base(0)
		{
		}

		public FlexibleRecord(int code, string text) : base(code, text)
		{
		}

		public FlexibleRecord(string text) : base(text)
		{
		}
	}
}
