/*
 * Holds one string value and five boolean flags, all starting null or false, with no behavior.
 */
namespace Deps
{
	internal class OptionState
	{
		public string Value = null;

		public bool FirstFlag = false;

		public bool SecondFlag = false;

		public bool ThirdFlag = false;

		public bool FourthFlag = false;

		public bool FifthFlag = false;
	}
}
