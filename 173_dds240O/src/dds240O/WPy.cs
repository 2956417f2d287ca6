/*
 * Pairs a string with a Wyz plus a public int p; Clone copies v and R but leaves p at 0.
 */
namespace dds240O
{
	internal sealed class WPy : dOt
	{
		public string v = "";

		public Wyz R = null;

		public int p = 0;

		public WPy(string s, Wyz wyz)
		{
			v = s;
			this.R = wyz;
		}

		public override object Clone()
		{
			return new WPy(v, this.R);
		}
	}
}
