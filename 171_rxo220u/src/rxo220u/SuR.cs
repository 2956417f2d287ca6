// ReSharper disable once CheckNamespace
namespace rxo220u {
	/// <summary>
	/// Holds an integer set to 0 and six SuY texts, but declares no member that reads or writes any
	/// of them.
	/// </summary>
	internal class SuR
	{
		private int number;
		private SuY firstText = new SuY();
		private SuY secondText = new SuY();
		private SuY thirdText = new SuY();
		private SuY fourthText = new SuY();
		private SuY fifthText = new SuY();
		private SuY sixthText = new SuY();

		public SuR()
		{
			number = 0;
		}
	}
}
