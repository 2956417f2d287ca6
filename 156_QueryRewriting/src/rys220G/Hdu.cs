/*
 * Holds four text buffers, a Pbo list, an Hdg details object, two numbers and a flag, all reset by
 * C at construction. Getters hand out text3, text4, the two numbers, and the list and details
 * objects through which callers fill them.
 */
namespace rys220G
{
	internal class Hdu
	{
		private int number1;

		private bool flag;

		private int number2;

		private HgW text1 = new HgW();

		private HgW text2 = new HgW();

		private Pbo items = new Pbo();

		private HgW text3 = new HgW();

		private HgW text4 = new HgW();

		private Hdg details = new Hdg();

		public Hdu()
		{
			this.C();
		}

		private void C()
		{
			this.text1.gx();
			this.text2.gx();
			this.items.Clear();
			this.text3.gx();
			this.text4.gx();
			this.details.U();
			this.number1 = 0;
			this.flag = false;
			this.number2 = 0;
		}

		public Pbo X()
		{
			Pbo items = this.items;
			return items;
		}

		public string K()
		{
			string text = this.text3.gE();
			string result = text;
			return result;
		}

		public string r()
		{
			string text = this.text4.gE();
			string result = text;
			return result;
		}

		public Hdg U()
		{
			Hdg details = this.details;
			return details;
		}

		public int G()
		{
			int num = this.number1;
			int result = num;
			return result;
		}

		public int D()
		{
			int num = this.number2;
			int result = num;
			return result;
		}
	}
}
