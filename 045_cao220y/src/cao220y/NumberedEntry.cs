/*
 * Declares a sealed subclass whose only constructor passes its number and text to nQ.
 */
namespace cao220y
{
	internal sealed class NumberedEntry : nQ
	{
		#region Constructors

		public NumberedEntry(int number, string text) : base(number, text)
		{
		}

		#endregion
	}
}
