/*
 * Overrides WS so that every call returns a new XWB instance.
 */
namespace rjo150g {
	internal sealed class XWT : vm {
		
	    public override WC WS() {
            WC result = new XWB();
	    	return result;
	    }
	}
}
