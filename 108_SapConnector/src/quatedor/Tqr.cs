/*
 * Exposes request cookies from the context returned by TEg.S() as item attributes. KA reads a
 * cookie through context.Q(). Kb lists no names, so code that enumerates attributes sees none.
 * Writes are ignored.
 */
using System;
namespace quatedor
{
	 sealed class Tqr : TqY
	{
		public string O = "*";
		private TrT context = null;
		private TrV request = null;
		public Tqr(TrV owner)
		{
			V = "_cookies";
			context = TEg.S();
			request = owner;
		}
		public override TqC Kt(string pattern, bool flag)
		{
			Tqr copy = new Tqr(request);
			copy.O = pattern;
			TqC result = copy;
			return result;
		}
		public override string KA(string name, bool flag)
		{
			string prefix = "";
			string cookieName = name;
			string value = "";
			// When the name contains a colon, a prefix is taken from it. Any non-empty prefix
			// skips the lookup, and KA returns an empty string.
			int colon = name.IndexOf(':');
			if(colon != -1)
			{
				prefix = TOh.N(name, 0, colon).ToLower();
				cookieName = TOh.g(name, colon + 1);
			}
			if(prefix.Length <= 0)
			{
				if(context.Q().F(cookieName) != null)
				{
					value = context.Q().F(cookieName);
				}
			}
			// The value starts as "" and is never null, so KE reports 1 even for a missing cookie.
			string result = value;
			return result;
		}
		public override ObjectList Kb(string pattern, bool flag)
		{
			ObjectList names;
			if(pattern == null)
			{
				pattern = "*";
			}
			names = new ObjectList();
			ObjectList result = names;
			return result;
		}
		public override void Kz(string name, string value)
		{
		}
	}
}
