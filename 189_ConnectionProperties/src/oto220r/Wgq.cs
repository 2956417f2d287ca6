/*
 * Implements the validate keyword, which can also be written as assert. The constructor maps
 * attributes to item (dae), attr (E), code (d) and description or message (C), and it needs at
 * least item or attr. At run time l resolves the data for the item or attribute and throws WHq
 * with a code and a message when that data is missing or the attribute check fails. ac writes
 * either the keyword name or a generated RSBValidateKeyWord.Exec call.
 */
using System;
using System.Data.Common;

namespace oto220r
{
internal sealed class Wgq : WHN {
	internal static WXL c;
	protected internal WPJ daf;
	private string keywordName = null;
	protected internal WPR dae = null;
	protected internal WPR E = null;
	protected internal WPR d = null;
	protected internal WPR C = null;
	public Wgq(WPJ script) {
		daf = script;
		keywordName = c.r(script);
		Wdt attributes = daf.ctr.d();
		bool k;
		while (attributes.ng()) {
			WRV attr = (WRV)attributes.nn();
			string name = attr.A();
			string value = attr.G();
			// Names are lowercased first, so item and code must match exactly, while any name that
			// starts with attr, desc or mes is accepted.
			name = name.ToLower();
			k = !name.Equals("item");
			if (!k) {
				dae = new WPR(value, daf);
			}
			else {
				k = !name.StartsWith("attr");
				if (!k) {
					this.E = new WPR(value, daf);
				}
				else {
					k = !name.Equals("code");
					if (!k) {
						d = new WPR(value, daf);
					}
					else {
						k = !name.StartsWith("desc") && !name.StartsWith("mes");
						if (!k) {
							this.C = new WPR(value, daf);
						}
						else {
							throw new WHq(on(), "Unknown attribute " + name + ".", daf);
						}
					}
				}
			}
		}

		// With neither target set there is nothing to check, so construction fails.
		k = this.E != null || dae != null;
		if (!k) {
			throw new WHq(on(), "Attribute 'item' or 'attr' must be specified for " + on() + ".", daf);
		}

	}
	
	public void aq(WKR context) {
		context.Oy(daf.T);
		context.C(this);
		try {
			try {
				l(this, context);
			}
			catch(Sq ex) {
				context.H(this, ex);
				throw;
			}

		}
		finally {
			context.y(this);
		}

	}
	
	public static void l(Wgq keyword, WKR context) {
		bool valid = true;
		string attrName = "";
		string itemName = "";
		WPN data = null;
		int dot;
		string code, message;
		bool s = keyword.dae == null;
		if (!s) {
			itemName = keyword.dae.j(context);
			data = context.r(itemName);
		}

		s = keyword.E == null;
		if (!s) {
			attrName = keyword.E.j(context);
			// A dotted name is split: for "conn.timeout", itemName becomes "conn", the data comes
			// from that item, and attrName becomes "timeout".
			dot = attrName.IndexOf('.');
			s = dot < 0;
			if (!s) {
				itemName = Wdm.P(attrName, 0, dot);
				data = context.r(itemName);
				attrName = Wdm.r(attrName, dot + 1);
			}
			else {
				// An attr without a dot and with no item reads its data from context.nL() instead.
				s = !(keyword.dae == null);
				if (!s) {
					data = context.nL();
				}

			}

		}

		s = !valid || data != null;
		if (!s) {
			valid = false;
		}

		// The attribute is checked only when WCK.r(attrName) is false; then data.H(attrName) must
		// be above zero, and WCK.r of its value G(attrName) must also be false.
		s = !valid || WCK.r(attrName);
		if (!s) {
			s = !valid || data.H(attrName) > 0;
			if (!s) {
				valid = false;
			}

			s = !valid;
			if (!s) {
				valid = !WCK.r(data.G(attrName));
			}

		}

		s = valid;
		if (!s) {
			// The error code is the keyword name unless a code attribute was given.
			code = keyword.on();
			s = keyword.d == null;
			if (!s) {
				code = keyword.d.j(context);
			}

			message = "The ";
			// For attr "conn.timeout" the default text is "The timeout setting is required."; with
			// no attribute it names the item instead, and a desc or message attribute replaces the
			// text.
			s = !WCK.r(attrName);
			if (!s) {
				message += itemName;
			}
			else {
				message += attrName;
			}

			message += " setting is required.";
			s = keyword.C == null;
			if (!s) {
				message = keyword.C.j(context);
			}

			throw new WHq(code, message, keyword.daf);
		}

	}
	
	public string on() {
		string name = keywordName;
		return name;
	}
	
	public void ac(WCC writer) {
		bool e = !(writer is WCm);
		if (!e) {
			WriteScript((WCm)writer);
		}
		else {
			writer.b(on());
		}

	}
	private void WriteScript(WCm writer) {
		bool e = daf == null;
		if (!e) {
			writer.C(daf).v();
		}

		writer.y("RSBValidateKeyWord.Exec(");
		WCm target = writer;
		string typeName = "RSBValidateKeyWord";
		object[] args = new object[5];
		args[0] = on();
		args[1] = dae;
		args[2] = this.E;
		args[3] = d;
		args[4] = this.C;
		target.N(typeName, args).y(", ");
		writer.b().y(")").u();
	}
	
	static Wgq() {
		string name = "validate";
		string rsbName = "rsb:validate";
		string apiName = "api:validate";
		string arcName = "arc:validate";
		string[] aliases = new string[1];
		aliases[0] = "assert";
		c = new oto225r.WXL(name, rsbName, apiName, arcName, aliases);
	}
}

}
