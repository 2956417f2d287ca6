using evdeFen.ProviderFramework;
using evdeFen.ProviderFramework.Core;
namespace fu220A {
	abstract internal class YXn : YpM, QY, vD, YXY {
		protected internal string e;
		protected internal WWp k;
		protected internal cvn D = null;
		protected internal int djv;
		protected internal cvn O = new cvn();
		protected internal int h = 0;
		protected internal int l;
		/// <summary>
		/// This bool hides the inherited p, which is why the request object is reached as base.p
		/// throughout.
		/// </summary>
		protected internal bool p = false;
		protected internal bool djw = true;
		protected internal string J;
		public abstract void ma();
		public virtual void eN(cra context) {
			this.tS(context);
			this.mG();
		}
		public virtual void tS(cra context) {
			this.tQ(context);
			((YpO)this).o = "/";
			base.g = "get";
			e = this.dii.id("rows@next");
			this.k = (WWp)(context.iS("PageProvider"));
			djv = l = pf.vM(this.dii.id("PageSize"), 500);
			p = this.k is WcY && this.mO();
		}
		public virtual void mG() {
			this.o();
			if( djw ) {
				this.C(this.din, this.dii, this, base.p);
			}
		}
		protected internal virtual void o() {
			if( p ) {
				// In WcY mode, when pf.DY holds for e, the provider receives l and J, Fm is
				// called, and djw turns false so that mG skips C; the early return also skips all
				// setup below. Otherwise J is decoded from e through WcY.D.
				if( pf.DY(this.e) ) {
					((WcY)(this.k)).R(l);
					((WcY)(this.k)).g(pf.vM(J, 0));
					this.k.Fm("foo");
					djw = false;
					return;
				} else {
					var position = new int[1];
					J = pf.Dr(WcY.D(e, position));
				}
			} else {
				// Outside WcY mode, J comes from e, the previous J and "0" through pf.vb.
				J = pf.vb(e, pf.vb(J, "0"));
			}
			// n receives the page size and J before ma runs.
			if( n != null ) {
				this.n.LD(djv);
				this.n.Z(J);
				((Ypu)(this.n)).g();
			}
			this.ma();
			var prefix = pf.DY(((YpO)this).o) ? "" : ((YpO)this).o;
			// For each column, an other:aggregate value is prefixed with the path, so "/" and
			// items give "/items", and an other:delimitedxpath value is passed through as it is. M
			// is then called as a per-column hook.
			for( var index = 0; (index < this.dij.y()); index++ ) {
				{
					var column = this.dij.C(index);
					if( !pf.DY(column.SU("other:aggregate")) ) {
						var path = (prefix + column.SU("other:aggregate"));
						base.p.P(column.C(), path);
					}
					var xpath = column.SU("other:delimitedxpath");
					if( !pf.DY(xpath) ) {
						base.p.u(column.C(), xpath);
					}
					this.M(column);
				}
			}
			if( this.n != null ) {
				// Parameters whose h() has other:mirror set are copied into dii under their
				// lowercased name.
				var keys = ((Ypu)(this.n)).k().R();
				while( keys.tm() ) {
					{
						var parameter = ((Ypu)(this.n)).k().f((string)(keys.tt()));
						var mirror = ((parameter.h() != null) && pf.vQ(parameter.h().SU("other:mirror"), false));
						if( mirror ) {
							this.dii.bY(parameter.h().C().ToLower(), parameter.o());
						}
					}
				}
			}
			this.dii.bY("usetransformsink", "true");
			this.dii.bY("transform:tableName", this.dik);
			base.p.pe(this.r);
			base.p.td(((YpO)this).o);
			base.p.ti(base.g);
		}
		public virtual void M(WuI column) {
		}
		/// <summary>
		/// Returning true makes WcY mode depend only on the type of k unless a subclass overrides
		/// this.
		/// </summary>
		public virtual bool mO() {
			var result = (bool)(true);
			return result;
		}
		public virtual void T() {
		}
		public virtual void I(cQJ row) {
		}
		public virtual void g(cQJ row) {
		}
		public virtual void o(cQJ row) {
			((YpO)this).L.dU();
		}
		public virtual void Yl(cQJ row) {
			this.h++;
			if( this.D == null ) {
				this.D = ((cvn)(row.te()));
			}
			this.g(row);
			this.I(row);
			this.o(row);
		}
		public string YO() {
			var result = (string)(null);
			return result;
		}
	}
}
