/*
 * Implements the select keyword. It computes one string from either the value or the attr
 * attribute, then runs every case child whose l(selected, context) returns true. The default child
 * runs only when no case ran. WriteCode emits the same logic as Java-style text and declares a
 * foundMatch flag only when a default exists.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;



namespace oto220r {
internal sealed class WgS : WHN, WHg{
    internal static WXL D = new WXL("select", "rsb:select","api:select", "arc:select", new string[] { "switch" });
	private WPR valueExpr;
	private WPR attrExpr;
	private WPY defaultCase;
	private WPJ node;
	private string name = null;
	/// <summary>
	/// Exactly one of value and attr must be given. Both, neither, or any other attribute fails
	/// construction.
	/// </summary>
	public WgS(WPJ element) {
		node = element;
		name = D.r(element);
		Wdt attrs = node.ctr.d();
		while(attrs.ng()) {
			WRV attribute = (WRV)attrs.nn();
			string attrName = attribute.A();
			string attrValue = attribute.G();
			if(Wdm.I(attrName, "value")) {
				valueExpr = new WPR(attrValue, node);
			} else if(Wdm.I(attrName, "attr")) {
				attrExpr = new WPR(attrValue, node);
			} else {
				throw new WHq(on(), "Unknown attribute " + attrName + ".", node);
			}
		}
		if(valueExpr == null && attrExpr == null) {
			throw new WHq(on(), "The parameter value OR attr must be specified for " + on() + ".", node);
		}
		if(valueExpr != null && attrExpr != null) {
			throw new WHq(on(), "Both value OR attr cannot be specified for " + on() + ".", node);
		}
	}
	/// <summary>
	/// Cases are not exclusive: the loop continues after a match, so every accepting case runs in
	/// document order. matched is set in finally, so a case that throws still counts as matched. A
	/// WRF from a case is absorbed and the loop goes on. A WHo anywhere in the body ends the select
	/// and skips the default. A null selected string goes straight to the default.
	/// </summary>
	public void aq(WKR context) {
		bool matched = false;
		context.Oy(node.T);
		context.C(this);
		try {
			string selected = r(this, context);
			try {
				if(selected!=null){
                    WgZ thisColl = this.node.K();
                    Wdt children = thisColl.d();
                    while(children.ng()){
                        WPJ child = (WPJ)children.nn();
                        if(!(child.t is WHV))
                            continue;
                        WHV caseKeyword = (WHV)child.t;
                        if(!caseKeyword.l(selected, context)) {
                            continue;
                        }
                        try{
                            caseKeyword.aq(context);
                        } catch(WRF) {//To ensure the stop only happens at the level its called.
                        } finally {
                            matched=true;
                        }
                    }
                }
                if(!matched){
                    if(this.defaultCase != null) {
                        this.defaultCase.aq(context);
                    }
                }
            }catch(WHo) {}
		} catch (Sq e)  {
			context.H(this, e);
			throw;
		} finally {
			context.y(this);
		}
	}
	/// <summary>
	/// With attr, the evaluated text names the source. If it has a dot, the part before the dot
	/// goes to context.S and the part after it to the item's G. Without a dot, the item comes from
	/// context.nL().
	/// </summary>
	public static string r(WgS keyword, WKR context) {
		string result = null;
		if(keyword.valueExpr != null) {
			result = keyword.valueExpr.j(context);
		} else {
			string attr = keyword.attrExpr.j(context);
			int dot = attr.IndexOf('.');
			if(dot != -1) {
				WPN item = context.S(Wdm.P(attr, 0, dot));
				result = item.G(Wdm.r(attr, dot + 1));
			} else {
				WPN item = context.nL();
				result = item.G(Wdm.r(attr, dot + 1));
			}
		}
		return result;
	}
	/// <summary>
	/// Only a WPY child is kept as the default. A later one replaces an earlier one, and other
	/// children are ignored here.
	/// </summary>
	public void aR(WPJ child) {
    	if(child.t is WPY) {
      		node.y(child);
      		defaultCase = (WPY) child.t;
		}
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
		if(node != null)
			writer.C(node).v();
		string foundVar = null;
		if(defaultCase != null) {
			foundVar = writer.H("foundMatch");
			writer.l("boolean {0} = false", foundVar).u();
		}
		string matchVar = writer.H("matchStr");
		writer.y("String ").y(matchVar).y(" = RSBSelectKeyWord.Exec(");
		writer.N("RSBSelectKeyWord", on(), valueExpr, attrExpr).y(", ");
		writer.b().y(")").u();
		writer.l("if ({0} != null) ", matchVar).y("{").v().f();
		WgZ children = node.K();
		Wdt iter = children.d();
		while(iter.ng()) {
			WPJ child = (WPJ) iter.nn();
			if(child.t is WHV) {
				WHV caseKeyword = (WHV) child.t;
				caseKeyword.l(writer, matchVar, foundVar);
			}
		}
		writer.S().y("}").v();
		if(defaultCase != null) {
			writer.l("if (!{0}) ", foundVar).y("{").v().f();
			defaultCase.ac(writer);
			writer.S().y("}").v();
		}
	}
}
}
