/*
 * Returns the input name unchanged unless the culture argument equals Localization.JapaneseCulture
 * and the shared alias table gives a value that passes the StringUtil.yv check.
 */
using System;
using dlb211e;
namespace QueryEngine{
	internal class CachedNameResolver: ErrorCatalogBase{
		
		protected internal CachedNameResolver()
		{
			aliases = new SynchronizedTable<String, String>();
		}
		
		public static CachedNameResolver Instance = new CachedNameResolver();
		private SynchronizedTable<String, String> aliases = null;

		public String ResolveName(String t, String i)
		{
			String input = i;
			if (t.Equals(Localization.JapaneseCulture))
			{
				String i_A = aliases.GetItem(i);
				if (!StringUtil.yv(i_A))
				{
					input = i_A;
				}
			}
			return input;
		}
	}
}
