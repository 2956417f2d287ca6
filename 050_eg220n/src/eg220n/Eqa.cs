/*
 * Pairs an integer kind, such as erh (1) or X (2), with a list of columns, which defaults to a new
 * empty list.
 */
namespace eg220n
{
	internal class Eqa
	{
		public Eqa(int kind) : this(kind, new EIT<EIJ>())
		{
		}

		public Eqa(int kind, EIT<EIJ> items)
		{
			this.kind = kind;
			this.items = items;
		}

		public int B()
		{
			int result = this.kind;
			return result;
		}

		public EIT<EIJ> e()
		{
			EIT<EIJ> result = this.items;
			return result;
		}

		public static readonly int erh = 1;

		public static readonly int X = 2;

		private readonly int kind;

		private readonly EIT<EIJ> items;
	}
}
