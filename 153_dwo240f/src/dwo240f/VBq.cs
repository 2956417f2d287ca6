/*
 * Wraps a VVO request to record response headers in a map returned by F: names are lowercased and
 * repeated headers joined with commas, so two values a and b give "a,b", except names LA.NL
 * matches to Set-Cookie, which are not stored.
 */
using System;

namespace dwo240f
{
	internal sealed class VBq : VVV
	{
		private readonly Wu contentTypeHandler;
		private bool ignoreContentType;
		private readonly DPL<string, string> headers = new DPL<string, string>();
		public VBq(VVO request, Wu handler) : base(request)
		{
			this.contentTypeHandler = handler;
		}
		public void Q(bool value)
		{
			ignoreContentType = value;
		}
		public override void gJ(string name, string value)
		{
			base.gJ(name, value);
			if (!LA.NL(name, "Set-Cookie"))
			{
				if (headers.ContainsKey(name.ToLower()))
				{
					value = headers.S(name.ToLower()) + "," + value;
				}
				headers.e(name.ToLower(), value);
			}
			// Content-Type is matched case-insensitively and passed on to choose the parser, unless
			// ignoreContentType is set.
			if (this.contentTypeHandler != null && !ignoreContentType && name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
			{
				this.contentTypeHandler.p(value);
			}
		}
		public DPL<string, string> F()
		{
			return headers;
		}
	}
}
