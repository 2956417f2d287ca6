/*
 * Validate is virtual and here returns false for every input string.
 */
namespace ConnectionProperties {
	internal class ValidatorBase : CertificateItemBase {
		public virtual bool Validate(string p) {
			bool retVal = false;
			return retVal;
		}
	}
}
