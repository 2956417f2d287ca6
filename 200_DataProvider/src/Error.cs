/*
 * Holds the list with descriptor 29, carrying a condition at 0, a description at 1 and an info map
 * at 2. It also converts other lists into this form. FromDescribed is the entry point the frame
 * classes use: it returns null when given null or when Y() holds, and otherwise builds a new Error
 * filled through rH.
 */
using System.Collections;

namespace DataProvider
{
	internal sealed class Error : Performative {
		public Error() : base() {
			d(v(29L));
			U(192);
		}
		
		public Error(string condition, string description) : base() {
			d(v(29L));
			U(192);
    		SetCondition(condition);
    		SetDescription(description);
  		}

		public string Condition() {
			string result = U(r(0), null);
			return(result);
		}

		public string Description() {
			// Description passes "" to m, while Condition passes null to U, so the two getters can
			// differ for an absent entry.
			string result = m(r(1), "");
			return(result);
		}

		public Hashtable Info() {
			Hashtable result = rP(r(2));
			return(result);
		}

		public bool HasDescription() {
    		bool result = x(1);
    		return(result);
    	}
    	
    	public bool HasInfo() {
    		bool result = x(2);
    		return(result);
    	}

		public void SetCondition(string value) {
    		// The condition is written with rc and the description with ra. Properties uses the
    		// same split for content type and message id.
    		p(rc(value), 0);
  		}

  		public void SetDescription(string value) {
    		p(ra(value), 1);
    	}

  		public static Error FromDescribed(Performative described) {
    		Error error;
    		bool present = (described != null && !described.Y());
    		if (!present) {
      			error = null;
    		} else {
      			error = new Error();
      			error.rH(described);
    		}
    		return(error);
  		}
	}
}
