/*
 * Shared setup for the request operations. mj stores the input in n, the XML flag in e, baseurl in
 * Y and rm() in F. It builds u with dt from the flag, dk from mediaType and an OAuth header from
 * accesstoken, and creates D on u with ctc attached through N. h checks D.U() against xml or json
 * as chosen by e, so it belongs after the request call.
 */
using evdefen.util;
using System;
using evdefen.core.data.streams;
using evdefen.core.host;
namespace fn200a
{
	internal class ppQ
	{
		public void ua(WhO input, bool useXml)
		{
			// ua ties the media type to the flag. Subclasses that call mj directly can pass
			// another type, such as image/jpg or form-urlencoded, or null.
			mj(input, useXml, useXml ? "application/xml" : "application/json");
		}
		public void mj(WhO input, bool useXml, string mediaType)
		{
			n = input;
			e = useXml;
			Y = n.sO("baseurl");
			F = n. rm();
			u = new WR(n. rm());
			u.dt("application/" + (useXml ? "xml" : "json"));
			u.dk(mediaType);
			u.ds("OAuth " + input.sO("accesstoken"));
			ctc = new Wy();
			D = new Wm(u);
			D.N(ctc);
		}
		protected internal void h()
		{
			string contentType = (string)D.U();
			string typeName = e ? "xml" : "json";
			string msg = e ? "Invalid XML markup. Expected xml, but instead found [{0}]." : "Invalid JSON markup. Expected json, but instead found [{0}].";
			// A null content type passes. Any other value without the expected word, such as
			// text/html when e is true, raises a 500 error through Bj.v.
			if (contentType != null && !contentType.Contains(typeName))
			{
					string code = "500";
					object[] args = new object[] {contentType};
					throw Bj.v(code, msg, args);
			}
		}
		protected internal WhO n = null;
		protected internal WLn F = null;
		protected internal string Y = "";
		protected internal bool e = false;
		protected internal WR u = null;
		protected internal Wy ctc = null;
		protected internal Wm D = null;
	}

}
