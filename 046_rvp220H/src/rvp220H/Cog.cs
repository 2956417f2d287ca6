/*
 * Replays a saved feed whose URL is the prefix plus the suffix. Mem URLs are looked up in
 * context.U, and disk URLs are read through a CZW cache. The first saved item merges into the
 * input item, and each later item is pushed out as an output item.
 */
using System;

namespace rvp220H{
	internal sealed class Cog : CoK  {

		private string url;
		private string suffix = "";
		private string prefix = "";

		public Cog(string u) {
			prefix = u;
		}
		public void RZ(string t) {
			suffix = t;
		}
		public void NY(IlQ context, bool ju) {
			url = prefix + suffix;
			CZW cache = null;
			ICl items = null;
			string file = "";
			int mode = 0;
			// IndexOf matches the marker anywhere in the URL, and the mem marker is tested first,
			// so it wins when both are present.
			if (url.IndexOf("rsbcache://local/mem/") != -1) {
				items = (ICl)context.U.A(url);
			} else if (url.IndexOf("rsbcache://local/disk/") != -1) {
				file = ICY.J(url, "rsbcache://local/disk/".Length);
				mode = CZW.fti;
				cache = new CZW((string)context.fvf.e(),Ctt.OA(file));
				cache.N = Ctt.OA(file);
				cache.Q = mode;
				cache.B = CZW.X;
				cache.jB(context);
				items = cache.b();
			} else {
				throw new SFC("rsb:saved_feed","The URL specified '" + url + "', is not a valid MelmeTro saved feed URL.");
			}
			if (null != items) {
				// An empty list produces nothing and no error; only a null list is reported as an
				// unknown feed.
				if (items.l() > 0) {
					CZM input = context.u();
					CZM output = context.q();
					input.NZ((CZM)items.I(0), true);
					for (int index = 1; index < items.l(); index++) {
						CZM item = (CZM)items.I(index);
						output.jO("*");
						output.NZ(item, true);
						context.ib(output);
					}
				}
			}
			else {
				throw new SFC("rsb:saved_feed","The feed '" + url + "' is not one of the saved feeds.");
			}
		}
		public IlK jv(IlQ b4) {
			throw new SFC("info_not_available","Info is not available for cached calls.");
		}
	}
}
