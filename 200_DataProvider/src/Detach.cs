/*
 * Holds the list with descriptor 22: handle at 0, a closed flag at 1 that can only be written, and
 * an Error at 2 that can only be read.
 */
namespace DataProvider
{
	internal sealed class Detach : Performative {
		public long Handle() {
			long result = W(r(0), 0L);
			return(result);
		}
	
		public Error Error() {
			Error result = DataProvider.Error.FromDescribed(r(2));
			return(result);
		}

  		public void SetHandle(long value) {
    		p(Y(value), 0);
  		}

  		public void SetClosed(bool value) {
    		p(j(value), 1);
    	}

  		public Detach() : base() {
    		d(v(22L));
    		U(192);
  		}
	}
}
