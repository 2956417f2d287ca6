/*
 * Implements the try keyword. aq runs the element's child keywords in order and turns any non-Sq
 * exception into an Sq with code "system". It then offers the error to each registered handler
 * until one reports it caught, and rethrows it otherwise. The finally child registered through aR
 * runs after the body and the handler pass, even when the error is rethrown. WriteCode emits
 * equivalent Java-style try/catch/finally text, where a caughtEx flag decides the rethrow.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;



namespace oto220r {
internal sealed class WgE : WHN, WHg{
    internal static WXL N = new WXL("try", "rsb:try","api:try", "arc:try");
	private WgZ handlers;
	private WPJ node;
	private string name = null;
	private WKJ finallyBlock = null;
	/// <summary>
	/// Construction fails when ctr holds any entries, so a try element takes no attributes.
	/// Handlers start empty and are filled only by aR.
	/// </summary>
	public WgE(WPJ element) {
		node = element;
		this.name = N.r(element);
		handlers = new WgZ();
		if(element.ctr!=null && element.ctr.G()!=0) {
			throw new WHq(on(), on() + " should not have any attributes.",  node);
		}
	}
	public void aq(WKR context) {
		context.Oy(node.T);
		context.C(this);
		// There are two try levels. The inner one handles body errors and runs the finally block.
		// The outer one sees only what escapes, including an error no handler caught, and reports
		// it to context.H before rethrowing.
		try {
			try {
				WgZ children = node.K();
				Wdt iter = children.d();
				while(iter.ng()) {
					WPJ child = (WPJ) iter.nn();
					WHN keyword = (WHN) child.t;
					if(keyword != null) keyword.aq(context);
				}
			} catch (Sq error)  {
				HandleError(error, context);
			} catch (Exception ex)  {
				Sq wrapped = new Sq("system", WRX.N(ex));
				HandleError(wrapped, context);
			} finally {
				if(finallyBlock!=null)
					finallyBlock.aq(context);
			}
		} catch (Sq e)  {
			context.H(this, e);
			throw;
		} finally {
			context.y(this);
		}
	}
	/// <summary>
	/// Handlers are tried in registration order. Each receives the error through A and then runs,
	/// and the first whose w() returns true stops the loop. With no handlers, or none returning
	/// true, the same Sq is thrown again.
	/// </summary>
	private void HandleError(Sq error, WKR context) {
		bool caught = false;
		for(int idx = 0; idx < handlers.G(); idx++) {
			WHZ handler = (WHZ) handlers.P(idx);
			handler.A(error);
			handler.aq(context);
			if(caught = handler.w()) {
				break;
			}
		}
		if(!caught) {
			throw error;
		}
	}
	/// <summary>
	/// Only WHZ and WKJ children are registered here. A second WKJ raises WHq because one finally
	/// block is allowed, and any other child is left untouched.
	/// </summary>
	public void aR(WPJ child) {
		if(child.t is WHZ) {
    		node.y(child);
			handlers.N(child.t);
    	} else if(child.t is WKJ) {
    		if(finallyBlock == null) {
    			finallyBlock = (WKJ)child.t;
			} else {
				throw new WHq(WXL.l(on(), "script"), WXL.l(on(), "finally" ) + " can not be repeated within a " + WXL.l(on(), "script") + " section.", node);
			}
    		node.y(child);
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
		writer.d(on()).v();
		writer.y("try {").v().f();
		WgZ children = node.K();
		Wdt iter = children.d();
		while(iter.ng()) {
			WPJ child = (WPJ) iter.nn();
			WHN keyword = (WHN) child.t;
			if(keyword != null) keyword.ac(writer);
		}
		writer.S().y("} catch(Exception ex) {").v().f();
		string exVar = writer.H("exr");
		writer.y("RSBException " + exVar + " = null").u();
		writer.y("if (ex instanceof RSBException) " + exVar + " = (RSBException) ex").u();
		writer.y("else " + exVar + " = new RSBException(\"system\",ex./*@*/getMessage()/*@*//*#Message#*/)").u().v();
		writer.y("boolean ").y(writer.H("caughtEx")).y(" = false").u();
		if(handlers.G() > 0) {
			for(int idx = 0; idx < handlers.G(); idx++) {
				WHZ handler = (WHZ) handlers.P(idx);
				handler.ac(writer);
			}
		}
		writer.y("if(!").y(writer.f("caughtEx")).y(") throw ").y(writer.f("exr")).u();
		writer.m("caughtEx");
		writer.m("exr");
		writer.S().y("} finally {").v().f();
		if(finallyBlock != null) {
			finallyBlock.ac(writer);
		}
		writer.S().y("}").v();
	}
}
}
