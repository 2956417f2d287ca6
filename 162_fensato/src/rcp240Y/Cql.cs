/*
 * A concrete COz that forwards each listing call straight to the COF source given to its
 * constructor, with tr doing nothing. The static constructor fills Q once with two reserved
 * internal names when the class is first used.
 */
using System;

namespace rcp240Y
{
	internal sealed class Cql : COz {
		public static KJV<String> Q = null;

		static Cql() {
			Q = new KJV<String>();
			Q.Add("____INTERNAL_TYPE");
			Q.Add("____SOURCE_COLLECTION");
		}

		public Cql(COF source) : base(source) { }

		public override void tr() { }

		public override GFK[] tl()
		{
			GFK[] result = F.Ns();
			return result;
		}

		public override GGw[] yJ(String name) {
			GGw[] result = F.yy(name);
			return result;
		}

		public override GCy[] tw()
		{
			GCy[] result = F.tx();
			return result;
		}

		public override GCu[] ys(String name) {
			GCu[] result = F.yN(name);
			return result;
		}

		public override GFK[] tB()
		{
			GFK[] result = F.NZ();
			return result;
		}
	}
}
