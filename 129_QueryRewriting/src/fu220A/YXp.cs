/*
 * Runs the inherited request as a resumable iterator, kept in the StateStore under ITERATOR. mG
 * reads PageSize, given with 1000, into batchSize and reuses a stored WbX if one is present.
 * Otherwise it runs o, builds an iterator from x (din when x is null) and dii, and sets its
 * timeout, dr(batchSize * 5) and dc(1) before storing it. Each call then pulls at most batchSize
 * rows through mU.
 */
using evdeFen.ProviderFramework;
using evdeFen.ProviderFramework.Core;
namespace fu220A {
	abstract internal class YXp : YXn {
		int batchSize;
		protected internal QY x;
		protected internal WbX y;
		public override void mG() {
			this.batchSize = pf.vM(this.dii.id("PageSize"), 1000);
			var store = (WWL)(((YpO)this).L.iS("StateStore"));
			y = (WbX)(store.jO("ITERATOR"));
			if( y != null ) {
				try {
					// A pI from the stored iterator discards it, so a fresh one is built. For any
					// other Dg, mG returns without output when pf.DY holds for L.ic("rows@next"),
					// and otherwise keeps using the stored iterator.
					y.u.tj();
				} catch( Dg ex ) {
					if( ex is pI ) {
						y = (WbX)(null);
					} else {
						if( pf.DY(((YpO)this).L.ic("rows@next")) ) {
							return;
						}
					}
				}
			}
			if( y != null ) {
				this.RunIterator(store);
			} else {
				this.o();
				if( this.x == null ) {
					this.x = this.din;
				}
				y = new WbX();
				((YpO)this).L.jl("OpSettings", ((YpO)this).p);
				y.u = ((YpO)this).L.ji(this.x, this.dii);
				var timeout = pf.vM(this.dii.id("Timeout"), 300);
				y.u.dQ(timeout);
				y.u.dr(batchSize * 5);
				y.u.dc(1);
				store.cN("ITERATOR", y);
				this.RunIterator(store);
			}
		}
		/// <summary>
		/// On a Dg, ITERATOR is removed before the rethrow, so the next call builds a new iterator
		/// instead of resuming a failed one.
		/// </summary>
		void RunIterator(WWL store) {
			try {
				this.mU();
			} catch( Dg ) {
				store.jU("ITERATOR");
				throw ;
			}
		}
		public virtual void mU() {
			// tj is checked before the count on every pass, so a batchSize of 1000 moves at most
			// 1000 rows per call, and fewer once the iterator runs out.
			for( var count = 0; (y.u.tj() && (count < this.batchSize)); ++count ) {
				{
					y.u.dx(((YpO)this).L);
				}
			}
		}
	}
}
