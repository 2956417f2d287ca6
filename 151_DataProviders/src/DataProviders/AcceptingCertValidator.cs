/*
 * Singleton validator whose Validate leaves the accepted flag untouched and whose RequiresCheck
 * returns false. CertificateValidator uses it as its default policy.
 */
using lk1501j;

namespace DataProviders
{
	internal class AcceptingCertValidator : ICertValidator
	{
		public static AcceptingCertValidator Instance = new AcceptingCertValidator();

		private AcceptingCertValidator()
		{
		}

		public void Validate(IErrorHandler handler, byte[] certificate, object state, bool[] accepted)
		{
		}

		public bool RequiresCheck()
		{
			return false;
		}
	}
}
