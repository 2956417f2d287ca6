// ReSharper disable once CheckNamespace
namespace rxo220u {
	/// <summary>
	/// Holds one integer and five text values, each text in its own SuY. Each text is read through
	/// q and written through h, so n/Y, E/O, x/w, G()/G(string) and h/A pair up as getter and
	/// setter for the first through fifth text.
	/// </summary>
	internal class SuO
	{
		/// <summary>
		/// Starts at 0 from the constructor and changes only through p; m returns it.
		/// </summary>
		private int number;

		private SuY firstText = new SuY();
		private SuY secondText = new SuY();
		private SuY thirdText = new SuY();
		private SuY fourthText = new SuY();
		private SuY fifthText = new SuY();

		public SuO()
		{
			number = 0;
		}

		public string n()
		{
			string value = firstText.q();
			return value;
		}
		public string E()
		{
			string value = secondText.q();
			return value;
		}
		public string x()
		{
			string value = thirdText.q();
			return value;
		}
		public string G()
		{
			string value = fourthText.q();
			return value;
		}
		public string h()
		{
			string value = fifthText.q();
			return value;
		}
		public int m()
		{
			int value = number;
			return value;
		}

		public void Y(string value){firstText.h(value);}
		public void O(string value){secondText.h(value);}
		public void w(string value){thirdText.h(value);}
		public void G(string value){fourthText.h(value);}
		public void A(string value){fifthText.h(value);}
		public void p(int value){number = value;}
	}
}
