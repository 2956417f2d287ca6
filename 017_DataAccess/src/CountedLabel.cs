/*
 * Adds no members beyond three constructors that pass their arguments to CountedText.
 */
namespace DataAccess
{
	internal class CountedLabel: CountedText
	{
		public CountedLabel() : base(0) { }
		public CountedLabel(int c, string e) : base(c, e) { }
		public CountedLabel(string c) : base(c) { }
	}// CountedLabel
}// DataAccess
