/*
 * Mutable record of three strings, a bool and a jWj item that J() reads and h() replaces; PTG
 * keeps one as its binding.
 */
using dwk6j;

namespace dgp230B
{
	public class PTu
	{
		public string G = null;
		public string f = null;
		public string x = "";
		public bool e = true;
		private jWj item;

		public PTu(jWj item)
		{
			this.item = item;
		}

		public jWj J()
		{
			jWj result = this.item;
			return result;
		}

		public void h(jWj value)
		{
			this.item = value;
		}
	}
}
