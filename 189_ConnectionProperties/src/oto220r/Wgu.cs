/*
 * Implements the set keyword, which assigns an attribute value, a namespace, or a copy of another
 * item onto a context item. The element constructor parses attributes into WPR expressions, and
 * the string constructor takes them directly. G then resolves the target item and applies the
 * attr, ns and copyfrom steps in that order. Jh supplies the value, and subclasses such as Wgb
 * override it. ac emits equivalent Java-style code through x.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;



namespace oto220r {
internal class WgU : WHN{
    internal static WXL czy = new WXL("set", "rsb:set", "api:set", "arc:set");
	private WPR attrExpr;
	private WPR copyFromExpr;
	private WPR itemExpr;
	private WPR nsExpr;
	/// <summary>
	/// N is the element and is left null by the string constructor. O is the raw value attribute,
	/// and when set it replaces running the element's children.
	/// </summary>
	protected internal WPJ N;
	protected internal string O;
	private string name = null;
	public WgU(WPJ element) {
		N = element;
		name = czy.r(element);
		string item = null;
		string attr = null;
		string value = null;
		string ns = null;
		string copyFrom = null;
		Wdt attrs = N.ctr.d();
		while(attrs.ng()) {
			WRV attribute = (WRV)attrs.nn();
			string attrName = attribute.A();
			string attrValue = attribute.G();
			if(attrName.Equals("item")) {
				item = attrValue;
			} else if(attrName.Equals("attr")) {
				attr = attrValue;
			} else if(attrName.Equals("value")) {
				value = attrValue;
			} else if(attrName.Equals("ns")) {
				ns = attrValue;
			} else if(attrName.Equals("copyfrom")) {
				copyFrom = attrValue;
			} else {
				throw new WHq(on(), "Unknown attribute \"" + attrName + "\".", N);
			}
		}
		Init(item, attr, value, ns, copyFrom);
	}
	/// <summary>
	/// Used by setm for each parsed line. Because N stays null, WPR expressions get a null element
	/// and Jh never runs children.
	/// </summary>
	public WgU(string keywordName, string item, string attr, string value, string ns, string copyFrom) {
		name = keywordName;
		Init(item, attr, value, ns, copyFrom);
	}
	/// <summary>
	/// At least one of attr or item is required, and copyfrom cannot be combined with attr. A value
	/// or ns alone fails the first rule.
	/// </summary>
	private void Init(string item, string attr, string value, string ns, string copyFrom) {
		if(item != null) {
			itemExpr = new WPR(item, N);
		}
		if(attr != null) {
			this.attrExpr = new WPR(attr, N);
		}
		if(value != null) {
			O = value;
		}
		if(ns != null) {
			nsExpr = new WPR(ns, N);
		}
		if(copyFrom != null) {
			copyFromExpr = new WPR(copyFrom, N);
		}
		if(this.attrExpr==null && itemExpr==null){
			throw new WHq(on(), "The 'attr' or the 'item' parameter  must be specified.",N);
		}
		if(copyFromExpr!=null && this.attrExpr!=null){
			throw new WHq(on(), "You cannot copy an item into an attribute.",N);
		}
	}
	public void aq(WKR context) {
		context.Oy(N.T);
		context.C(this);
		try {
			G(this, context);
		} catch (Sq e)  {
			context.H(this, e);
			throw;
		} finally {
			context.y(this);
		}
	}
	/// <summary>
	/// The target is the item found by context.S for item, else context.nU(). A dotted attr sends
	/// the value elsewhere: attr "order.total" sets total on item order, which is why giving item
	/// as well is refused. Without attr, Jh is not called.
	/// </summary>
	public static void G(WgU keyword, WKR context) {
		WPN target = null;
		if(keyword.itemExpr != null) {
			target = context.S(keyword.itemExpr.j(context));
		} else {
			target = context.nU();
		}
		string attr = null;
		if(keyword.attrExpr != null) {
			attr = keyword.attrExpr.j(context);
		}
		if(attr!=null) {
			string value = keyword.Jh(context);
			int dot = attr.IndexOf('.');
			if(keyword.itemExpr != null && dot != -1) {
				throw new WHq(keyword.on(), "You can either specify an item name using the item parameter or as part of the attr not both. Item parameter specified is " + keyword.itemExpr.j(context) + " and attr parameter specified is " + attr + ".", keyword.N);
			}
			if(dot != -1) {
				WPN other = context.S(Wdm.P(attr, 0, dot));
				other.cW(Wdm.r(attr, dot+1), value);
			} else {
				target.cW(attr, value);
			}
		}
		if(keyword.nsExpr != null) {
			WCX ns = new WCX(keyword.nsExpr.j(context));
			if(ns != null) {
				target.cz(ns.b, ns.U);
			} else {
				throw new WHq(keyword.on(), "Invalid namespace: " + keyword.nsExpr.j(context), keyword.N);
			}
		}
		if(keyword.copyFromExpr != null) {
			WPN source = context.I(keyword.copyFromExpr.j(context));
			if(source == null) {
				throw new WHq(keyword.on(), "The item " + keyword.copyFromExpr.j(context) + " does not exist.", keyword.N);
			} else {
				target.co(source, true);
			}
		}
	}
	/// <summary>
	/// Without a value, the children run with a fresh WdX handed to context.Od, and the result is
	/// read from it via WPU.w. The stream from context.ng() is handed back in finally, even when a
	/// child throws. A value is evaluated as a new WPR on every call. With neither, the result is
	/// empty.
	/// </summary>
	protected internal virtual string Jh(WKR context) {
		string value = "";
		if(O == null && N != null) {
			WHH previous = null;
			try {
				WdX memStream = new WdX();
				previous = context.ng();
				context.Od(memStream);
				WgZ children = N.K();
				Wdt iter = children.d();
				while(iter.ng()) {
					WPJ child = (WPJ) iter.nn();
					WHN keyword = (WHN) child.t;
					if(keyword != null) keyword.aq(context);
				}
				value = WPU.w(memStream.K());
			} finally {
				context.Od(previous);
			}
		} else if(O != null) {
			value = new WPR(O, N).j(context);
		}
		return value;
    }
	public virtual string on() {
		return name;
	}
	public void ac(WCC writer) {
		if(writer is WCm) {
			x((WCm) writer, "RSBSetKeyWord");
		} else {
			writer.b(on());
		}
	}
	/// <summary>
	/// Without a value, the emitted code saves the template stream and redirects it into a
	/// ByteArrayOutputStream for the children's code. It then passes the resulting string to
	/// RSBSetcKeyWord.Exec and restores the stream in finally. With a value, it emits
	/// keywordClass.Exec, and with neither, no Exec call is emitted.
	/// </summary>
	protected internal void x(WCm writer, string keywordClass) {
		if(N != null)
			writer.C(N).v();
		if(O == null && N != null) {
			string savedStream = writer.H("");
			writer.y("OutputStream " + savedStream + " = null").u();
			writer.y("try {").v().f();
			writer.y("ByteArrayOutputStream memStream = new ByteArrayOutputStream()").u();
			writer.y(savedStream + " = ");
			writer.b().y(".getTemplateStream()").u();
			writer.b().y(".setTemplateStream(memStream)").u();
			WgZ children = N.K();
			Wdt iter = children.d();
			while(iter.ng()) {
				WPJ child = (WPJ) iter.nn();
				WHN keyword = (WHN) child.t;
				if(keyword != null) keyword.ac(writer);
			}
			WCd streamVal = new WCd();
			streamVal.c = "streamVal";
			writer.y("String streamVal = Utilities.getString(memStream.toByteArray())").u();
			writer.y("RSBSetcKeyWord").y(".Exec(");
			writer.N("RSBSetcKeyWord", on(), itemExpr, this.attrExpr, streamVal, nsExpr, copyFromExpr).y(", ");
			writer.b().y(")").u().S();
			writer.y("} finally {").v().f();
			writer.b().y(".setTemplateStream(" + savedStream + ")").u().S();
			writer.y("}").v();
		} else {
			if(O != null) {
				writer.y(keywordClass).y(".Exec(");
				writer.N(keywordClass, on(), itemExpr, this.attrExpr, O, nsExpr, copyFromExpr).y(", ");
				writer.b().y(")").u();
			}
		}
	}
}
}
