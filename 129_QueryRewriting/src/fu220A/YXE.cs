using evdeFen.ProviderFramework;
using evdeFen.ProviderFramework.Core;
namespace fu220A {
	abstract internal class YXE : YpM, QY, YXY, vD {
		protected internal string r;
		protected internal WWp dju;
		public abstract void ma();
		public virtual void eN(cra context) {
			this.tS(context);
			this.mG();
		}
		public virtual void tS(cra context) {
			this.tQ(context);
			((YpO)this).o = "/";
			this.g = "get";
			r = this.dii.id("rows@next");
			dju = (WWp)(((YpO)this).L.iS("PageProvider"));
		}
		public virtual void mG() {
			this.ma();
			// base.r is the inherited field, not the r that tS filled from rows@next.
			this.p.pe(base.r);
			this.p.td(((YpO)this).o);
			this.p.ti(this.g);
			this.C(this.din, this.dii, this, this.p);
		}
		public string YO() {
			var result = (string)(null);
			return result;
		}
		public virtual void Yl(cQJ row) {
			this.E++;
			this.k(row);
			this.u(row);
			this.I(row);
		}
		public virtual void u(cQJ row) {
		}
		public virtual void k(cQJ row) {
		}
		public virtual void I(cQJ row) {
			((YpO)this).L.dU();
		}
		protected internal int E = 0;
	}
}
