// ReSharper disable once CheckNamespace
namespace rxo220u {
	/// <summary>
	/// Holds two flags set false and six SuY texts. q, h, Y and d read the first through fourth
	/// text, and their string overloads write it. extraText, lastText and both flags have no
	/// accessor.
	/// </summary>
	internal class Suf
	{
		private bool firstFlag;
		private bool secondFlag;

		private SuY firstText = new SuY();
		private SuY extraText = new SuY();
		private SuY secondText = new SuY();
		private SuY thirdText = new SuY();
		private SuY fourthText = new SuY();
		private SuY lastText = new SuY();

		public Suf()
		{
			firstFlag = false;
			secondFlag = false;
		}

		public string q()
		{
			string value = firstText.q();
			return value;
		}
		public string h()
		{
			string value = secondText.q();
			return value;
		}
		public string Y()
		{
			string value = thirdText.q();
			return value;
		}
		public string d()
		{
			string value = fourthText.q();
			return value;
		}

		public void q(string value){firstText.h(value);}
		public void h(string value){secondText.h(value);}
		public void Y(string value){thirdText.h(value);}
		public void d(string value){fourthText.h(value);}
	}
}
