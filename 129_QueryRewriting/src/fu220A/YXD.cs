/*
 * Runs an insert-style operation: eN calls te to set the path to "/" and the inherited method
 * string to "post", then calls mm. mm asks s for a target. When s finds one, mm looks up a table
 * by the target's name and passes it to tY. When s finds nothing, mm calls the abstract mK
 * instead. Rows arriving through Yl go to tj when D was set and to tb otherwise, so subclasses
 * that reach D must override both tY and tj.
 */
using evdeFen.ProviderFramework;
using evdeFen.ProviderFramework.Core;
namespace fu220A {
	abstract internal class YXD : YpM, vD, QY, Ypr {
		protected internal cJz<cQJ> d = new cJz<cQJ>();
		protected internal Mu D;
		protected internal string g;
		protected internal WuI[] I = null;
		protected internal bool x = false;
		public abstract void mK();
		public virtual void eN(cra context) {
			this.te(context);
			this.mm();
		}
		public virtual void te(cra context) {
			this.tQ(context);
			((YpO)this).o = "/";
			// This writes the inherited g, not the string field g declared in this class; mm later
			// puts the target name into this.g and hands base.g to p.
			base.g = "post";
		}
		public virtual void mm() {
			var target = this.s(((YpO)this).n);
			if( target != null ) {
				this.g = target.u();
				this.D = ((YpO)this).f.QU();
				var table = (Mr)(null);
				try {
					// When pf.DY holds for the name, tY receives a null table. Any exception
					// thrown by the lookup is rethrown wrapped in nJ.
					table = pf.DY(this.g) ? ((Mr)(null)) : this.D.J(new WLL(this.g));
				} catch( global::System.Exception ex ) {
					throw new nJ(csf.L(ex));
				}
				this.tY(table);
			} else {
				this.mK();
			}
			// p only gets r, the path and base.g, and C only runs, when din is set.
			if( this.din != null ) {
				this.p.pe(r);
				this.p.td(((YpO)this).o);
				this.p.ti(base.g);
				this.C(this.din, this.dii, this, this.p);
			}
			// D is assigned only on the target branch, so this split follows the one above.
			// base.x, whose Vd() is read here, is the inherited member, not the bool x declared
			// here; that bool only matters when base.x reports zero.
			if( this.D != null ) {
				ME.J(this.I, this.D, d);
			} else {
				if( base.x.Vd() > 0 ) {
					Ybh.n(((YpO)this).L, base.x.Vd());
					Ybh.f(((YpO)this).L, base.x);
				} else {
					if( x ) {
						Ybh.n(((YpO)this).L, 1);
					}
				}
			}
		}
		/// <summary>
		/// Returns a target only when the statement's v() is a Wfc; any other source gives null,
		/// which sends mm to mK.
		/// </summary>
		public virtual WtL s(WLc statement) {
			var source = statement.v();
			if( source is Wfc ) {
				return statement.EE().L();
			}
			return (WtL)(null);
		}
		public virtual void tY(Mr table) {
			throw new Dg("Generic Insert", "You must override this method.");
		}
		public virtual void tj(cQJ row) {
			throw new Dg("Generic Insert", "You must override this method.");
		}
		public virtual void Yl(cQJ row) {
			if( this.D != null ) {
				this.tj(row);
			} else {
				this.tb(row);
			}
		}
		public virtual void tb(cQJ row) {
			((YpO)this).L.dU();
		}
		/// <summary>
		/// Always returns null.
		/// </summary>
		public string YO() {
			var result = (string)(null);
			return result;
		}
	}
}
