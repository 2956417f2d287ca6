/*
 * Replays a saved feed whose URL is a fixed prefix plus the suffix set by Hq. A mem URL reads the
 * item list from context.r, and a disk URL loads it from a file with LfJ.
 */
using System;
namespace dxo150O
{
	internal sealed class LxP : LxT
	{
		private string url;

		private string suffix = "";

		private string prefix = "";

		public LxP(string baseUrl)
		{
			prefix = baseUrl;
		}

		public void Hq(string value)
		{
			suffix = value;
		}

		public void vm(LOW context, bool flag)
		{
			url = prefix + suffix;
			LfJ cache = null;
			LGY items = null;
			string path = "";
			int mode = 0;
			if (url.IndexOf("rsbcache://local/mem/") != -1)
			{
				items = (LGY)context.r.x(url);
			}
			else
			{
				if (url.IndexOf("rsbcache://local/disk/") == -1)
				{
					throw new CodedException("rsb:saved_feed", "The URL specified '" + url + "', is not a valid MelmeTro saved feed URL.");
				}
				path = LNG.F(url, "rsbcache://local/disk/".Length);
				mode = LfJ.F;
				cache = new LfJ((string)context.K.c(), LDC.FT(path));
				cache.c = mode;
				cache.B = LfJ.Q;
				cache.R(context);
				items = cache.E();
			}
			if (items == null)
			{
				throw new CodedException("rsb:saved_feed", "The feed '" + url + "' is not one of the saved feeds.");
			}
			// Example: three saved items fill the header from the first and send the other two as
			// items. item is cleared before each copy, so no fields from the previous item remain.
			if (items.R() > 0)
			{
				LVs header = context.V();
				LVs item = context.Z();
				header.vq((LVs)items.i(0), true);
				for (int i = 1; i < items.R(); i++)
				{
					LVs source = (LVs)items.i(i);
					item.nu("*");
					item.vq(source, true);
					context.VV(item);
				}
			}
		}

		public LOC HC(LOW context)
		{
			throw new CodedException("info_not_available", "Info is not available for cached calls.");
		}
	}
}
