/*
 * Holds one list with descriptor 18, where each accessor is bound to a fixed position: name 0,
 * handle 1, role 2, the two settle modes 3 and 4, source 5, target 6, initial delivery count 9 and
 * maximum message size 10. Positions 7 and 8 are never touched, and the target at 6 can only be
 * written. Setters pass the position to p, and the Has methods ask x about the same positions so
 * callers can tell an absent entry from a value read back through a fallback argument.
 */
namespace DataProvider
{
	internal sealed class Attach : Performative {
		public string Name() {
			string result = m(r(0), null);
			return(result);
		}
		
		public long Handle() {
			long result = W(r(1), 0L);
			return(result);
		}
		
		public bool Role() {
      		bool result = r(r(2), false);
      		return(result);
    	}
    	
    	public int SndSettleMode() {
			int result = rd(r(3));
			return(result);
		}
		
		public int RcvSettleMode() {
			int result = rd(r(4));
			return(result);
		}
		
		public long InitialDeliveryCount() {
			long result = W(r(9), 0L);
			return(result);
		}
		
		public long MaxMessageSize() {
			// This numeric getter reads through d, while handle and initial delivery count read
			// through W.
			long result = d(r(10), 0L);
			return(result);
		}
		
		public bool HasSndSettleMode() {
			bool result = x(3);
			return(result);
		}
		
		public bool HasRcvSettleMode() {
			bool result = x(4);
			return(result);
		}
		
		public bool HasSource() {
			bool result = x(5);
			return(result);
		}
		
		public bool HasInitialDeliveryCount() {
			bool result = x(9);
			return(result);
		}
		
		public bool HasMaxMessageSize() {
			bool result = x(10);
			return(result);
		}

  		public void SetName(string value) {
    		p(ra(value), 0);
  		}
  		
  		public void SetHandle(long value) {
    		p(Y(value), 1);
    	}

		public void SetRole(bool value) {
    		p(j(value), 2);
  		}
  		
  		public void SetSndSettleMode(int value) {
    		p(s(value), 3);
    	}
  		
  		public void SetRcvSettleMode(int value) {
    		p(s(value), 4);
    	}
    	
    	public void SetSource(Source value) {
    		p(value, 5);
    	}
    	
    	public void SetTarget(Target value) {
    		p(value, 6);
    	}
    	
    	public void SetInitialDeliveryCount(long value) {
    		p(Y(value), 9);
    	}
    	
    	public void SetMaxMessageSize(long value) {
    		// Written with v, while handle and initial delivery count are written with Y.
    		p(v(value), 10);
    	}

  		public Attach() : base() {
    		d(v(18L));
    		U(192);
  		}
	}
}
