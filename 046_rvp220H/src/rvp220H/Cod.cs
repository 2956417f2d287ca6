/*
 * Break keyword: construction rejects any attribute, execution always throws Cov between h.J and
 * h.u, and code generation emits a throw of RSBBreakException.
 */
namespace rvp220H{
	internal sealed class Cod : CoM {
		private CZe element;
		private string name = null;
		public Cod(CZe source){
			this.element = source;
			name = i.P(source);
			if(null != source.fsd && source.fsd.l() > 0)throw new Coh(this.jZ(), this.jZ() + " should not have any attributes.", this.element);
		}
		public void Rj(IlQ h){
			h.iT(this.element.L);
			h.J(this);
			try{
				throw new Cov(this.element);
			}finally{
				h.u(this);
			}
		}
		public string jZ(){
			string yc = name;
			return yc;
		}
		public void Rs(CtK a){
			if(a is Ctg)WriteCode((Ctg)a);
			else a.y(this.jZ());
		}
		private void WriteCode(Ctg e){
			// The element's location is written before the throw statement only when an element is
			// present.
			if(null != this.element)e.l(this.element).u();
			e.A("throw new RSBBreakException(null)").K();
		}
		internal static ISP i = new ISP("break", "rsb:break", "api:break", "arc:break", new string[0]);
	}
}
