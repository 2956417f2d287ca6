/*
 * Defines a fixed set of rounding modes as shared instances, each wrapping one integer code from 0
 * to 7. The constructor is private, so outside code can only use these instances and can compare
 * them by reference or by GetCode.
 */
namespace ConnectionProperties
{
	internal class RoundingMode
	{
		public static readonly int UpCode = 0;
		public static readonly int DownCode = 1;
		public static readonly int CeilingCode = 2;
		public static readonly int FloorCode = 3;
		public static readonly int HalfUpCode = 4;
		public static readonly int HalfDownCode = 5;
		public static readonly int HalfEvenCode = 6;
		public static readonly int UnnecessaryCode = 7;
		/// <summary>
		/// Static initializers run in textual order, so these instances must stay below the code
		/// fields; placed above them, every instance would capture code 0.
		/// </summary>
		public static readonly RoundingMode Up = new RoundingMode(UpCode);
		public static readonly RoundingMode Down = new RoundingMode(DownCode);
		public static readonly RoundingMode Ceiling = new RoundingMode(CeilingCode);
		public static readonly RoundingMode Floor = new RoundingMode(FloorCode);
		public static readonly RoundingMode HalfUp = new RoundingMode(HalfUpCode);
		public static readonly RoundingMode HalfDown = new RoundingMode(HalfDownCode);
		public static readonly RoundingMode HalfEven = new RoundingMode(HalfEvenCode);
		public static readonly RoundingMode Unnecessary = new RoundingMode(UnnecessaryCode);
		private int _code;

		private RoundingMode(int pRoundingModeCode)
		{
			_code = pRoundingModeCode;
		}

		public int GetCode()
		{
			return _code;
		}
	}
}
