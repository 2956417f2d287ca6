/*
 * Holds a flag, three strings and a string array, each read and set through its own getter and
 * setter without checks; the flag starts false and the rest start null.
 */
namespace ralvetro
{
	internal class UoY
	{
		private bool flag = false;

		private string firstText;

		private string secondText;

		private string thirdText;

		private string[] values;

		public bool t()
		{
			return this.flag;
		}

		public string M()
		{
			return this.firstText;
		}

		public string W()
		{
			return this.secondText;
		}

		public string b()
		{
			return this.thirdText;
		}

		public string[] O()
		{
			return this.values;
		}

		/// <summary>
		/// Overloads pair by parameter, not by name: W() reads secondText but W(bool) sets the
		/// flag, and t() reads the flag but t(string) sets thirdText.
		/// </summary>
		public void W(bool value)
		{
			this.flag = value;
		}

		public void L(string value)
		{
			this.firstText = value;
		}

		public void R(string value)
		{
			this.secondText = value;
		}

		public void t(string value)
		{
			this.thirdText = value;
		}

		public void X(string[] value)
		{
			this.values = value;
		}
	}
}
