/*
 * Holds the list with descriptor 115, of which only message id 0, content type 6 and content
 * encoding 7 are accessed. Each setter writes null instead of a value when StringHelper.yC holds
 * for the text, and this is how EncodeSections strips content type and encoding.
 */
namespace DataProvider
{
	internal sealed class Properties : Performative {
		public Properties() : base() {
    		d(v(115L));
    		U(192);
  		}

  		public string MessageId(bool simplified) {
    		Performative id = r(0);
    		string result;
    		// An entry whose n() is 64 counts as absent and gives the empty string.
    		bool present = (id != null && !(id.n() == 64));
    		if (!present) {
      			result = "";
    		} else {
      			bool notString = ((id.n() != 161)
						 	 && !(id.n() == 177));
      			// Codes 161 and 177 are returned through Ai. Any other code goes through rN with
      			// the simplified flag, which Message supplies from IsConnectionClosed.
      			if (!notString) {
        			result = id.Ai();
      			} else {
        			result = id.rN(simplified);
      			}
    		}
    		return(result);
  		}

  		public string ContentType() {
    		string result = U(r(6), "");
    		return(result);
  		}

  		public string ContentEncoding() {
    		string result = U(r(7), "");
    		return(result);
  		}

  		public void SetMessageId(string value) {
    		p(StringHelper.yC(value) ? null : ra(value), 0);
  		}

  		public void SetContentType(string value) {
    		p(StringHelper.yC(value) ? null : rc(value), 6);
  		}

  		public void SetContentEncoding(string value) {
    		p(StringHelper.yC(value) ? null : rc(value), 7);
  		}
	}
}
