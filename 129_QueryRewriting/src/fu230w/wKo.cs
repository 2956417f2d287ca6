/*
 * Base for delete operations. fK runs KK, which sets up through Kl with the verb "delete" and the
 * path "/", and then ea. ea resolves the query's target through ddt and hands it to Km, or calls
 * eh when there is none. It then sends the request through ddn with this as the handler, and
 * reports results from ddt, from n, or a count of 1 when ddw is set.
 */
using System;
using System.Security.Cryptography;
namespace fu230w
{
	internal abstract class wKo : wKa, wKl, hhE, oS {
		protected internal Xi ddt;
		protected internal string ddu;
		public abstract void eh();
		
		public virtual void fK(RoP g) {
			KK(g);
			ea();
		} 


		public virtual void KK(RoP g) {
			this.Kl(g);
			w = "delete";
			ddk = "/";
		} 


		public virtual void ea() {
			if (j.WG().b() != null) {
				ddu = ((hfX)j.WG().b()).c();
				ddt = f.Yq();
				Xm g;
				try{
					g = DK.cr(ddu) ? null : ddt.I(new hno(ddu));
				} catch (Exception ex) {
					throw new qX(wYB.d(ex));
				}
				Km(g);
			} 
			else {
				eh(); 
			} 
			 
			if (ddn != null) {
				A.wc(ddj);
				A.u(ddk);
				A.F(w);
				this.N(ddn, ddi, this, A);
			} 
			 
			if (ddt != null) {
				XS.Pc(ddv, ddt, b);
			} 
			else if (n.qR() > 0) {
				wBB.H(y, n.qR());
				wBB.d(y, n);
			} 
			else if (ddw) {
				wBB.H(y, 1);
			} 
			 
		} 


		
		public virtual void Km(Xm g) {
			throw new cG("Generic Delete", "You must override this method.");
		} 
		
		
		public virtual void Ke(wSl g) {
			throw new cG("Generic Delete", "You must override this method.");
		} 
		
		
		/// <summary>
		/// Each row goes to Ke when ea has set ddt, and to KX otherwise.
		/// </summary>
		public virtual void il(wSl g) {
			if (ddt != null) {
				Ke(g); 
			} 
			else {
				KX(g);
			} 
		} 
		
		
		public virtual void KX(wSl g) {
			y.KD();
		} 
		
		
		public string iU() {
			string g = null; 
			return g;
		} 


		protected internal wwS<wSl> b = new wwS<wSl>(); 
		protected internal hZJ[] ddv = null;
		protected internal bool ddw = false;
	} 
}
