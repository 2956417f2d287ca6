namespace rys220G
{
	/// <summary>
	/// Its state is only filled by I(); the fields are read back through K, b and p.
	/// </summary>
	internal class Hdy
	{
		private bool flag;

		private int number1;

		private int number2;

		private HgW text1 = new HgW();

		private HgW text2 = new HgW();

		private HgW typeName = new HgW();

		private HgW text3 = new HgW();

		private HgW text4 = new HgW();

		private Pbo items1 = new Pbo();

		private Pbo items2 = new Pbo();

		public Hdy()
		{
			this.I();
		}

		private void I()
		{
			this.text1.gx();
			this.text2.gx();
			// The type name defaults to CHAR; everything else starts empty or zero.
			this.typeName.e("CHAR");
			this.text3.gx();
			this.text4.gx();
			this.items1.Clear();
			this.items2.Clear();
			this.flag = false;
			this.number1 = 0;
			this.number2 = 0;
		}

		public string K()
		{
			string text = this.text3.gE();
			string result = text;
			return result;
		}

		public Pbo b()
		{
			Pbo items = this.items2;
			return items;
		}

		public bool p()
		{
			bool result = this.flag;
			return result;
		}
	}
}
