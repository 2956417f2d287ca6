/*
 * Holds the list with descriptor 16. Container id 0 and hostname 1 can only be written; maximum
 * frame size 2, channel max 3 and idle timeout 4 are read and written; properties at 9 can only be
 * read, as a Hashtable through rU.
 */
using System.Collections;

namespace DataProvider
{
	internal sealed class Open2 : Performative {
		public long MaxFrameSize() {
			// Maximum frame size and channel max pass 0xFFFFFFFF and 0xFFFF to their readers,
			// where idle timeout passes 0. Channel max is read with B but written with W.
			long result = W(r(2), 0xFFFFFFFFL);
			return(result);
		}
		
		public int ChannelMax() {
			int result = B(r(3), 0xFFFF);
    		return(result);
  		}
  		
  		public long IdleTimeout() {
    		long result = W(r(4), 0L);
    		return(result);
  		}

		public Hashtable Properties() {
    		return(rU(r(9)));
  		}

  		public void SetContainerId(string value) {
    		p(ra(value), 0);
  		}

		public void SetHostname(string value) {
    		p(ra(value), 1);
    	}
    	
    	public void SetMaxFrameSize(long value) {
    		p(Y(value), 2);
    	}
    	
    	public void SetChannelMax(int value) {
    		p(W(value), 3);
    	}
    	
    	public void SetIdleTimeout(long value) {
    		p(Y(value), 4);
    	}

  		public Open2() : base() {
   			d(v(16L));
			U(192);
  		}
	}
}
