/*
 * Builds an RSS 2.0 document into a text buffer and flushes it to a response stream after every
 * call. The header, namespace declarations, channel data and optional list info are written once,
 * lazily, by whichever of pW, ai or qz runs first. pW then adds one entry per item, ai closes
 * channel and rss, and qz adds error code and message elements. aT must run before the header is
 * written for the chosen operation to appear in it.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;



namespace oto220r {
internal sealed class WgL : WmV, JSN{
	/// <summary>
	/// Writes a sort element for each attribute name of item that contains a colon and whose prefix
	/// yields a non-null namespace from Ji. Other names are skipped. A null item writes nothing,
	/// not even treatAs.
	/// </summary>
	private void WriteListInfo(WPN item) {
		if(item == null)
			return;
		output.JY("<ls:treatAs>list</ls:treatAs>\n");
		output.JY("<ls:listinfo>\n");
		WgZ names = item.NN("*");
		for(int idx = 0; idx < names.G(); idx++) {
			string attr = (string)names.P(idx);
			int colon = attr.IndexOf(':');
			if(colon != -1) {
				string ns = item.Ji(Wdm.P(attr, 0, colon));
				if(ns != null) {
					attr = Wdm.r(attr, colon + 1);
					output.JY("<ls:sort ns=\"" + ns + "\" label=\"" + attr + "\" RSBCXMLElement=\"" + attr + "\"/>\n");
				}
			}
		}
		output.JY("</ls:listinfo>\n");

	}
	private bool headerWritten = false;
	public WPN czv = null;
	public WHH t = null;
	private WdK output = new WdK();
	private WKC operation = null;
	private WCX nsDecl = new WCX();
	private Wdb namespaces = new Wdb();

	/// <summary>
	/// Fixed prefixes are recorded in namespaces as they are written, so a prefix from czv's nT()
	/// map is declared only when not already present, which avoids duplicate xmlns attributes.
	/// </summary>
	private void WriteHeader(WKR context, WPN item) {
		headerWritten=true;
		output.JY("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
		output.JY("<rss version=\"2.0\" " );
		output.JY( "xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\" ");
		output.JY("xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005\" ");
		output.JY("xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");
		namespaces.H("rsb", "xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\"");
		output.JY("xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\" ");
		namespaces.H("x", "xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");

		namespaces.H("ls", "xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005");
		namespaces.H("dc", "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");

		if(context != null && czv==null) {
			czv = context.nF();
		}
		if(czv != null) {
			czv.ck("rss:generator", WCK.S("MelmeTro - http://www.melmetro.com"));
			Wdb declared = czv.nT();
			Wdt prefixes = WCK.dx(declared);
			while(prefixes.ng()) {
				string prefix = (string)prefixes.nn();
				string uri = (string)declared.w(prefix);
				nsDecl.f(prefix, uri);
				if(namespaces.w(prefix) == null) {
					namespaces.H(prefix, nsDecl.e);
					output.JY(" " + nsDecl.e);
				}
			}
			output.JY(WCK.C(czv,namespaces,false));
		}
		if(item != null) {
			output.JY(WCK.C(item,namespaces,false));
		}
		output.JY(">");
		output.JY("<channel>\n");
		// List info is written when rss:treatas is absent or equals "list". When the value is
		// present, it is then cleared on czv before the channel is built from czv.
		if(czv != null && czv.ch("rss:treatas", false)  != null) {
			if(czv.cX("rss:treatas", false).Equals("list")) {
				WriteListInfo(item);
			}
			czv.cD("rss:treatas", null);
		} else {
			WriteListInfo(item);
		}
		if(operation != null)
			output.JY(operation.y());
		if(czv != null) {
			Wgm channel = new Wgm(namespaces, true, czv);
			channel.t = false;
			output.JY(channel.w());
		} else {
			output.JY("<generator>" + WCK.S("MelmeTro - http://www.melmetro.com") + "</generator>");
		}
	}
	public void pW(WKR context, WPN item) {
		if(!headerWritten) {
			WriteHeader(context,item);
			headerWritten = true;
		}
		Wgm entry = new Wgm(namespaces, false, item);
		if(context!=null && !context.cwq.Y) entry.t = false;
		output.JY(entry.w());
		WriteResponse(context);
	}
	public void ai(WKR context) {
		if(!headerWritten) {
			WriteHeader(context,null);
			headerWritten=true;
		}
		output.JY("</channel>\n");
		output.JY("</rss>\n");
		WriteResponse(context);
	}
	/// <summary>
	/// Sends the buffer, converted by WPU.I, to t, or to context.a when t is null, then starts a
	/// new buffer, so each flush carries only text added since the previous one. With neither
	/// stream, the text is discarded. Any failure becomes an Sq with code rsb:rss_repsonse.
	/// </summary>
	private void WriteResponse(WKR context) {
		try {
			byte[] data = null;
			WHH stream = t;
			data = WPU.I(output.ToString());
			if(stream == null && context!=null && context.a!=null)
				stream = context.a;
			if(stream != null){
				stream.aL(data);
				stream.oX();
			}
			output = new WdK();
		} catch(Exception ex) {
			throw new Sq("rsb:rss_repsonse","Unable to write RSS to the response." +
													"The write failed because of the following error." +
													WRX.N(ex));
		}
	}
	/// <summary>
	/// If no header exists yet, the error text is made the channel title and description before the
	/// header is built, so the error appears in the feed itself.
	/// </summary>
	public void qz(WKR context,  Sq error){
		string message = "";
		message += error.l();
		if(!headerWritten) {
			WgP.N();
			if(context != null && czv==null) {
				czv = context.nF();
			}
			czv.cW("rss:title", "Error: " + message);
			czv.cW("rss:description", "Error Code: " + error.d() + " -- Error Description: " + message);
			WriteHeader(context, null);
			headerWritten = true;
		}
		this.output.JY("<rsb:ecode>" + WCK.S(error.d()) + "</rsb:ecode>" );
		this.output.JY("<rsb:emessage>" + WCK.S(message) + "</rsb:emessage>" );
		WriteResponse(context);
	}
	public void aT(WKR context) {
		if(this.czv == null)
			this.czv = context.nF();
		if(context.cwq.n.C() > 0) {
			Wgt op = (Wgt) context.cwq.n.r();
			if(op != null) {
				this.operation = op.K();
			}
		} else {
			string opName = this.czv.cX("_opname", false);
			if(opName != null)
				this.operation = (WKC)context.cwq.D.w(opName);
		}
	}
}
}
