/*
 * Reads the string array at position 0 through rx. The constructor sets no descriptor and no U
 * code.
 */
namespace DataProvider
{
	internal sealed class SaslMechanisms : Performative {
		public string[] Mechanisms() {
			string[] result = rx(r(0));
			return(result);
		}
		
		public SaslMechanisms () : base() {}
	}
}
