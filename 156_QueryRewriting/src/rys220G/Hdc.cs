/*
 * Holds eighteen text buffers, six integers and one flag as a record that callers fill in. Each
 * text setter hands its value to the buffer's e and returns that result. Each number or flag
 * setter stores its value and returns 0. Only text6 and text12 can be read back, through Y and T.
 * b clears every buffer and zeroes every number and the flag, so one instance can be refilled for
 * the next record.
 */
namespace rys220G
{
	internal class Hdc
	{
		private int number1;

		private bool flag;

		private int number2;

		private int number5;

		private int number6;

		private int number3;

		private int number4;

		/// <summary>
		/// Setter names follow no pattern: e fills text1, K fills text6, BN fills text12 and eS
		/// fills text18, so check the body before assuming which buffer a setter writes.
		/// </summary>
		private HgW text1 = new HgW();

		private HgW text2 = new HgW();

		private HgW text3 = new HgW();

		private HgW text4 = new HgW();

		private HgW text5 = new HgW();

		private HgW text6 = new HgW();

		private HgW text7 = new HgW();

		private HgW text8 = new HgW();

		private HgW text9 = new HgW();

		private HgW text10 = new HgW();

		private HgW text11 = new HgW();

		private HgW text12 = new HgW();

		private HgW text13 = new HgW();

		private HgW text14 = new HgW();

		private HgW text15 = new HgW();

		private HgW text16 = new HgW();

		private HgW text17 = new HgW();

		private HgW text18 = new HgW();

		/// <summary>
		/// Reads back what K stored in text6.
		/// </summary>
		public string Y()
		{
			string text = this.text6.gE();
			string result = text;
			return result;
		}

		/// <summary>
		/// Reads back what BN stored in text12.
		/// </summary>
		public string T()
		{
			string text = this.text12.gE();
			string result = text;
			return result;
		}

		public int e(string value)
		{
			int result = this.text1.e(value);
			return result;
		}

		public int a(string value)
		{
			int result = this.text2.e(value);
			return result;
		}

		public int S(string value)
		{
			int result = this.text3.e(value);
			return result;
		}

		public int I(string value)
		{
			int result = this.text4.e(value);
			return result;
		}

		public int U(string value)
		{
			int result = this.text5.e(value);
			return result;
		}

		/// <summary>
		/// The number setters only store their value and always return 0. w sets number1, N sets
		/// number2, Z sets number3, Be sets number4, Ba sets number5 and BS sets number6.
		/// </summary>
		public int w(int value)
		{
			this.number1 = value;
			int result = 0;
			return result;
		}

		public int K(string value)
		{
			int result = this.text6.e(value);
			return result;
		}

		public int f(bool value)
		{
			this.flag = value;
			int result = 0;
			return result;
		}

		public int N(int value)
		{
			this.number2 = value;
			int result = 0;
			return result;
		}

		public int Z(int value)
		{
			this.number3 = value;
			int result = 0;
			return result;
		}

		public int Be(int value)
		{
			this.number4 = value;
			int result = 0;
			return result;
		}

		public int Ba(int value)
		{
			this.number5 = value;
			int result = 0;
			return result;
		}

		public int BS(int value)
		{
			this.number6 = value;
			int result = 0;
			return result;
		}

		public int BI(string value)
		{
			int result = this.text7.e(value);
			return result;
		}

		public int BU(string value)
		{
			int result = this.text8.e(value);
			return result;
		}

		public int Bw(string value)
		{
			int result = this.text9.e(value);
			return result;
		}

		public int BK(string value)
		{
			int result = this.text10.e(value);
			return result;
		}

		public int Bf(string value)
		{
			int result = this.text11.e(value);
			return result;
		}

		public int BN(string value)
		{
			int result = this.text12.e(value);
			return result;
		}

		public int BZ(string value)
		{
			int result = this.text13.e(value);
			return result;
		}

		public int eP(string value)
		{
			int result = this.text14.e(value);
			return result;
		}

		public int eB(string value)
		{
			int result = this.text15.e(value);
			return result;
		}

		public int ee(string value)
		{
			int result = this.text16.e(value);
			return result;
		}

		public int ea(string value)
		{
			int result = this.text17.e(value);
			return result;
		}

		public int eS(string value)
		{
			int result = this.text18.e(value);
			return result;
		}

		/// <summary>
		/// Clears all eighteen buffers, zeroes number1 to number6 and resets the flag, then returns
		/// 0. The class has no constructor that calls it, so a new instance starts from the field
		/// initialisers.
		/// </summary>
		public int b()
		{
			this.text1.gx();
			this.text2.gx();
			this.text3.gx();
			this.text4.gx();
			this.text5.gx();
			this.number1 = 0;
			this.text6.gx();
			this.flag = false;
			this.number2 = 0;
			this.number3 = 0;
			this.number4 = 0;
			this.text7.gx();
			this.text8.gx();
			this.text9.gx();
			this.text10.gx();
			this.number5 = 0;
			this.text11.gx();
			this.number6 = 0;
			this.text12.gx();
			this.text13.gx();
			this.text14.gx();
			this.text15.gx();
			this.text16.gx();
			this.text17.gx();
			this.text18.gx();
			int result = 0;

			return result;
		}
	}
}
