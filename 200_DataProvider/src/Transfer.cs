/*
 * Holds the list with descriptor 20. It reads handle 0, delivery id 1, settled 4, more 5 and
 * receive settle mode 6, and writes those plus delivery tag 2, message format 3, aborted 9 and
 * batchable 10. Positions 7 and 8 are not used.
 */
namespace DataProvider
{
	internal sealed class Transfer : Performative {
		public long Handle() {
			long result = W(r(0), 0L);
			return(result);
		}
		
		public long DeliveryId() {
			long result = W(r(1), 0L);
			return(result);
		}
	
		public bool Settled() {
			bool result = r(r(4), false);
			return(result);
		}
		
		public bool More() {
			bool result = r(r(5), false);
			return(result);
		}
		
		public int RcvSettleMode() {
      		// The settle mode goes through rd on read and s on write, as in Attach.
      		int result = rd(r(6));
      		return(result);
		}
		
		public bool HasDeliveryId() {
			bool result = x(1);
			return(result);
		}

		public void SetHandle(long value) {
    		p(Y(value), 0);
  		}
  		
  		public void SetDeliveryId(long value) {
    		p(Y(value), 1);
    	}
    	
    	public void SetDeliveryTag(byte[] value) {
    		p(rr(value), 2);
    	}
    	
    	public void SetMessageFormat(long value) {
    		p(Y(value), 3);
    	}
	
		public void SetSettled(bool value) {
    		p(j(value), 4);
  		}
  		
  		public void SetMore(bool value) {
    		p(j(value), 5);
    	}
    	
    	public void SetRcvSettleMode(int value) {
    		p(s(value), 6);
    	}
    	
    	public void SetAborted(bool value) {
    		p(j(value), 9);
    	}
    	
    	public void SetBatchable(bool value) {
    		p(j(value), 10);
    	}

  		public Transfer() : base() {
  			d(v(20L));
    		U(192);
    		// Every new transfer starts with batchable true and message format 0, so both
    		// positions are filled even if a caller never sets them.
    		SetBatchable(true);
    		SetMessageFormat(0L);
  		}
	}
}
