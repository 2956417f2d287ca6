/*
 * Singleton validator that always rejects: Validate writes false into accepted[0] and reports a
 * configuration error, and RequiresCheck returns true.
 */
using lk1501j;

namespace DataProviders
{
	internal class RejectingCertValidator : ICertValidator
	{
		public static RejectingCertValidator Instance = new RejectingCertValidator();

		private RejectingCertValidator()
		{
		}

		public void Validate(IErrorHandler handler, byte[] certificate, object state, bool[] accepted)
		{
			// accepted needs at least one element and handler must be non-null, since both are
			// used unchecked.
			accepted[0] = false;
			handler.ReportError(1, LogLevel.U, "Cannot validate SSL connection due to configuration error. See the log for details.");
		}

		public bool RequiresCheck()
		{
			return true;
		}
	}
}
