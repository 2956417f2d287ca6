/*
 * Wraps one inner NBI and forwards queries to it, letting subclasses reshape two kinds of result
 * through Br and BF. TU must set the inner object before the forwarding members run.
 */
using System;
using System.Runtime;
using System.Resources;
namespace sx220t
{
	internal abstract class NPm : NBQ	{
        /// <summary>
        /// Clearing innerList makes QO rebuild its cached one-element list for the new inner;
        /// previous is not used.
        /// </summary>
        public override void TU(NBI previous, NBI inner) {		
			this.inner = inner; this.innerList = null; 
		}
		private NBI inner;
		private aPs<NBI> innerList;
	
        /// <summary>
        /// Returns null while no inner is set; otherwise it caches the list until TU runs again.
        /// </summary>
        public override aPs<NBI> QO() {
			aPs<NBI> result;
			if ( this.innerList != null )
				result = this.innerList;
			else {			
				if ( this.inner != null )
				{
					this.innerList = new aPs<NBI>();
					this.innerList.Add(this.inner);
				}
				result = this.innerList;
			}
			return result;
		}
	
        public override bool QQ() {
			return this.inner.QQ();
		}
	
        public override String BK() {
			return this.inner.BK();
		}
	
        public override void OB(NmE target) {
			this.inner.OB(target);
		}
	
         protected abstract NBu Br(NBu value);
         protected abstract NBu BF(NBu value);
         /// <summary>
         /// Subclasses adapt inner's Or result through Br, and OF's result through BF.
         /// </summary>
         override protected NBu QN(NBB request) {
			return this.Br(this.inner.Or(request));			
		}
	
        public override NBu OF(NBB request) {
			return this.BF(this.inner.OF(request));			
		}
	
         override protected Nts Ta(int index, int count) {
			// Without an inner, this falls back to n(index) and ignores count.
			Nts result; if ( this.inner == null ) 				
				result = this.n(index); 
			else {
				result = this.inner.TV(index, count);
			}
			return result;
		}
	
        protected NPm(String name, NBw owner) : base(name, owner) {			
		}
	
        protected NBw t() {
			NBw a = this.inner;
			return a;			
		}
	}
}
