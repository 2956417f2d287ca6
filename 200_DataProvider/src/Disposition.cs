/*
 * Holds the list with descriptor 21: role 0, first 1, last 2, settled 3, state 4 and batchable 5.
 * Last can only be read, and role and batchable can only be written.
 */
namespace DataProvider
{
	internal sealed class Disposition : Performative {
		public long First() {
			long result = W(r(1), 0L);
			return(result);
		}

		public long Last() {
			long result = W(r(2), 0L);
			return(result);
		}

		public bool Settled() {
			bool result = r(r(3), false);
			return(result);
		}

		public DeliveryState State() {
			// Each call builds a new DeliveryState and fills it from position 4 through rH.
			DeliveryState result = new DeliveryState();
			result.rH(r(4));
			return(result);
		}

		public bool HasLast() {
			bool result = x(2);
			return(result);
		}

  		public void SetRole(bool value) {
    		p(j(value), 0);
  		}

  		public void SetFirst(long value) {
    		p(Y(value), 1);
    	}

  		public void SetSettled(bool value) {
    		p(j(value), 3);
    	}

  		public void SetState(DeliveryState value) {
    		p(value, 4);
    	}
    	
    	public void SetBatchable(bool value) {
    		p(j(value), 5);
    	}

  		public Disposition() : base() {
    		d(v(21L));
    		U(192);
    		// Every new instance starts with batchable set to true at position 5.
    		SetBatchable(true);
  		}
	}
}
