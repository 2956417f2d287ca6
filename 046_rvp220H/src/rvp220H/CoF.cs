/*
 * Turns an alias element into a keyword: each attribute becomes a name-to-CZQ pair in F. Running
 * it writes each evaluated pair into the context's output item. Code generation serializes the
 * same pairs. Rj brackets execution between h.J and h.u, so the closing call happens on success
 * and on failure.
 */
using System;
namespace rvp220H{
	internal sealed class CoF : CoM {
		private CZe element;
		private string name = null;
		protected internal Cdl <string,CZQ> F = new Cdl<string,CZQ>();
		protected internal string u = "";
		public CoF(CZe source){
			element = source;
			this.name = c.P(source);
			u = (string)Ilr.D().A(element.W());
			// Any SFC thrown while reading the attributes is rethrown as a Coh carrying the
			// keyword name and the element, so the error names the file and line.
			try {
				ICI attributes = source.fsd.C();
				while (attributes.Zv()) {
					CWZ attribute = (CWZ)attributes.sZ();
					string attrName = attribute.P();
					string attrValue = attribute.D();
					F.pZ(attrName, new CZQ(attrValue, element));
				}
			}
			catch(SFC e){
				throw new Coh(this.name, "Unable to parse keyword: " + e.H(), element);
			}
		}
		public void Rj(IlQ h){
			h.iT(element.L);
			h.J(this);
	    try {
				// On SFC, h.u(this, e) runs and the exception is rethrown; the finally call
				// h.u(this) follows in both cases.
				m(this, h);
	    }catch(SFC e){
				h.u(this, e);
				throw;
			}finally{
				h.u(this);
			}
		}
		public static void m(CoF keyword, IlQ context ) {
			CZM input     = context.A();
			CZM output     = context.r();
			ICI s  = ShP.Xk<string,CZQ>(keyword.F);
			while (s.Zv()) {
				String name = (string)s.sZ();
				CZQ alias = keyword.F.P(name);
				output.ck(name, alias.H(context));
			}
			output.jX(input);
			context.iQ(keyword.u, output, null, null, null);
		}
		public void Rs(CtK jv){
			if(jv is Ctg)WriteCode((Ctg)jv);
			else jv.y(this.jZ());
		}
		public string jZ(){
			string yc = this.name;
			return yc;
		}
		private void WriteCode(Ctg a){
			// Two slots hold the name and u, then one key slot and one value slot per attribute;
			// with 3 attributes the array has 8 entries.
			object[] keyvalues = new object[this.F.r() * 2+2];
			int c = 0;
			keyvalues[c++] = this.name;
			keyvalues[c++] = this.u;
			ICI it = ShP.Xk(this.F);
			while(it.Zv()){
				string key = (string)it.sZ();
				string value = this.F.P(key).ToString();
				keyvalues[c++] = key;
				keyvalues[c++] = value;
			}
			a.A("RSBAliasKeyWord.Exec(");
			a.l("RSBAliasKeyWord", new object[2]{this.jZ(),keyvalues}).A(", ");
			a.r().A(")").K();
		}
		internal static ISP c = new ISP("alias", null, null, null, new string[0]);
	}
}
