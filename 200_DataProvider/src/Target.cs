/*
 * Holds the list with descriptor 41 and only writes address 0 and durable 1.
 */
namespace DataProvider
{
	internal sealed class Target : Performative {
  		public Target() : base() {
    		d(v(41L));
    		U(192);
  		}
  	
  		public void SetAddress(string value) {
    		p(ra(value), 0);
  		}
  		
  		public void SetDurable(long value) {
    		p(Y(value), 1);
    	}
	}
}
