/*
 * Record built on NamedValueBase, created by passing a number and text straight to the base
 * constructor.
 */
namespace App.Reporting
{
	internal class NumberedRecord : NamedValueBase
	{
		public NumberedRecord(int number, string text)
			: base(number, text)
		{
		}
	}
}
