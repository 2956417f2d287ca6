/*
 * Holds the list with descriptor 19, with a getter for each of positions 0 to 8 and setters for 0
 * to 6 and 8. Position 7 can only be read. Positions 1 and 8 have no Has method, so their getters
 * alone cannot show whether an entry was present. Every numeric entry goes through W on read and Y
 * on write.
 */
namespace DataProvider
{
	internal sealed class Flow : Performative {
		public long NextIncomingId() {
			long result = W(r(0), 0L);
			return(result);
		}
		
		public long IncomingWindow() {
			long result = W(r(1), 0L);
			return(result);
		}

		public long NextOutgoingId() {
			long result = W(r(2), 0L);
    		return(result);
  		}
		
		public long OutgoingWindow() {
			long result = W(r(3), 0L);
			return(result);
		}
		
		public long Handle() {
			long result = W(r(4), 0L);
			return(result);
		}
	
		public long DeliveryCount() {
			long result = W(r(5), 0L);
			return(result);
		}
		
		public long LinkCredit() {
			long result = W(r(6), 0L);
			return(result);
		}
		
		public long Available() {
			long result = W(r(7), 0L);
			return(result);
		}

		public bool Echo() {
      		bool result = r(r(8), false);
      		return(result);
    	}
    	
    	/// <summary>
    	/// Each Has method passes x the same position that the matching getter reads.
    	/// </summary>
    	public bool HasNextIncomingId() {
			bool result = x(0);
			return(result);
		}
		
		public bool HasNextOutgoingId() {
			bool result = x(2);
			return(result);
		}
		
		public bool HasOutgoingWindow() {
			bool result = x(3);
			return(result);
		}

		public bool HasHandle() {
			bool result = x(4);
			return(result);
		}

		public bool HasDeliveryCount() {
			bool result = x(5);
			return(result);
		}
		
		public bool HasLinkCredit() {
			bool result = x(6);
			return(result);
		}
		
		public bool HasAvailable() {
			bool result = x(7);
			return(result);
		}

  		public void SetNextIncomingId(long value) {
    		p(Y(value), 0);
  		}
  		
  		public void SetIncomingWindow(long value) {
    		p(Y(value), 1);
    	}
    	
    	public void SetNextOutgoingId(long value) {
    		p(Y(value), 2);
    	}
    	
    	public void SetOutgoingWindow(long value) {
    		p(Y(value), 3);
    	}
    	
    	public void SetHandle(long value) {
    		p(Y(value), 4);
    	}
    	
    	public void SetDeliveryCount(long value) {
    		p(Y(value), 5);
    	}
    	
    	public void SetLinkCredit(long value) {
    		p(Y(value), 6);
    	}
    	
    	/// <summary>
    	/// The echo flag is written with j, like the boolean setters in the other list classes.
    	/// </summary>
    	public void SetEcho(bool value) {
    		p(j(value), 8);
    	}

  		public Flow() : base() {
    		d(v(19L));
    		U(192);
  		}
	}
}
