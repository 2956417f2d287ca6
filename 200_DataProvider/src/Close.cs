/*
 * Holds the list with descriptor 24, whose single entry at position 0 is an Error. It is written
 * directly and read back through Error.FromDescribed, which may give null.
 */
namespace DataProvider
{
	internal sealed class Close : Performative {
  		public void SetError(Error value) {
    		p(value, 0);
    	}
    	
    	public Error Error() {
			Error result = DataProvider.Error.FromDescribed(r(0));
			return(result);
		}

  		public Close() : base() {
    		d(v(24L));
    		U(192);
  		}
	}
}
