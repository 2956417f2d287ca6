/*
 * Derives from CountedText with one constructor forwarding both arguments unchanged.
 */
namespace DataAccess
{
	internal class SizedText : CountedText
	{
		public SizedText(int c, string e) : base(c, e) { }
	}// SizedText
}// DataAccess
