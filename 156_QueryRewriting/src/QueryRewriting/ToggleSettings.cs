/*
 * Holds ten independent boolean options as public fields, each false until a caller sets it.
 */
namespace QueryRewriting
{
	internal class ToggleSettings
	{
		public bool OptionOne;

		public bool OptionTwo;

		public bool OptionThree;

		public bool OptionFour;

		public bool OptionFive;

		public bool OptionSix;

		public bool OptionSeven;

		public bool OptionEight;

		public bool OptionNine;

		public bool OptionTen;
	}
}
