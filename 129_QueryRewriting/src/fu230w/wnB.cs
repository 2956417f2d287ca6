/*
 * A tree node that stores a name and value set by its constructor, child nodes in g, attributes in
 * P, plus the fields d, J, O and L, and can copy itself in depth.
 */
namespace fu230w
{
    using GovT23;

    internal class wnB
	{
		public wwS<wnB> g = new wwS<wnB>();

		public wwS<wnm> P = new wwS<wnm>();

		public string A = "";

		public string W = "";

		public string i = "";

		public string E = "";

		public int d = -1;

		public bool J = false;

		public bool O = false;

		public bool L = false;

		public wnB()
		{
		}

		public wnB(string name, string value)
		{
			this.A = name;
			this.W = value;
		}

		/// <summary>
		/// Copies the flags and d, then copies each child through its own G, which recurses down
		/// the whole subtree, and copies each attribute through w.
		/// </summary>
		public wnB G()
		{
			wnB copy = new wnB(this.A, this.W);

			copy.L = this.L;
			copy.O = this.O;
			copy.d = this.d;
			copy.J = this.J;
			for (int index = 0;index < this.g.Q();index++)
			{
				copy.g.Add(this.g.G(index).G());
			}
			for (int index = 0;index < this.P.Q();index++)
			{
				copy.P.Add(this.P.G(index).w());
			}
			return copy;
		}
	}
}
