using System;
using System.Web;
using rro150C;

namespace rro150C
		{
		/// <summary> datasource is a container of HTTP request headers </summary>
	/// <remarks>
	/// datasource uses the containing item's attribute name as the header name
	/// </remarks>
	/// <seealso cref="WWI">
	/// </seealso>
	sealed class WWQ:WWI
	{
		private WBK context = null;
		private WBS exchange = null;
		
		public string E = "*";
		
		public WWQ(WBK context)
		{
			this.context = context;
			T = "_httpheaders";
			exchange = WPZ.b();
		}
		
		public override WWu HL(string name, bool flag)
		{
			WWQ copy = new WWQ(context);
			copy.E = name;
			return copy;
		}
		
		public override string He(string name, bool flag)
		{
			if (exchange == null)
				return null;

            return exchange.u().T(name);
		}
		
		public override WgM HN(string pattern, bool flag)
		{
			if (pattern == null)
			{
				pattern = "*";
			}
			
			WgM names = new WgM();
			if (exchange != null)
			{
				foreach (string header in exchange.u().W())
				{
					if (WrB.c(header, pattern) && WrB.c(header, E))
					{
						names.Add(header);
					}
				}
			}
			return names;
		}

		public override void  HR(string name, string value)
		{
			if (name.ToLower().Equals("content-type"))
			{
				context.bll.bgh = value;
			}
			if (exchange != null)
			{
				exchange.a().l(name, value);
			}
		}
	}
}
