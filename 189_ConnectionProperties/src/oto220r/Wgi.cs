/*
 * Implements the unset keyword, whose names are registered in X. The constructor accepts only the
 * item, attr and ns attributes. aq wraps the static l in the context's enter, error and exit
 * calls. l resolves the target data and applies any namespace declaration, then passes an
 * attribute name to data.aD or an item name to context.u. ac writes either the keyword name or a
 * generated RSBUnsetKeyWord.Exec call.
 */
using System;
using System.Data.Common;

namespace oto220r
{
internal sealed class Wgi : WHN {

	private WPR item;
	
	private WPR attribute;
	
	private WPR nsDeclaration;
	
	private WPJ script;
	private string keywordName = null;
	public Wgi(WPJ script) {
		this.script = script;
		this.keywordName = X.r(script);
		Wdt attributes = this.script.ctr.d();
		while (attributes.ng()) {
			WRV attr = (WRV)attributes.nn();
			string name = attr.A();
			string value = attr.G();
			bool k = !Wdm.I(name, "item");
			if (!k) {
				item = new WPR(value, this.script);
			}
			else {
				k = !Wdm.I(name, "attr");
				if (!k) {
					attribute = new WPR(value, this.script);
				}
				else {
					k = !Wdm.I(name, "ns");
					if (!k) {
						nsDeclaration = new WPR(value, this.script);
					}
					else {
						// Any attribute other than the three recognized ones rejects the keyword
						// when it is constructed.
						throw new WHq(on(), "Unknown attribute \"" + name + "\".", this.script);
					}
				}
			}
		}
	}
	
	public void aq(WKR context) {
		context.Oy(this.script.T);
		context.C(this);
		try {
			try {
				l(this, context);
			}
			catch(Sq ex) {
				// The failure is reported to the context before it is rethrown, and the finally
				// block still calls context.y.
				context.H(this, ex);
				throw;
			}

		}
		finally {
			context.y(this);
		}

	}
	public static void l(Wgi keyword, WKR context) {
		WPN data = null;
		string attrName = null;
		int dot;
		WCX nsDecl;
		bool k = keyword.item == null;
		if (!k) {
			data = context.r(keyword.item.j(context));
		}
		else {
			data = context.nU();
		}

		k = keyword.attribute == null;
		if (!k) {
			attrName = keyword.attribute.j(context);
			// A dotted attribute such as "conn.timeout" replaces the item lookup: data comes from
			// item "conn" and the attribute name becomes "timeout".
			k = (dot = attrName.IndexOf('.')) == -1;
			if (!k) {
				data = context.r(Wdm.P(attrName, 0, dot));
				attrName = Wdm.r(attrName, dot + 1);
			}
		}

		k = keyword.nsDeclaration == null;
		if (!k) {
			nsDecl = new WCX(keyword.nsDeclaration.j(context));
			k = nsDecl == null;
			if (!k) {
				if (data != null) {
					data.Mi(nsDecl.b, nsDecl.U);
				}
			}
			else {
				throw new WHq(keyword.on(), "Invalid namespace declaration: " + keyword.nsDeclaration.j(context), keyword.script);
			}
		}

		k = data == null;
		if (!k) {
			k = attrName == null;
			if (!k) {
				data.aD(attrName);
			}
			else {
				// With no attr, the whole item goes to context.u, but only if its evaluated name
				// does not start with an underscore.
				k = keyword.item == null;
				if (!k) {
					k = !keyword.item.j(context).StartsWith("_");
					if (!k) {
						throw new WHq(keyword.on(), "You cannot delete an item whose name start with _ :" + keyword.item.j(context), keyword.script);
					}

					context.u(keyword.item.j(context));
				}

			}

		}

	}
	
	public string on() {
		string name = this.keywordName;
		return name;
	}
	
	public void ac(WCC writer) {
		bool c = !(writer is WCm);
		if (!c) {
			WriteScript((WCm)writer);
		}
		else {
			writer.b(on());
		}

	}
	private void WriteScript(WCm writer) {
		bool c = this.script == null;
		if (!c) {
			writer.C(this.script).v();
		}

		// Emits RSBUnsetKeyWord.Exec with the keyword name and the item, attr and ns expressions,
		// then writer.b() and a closing parenthesis.
		writer.y("RSBUnsetKeyWord.Exec(");
		WCm target = writer;
		string typeName = "RSBUnsetKeyWord";
		object[] args = new object[4];
		args[0] = on();
		args[1] = item;
		args[2] = attribute;
		args[3] = nsDeclaration;
		target.N(typeName, args).y(", ");
		writer.b().y(")").u();
	}
	internal static WXL X = new oto225r.WXL("unset", "rsb:unset", "api:unset", "arc:unset", new string[0]);
}

}
