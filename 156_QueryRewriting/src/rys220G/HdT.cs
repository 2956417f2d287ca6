namespace rys220G
{
	/// <summary>
	/// The type name defaults to CHAR on construction, and the flag and counters start at false and
	/// zero.
	/// </summary>
	internal class HdT
	{
		private bool flag;

		private int number1;

		private int number2;

		private HgW text1 = new HgW();

		private HgW text2 = new HgW();

		private HgW typeName = new HgW();

		public HdT()
		{
			this.C();
		}

		private void C()
		{
			this.text1.gx();
			this.text2.gx();
			this.typeName.e("CHAR");
			this.flag = false;
			this.number1 = 0;
			this.number2 = 0;
		}

		public string I()
		{
			string text = this.text1.gE();
			string result = text;
			return result;
		}

		public bool K()
		{
			bool result = this.flag;
			return result;
		}
	}
}
