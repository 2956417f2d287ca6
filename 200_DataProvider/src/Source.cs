/*
 * Holds the list with descriptor 40, writing address 0, durable 1 and a selector filter at 7.
 */
namespace DataProvider
{
	internal sealed class Source : Performative {
  		public Source() : base() {
    		d(v(40L));
    		U(192);
  		}
  	
  		public void SetAddress(string value) {
    		p(ra(value), 0);
  		}

  		public void SetDurable(long value) {
    		p(Y(value), 1);
    	}

  		public void SetSelectorFilter(string value) {
    		p(CreateSelectorFilter(value), 7);
    	}

  		/// <summary>
  		/// Builds a two-entry list with U code 193: the key "selector" at 0 through rc, and the
  		/// selector text at 1 through ra, which is given its own fixed descriptor value before it
  		/// is stored.
  		/// </summary>
  		private Performative CreateSelectorFilter(string selector) {
    		Performative filter = new Performative();
    		filter.U(193);
    		filter.p(rc("selector"), 0);
    		Performative value = ra(selector);
    		value.d(v(77567109365764L));
    		filter.p(value, 1);
    		return(filter);
  		}
	}
}
