/*
 * Exposes the HTTP headers of the context returned by TEg.S() as item attributes. Reads go through
 * context.Q(), and writes go through context.E(). Every method checks for a null context, so
 * without one it reads nothing and writes nothing. Kt returns a copy whose K filter limits which
 * header names Kb lists.
 */
using System;
namespace quatedor
{
	 sealed class Tqd : TqY
	{
		private TrV request = null;
		private TrT context = null;
		public string K = "*";
		public Tqd(TrV owner)
		{
			request = owner;
			V = "_httpheaders";
			context = TEg.S();
		}
		public override TqC Kt(string pattern, bool flag)
		{
			Tqd copy = new Tqd(request);
			copy.K = pattern;
			TqC result = copy;
			return result;
		}
		public override string KA(string name, bool flag)
		{
			string value;
			if(context != null)
			{
				value = context.Q().S(name);
			}else{
				value = null;
			}
			return value;
		}
		public override ObjectList Kb(string pattern, bool flag)
		{
			ObjectList names;
			if(pattern == null)
			{
				pattern = "*";
			}
			names = new ObjectList();
			if(context != null)
			{
				string[] headerNames = context.Q().n();
				for(int i = 0; i < headerNames.Length; i++)
				{
					string header = headerNames[i];
					// A header is listed only if it matches both the requested pattern and the
					// copy's own K filter; K is "*" unless set by Kt.
					if(TaE.p(header, pattern) == true && TaE.p(header, K) == true)
					{
						names.Add(header);
					}
				}
			}
			ObjectList result = names;
			return result;
		}
		public override void Kz(string name, string value)
		{
			// A Content-Type write is also stored on request.K.r, case-insensitively by name,
			// before being passed on through context.E().
			if(name.ToLower().Equals("content-type") == true)
			{
				request.K.r = value;
			}
			if(context != null)
			{
				context.E().M(name, value);
			}
		}
	}
}
