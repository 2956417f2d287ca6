/*
 * Implements the throw keyword. The constructor turns the code, description and details attributes
 * into WPR expressions. At run time S evaluates them against the context and throws a WHq carrying
 * them, while WriteCode emits a call to RSBThrowKeyWord.Exec.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;



namespace oto220r {
internal sealed class WgN : WHN{
    internal static WXL f = new WXL("throw", "rsb:throw","api:throw", "arc:throw");
	private WPR code;
	private WPR details;
	private WPR description;
	private WPJ node;
	private string name = null;
	public WgN(WPJ element) {
		this.node = element;
		name = f.r(element);
		// Names are matched loosely. "code" must match exactly. Any name starting with "desc" or
		// "mes", so "message" too, sets the description, and any starting with "details" sets
		// details. Other names fail construction. A missing code is an error, while description
		// and details default to empty expressions.
		Wdt attrs = this.node.ctr.d();
		while(attrs.ng()) {
			WRV attribute = (WRV)attrs.nn();
			string attrName = attribute.A();
			string attrValue = attribute.G();
			if(attrName.Equals("code")) {
				this.code = new WPR(attrValue, this.node);
			} else if(attrName.StartsWith("desc") || attrName.StartsWith("mes")) {
				description = new WPR(attrValue, this.node);
			} else if(attrName.StartsWith("details")) {
				this.details = new WPR(attrValue, this.node);
			} else {
				throw new WHq(on(), "Unknown attribute " + attrName + ".", this.node);
			}
		}
		if(this.code == null) {
			throw new WHq(on(), "Attribute code must be specified.", this.node);
		}
		if(description == null) {
			description = new WPR("", this.node);
		}
		if(this.details == null) {
			this.details = new WPR("", this.node);
		}
	}
	public void aq(WKR context) {
		context.Oy(this.node.T);
		context.C(this);
		try {
			S(this, context);
		} catch (Sq e)  {
			context.H(this, e);
			throw;
		} finally {
			context.y(this);
		}
	}
	public static void S(WgN keyword, WKR context) {
		WHq e = new WHq(keyword.code.j(context), keyword.description.j(context), keyword.node);
		e.H(keyword.details.j(context));
		throw e;
	}
	public string on() {
		return name;
	}
	public void ac(WCC writer) {
		if(writer is WCm) {
			WriteCode((WCm) writer);
		} else {
			writer.b(on());
		}
	}
	private void WriteCode(WCm writer) {
		if(this.node != null)
			writer.C(this.node).v();
		writer.y("RSBThrowKeyWord.Exec(");
		writer.N("RSBThrowKeyWord", on(), this.code, description, this.details).y(", ");
		writer.b().y(")").u();
	}
}
}
