/*
 * Holds the list with descriptor 65 and only writes to it: the mechanism at 0 through rc, the
 * initial response bytes at 1 through rr, and the hostname at 2 through ra.
 */
namespace DataProvider
{
	internal sealed class SaslInit : Performative {
		 public SaslInit() : base() {
    		d(v(65L));
    		U(192);
  		}

  		public void SetMechanism(string value) {
    		p(rc(value), 0);
  		}
  		
  		public void SetInitialResponse(byte[] value) {
    		p(rr(value), 1);
    	}
  		
  		public void SetHostname(string value) {
    		p(ra(value), 2);
    	}
	}
}
