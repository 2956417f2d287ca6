/*
 * Reads the code at position 0 and accepts only 0 to 4; for example, 5 or -1 throws
 * ArchiveException 600. The constructor sets no descriptor.
 */
namespace DataProvider
{
	internal sealed class SaslOutcome : Performative {
		public int Code() {
			int code = rd(r(0));
			int result;
    		bool invalid = (code < 0 || code > 4);
    		if (!invalid) {
      			result = code;
    		} else {
      			throw new ArchiveException(600, "Invalid SASL Code.");
    		}
    		return(result);
  		}
		
		public SaslOutcome () : base() {}
	}
}
