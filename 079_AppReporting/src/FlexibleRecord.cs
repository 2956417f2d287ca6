/*
 * Record built on NamedValueBase that can be created empty, from text alone, or from a number with
 * text.
 */
namespace App.Reporting
{
	internal class FlexibleRecord : NamedValueBase
	{
		public FlexibleRecord()
			: base(0)
		{
		}

		public FlexibleRecord(int number, string text)
			: base(number, text)
		{
		}

		public FlexibleRecord(string text)
			: base(text)
		{
		}
	}
}
