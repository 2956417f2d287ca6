/*
 * Immutable outcome of a validator. Success carries no message and is never recoverable. Failure
 * carries a message and is non-recoverable unless the two-argument overload sets otherwise.
 * Passed, Message and IsRecoverableValue expose the three fields.
 */
namespace QueryRewriting
{
	internal class ValidationResult
	{
		// Properties...
		private readonly bool passed;
		private readonly string message;
		private readonly bool recoverable;

		// Methods...
		public static ValidationResult Success()
		{
			return new ValidationResult(true, null, false);
		}

		public static ValidationResult Failure(string errorMessage)
		{
			return Failure(errorMessage, false);
		}

		public static ValidationResult Failure(string errorMessage, bool isRecoverable)
		{
			return new ValidationResult(false, errorMessage, isRecoverable);
		}

		private ValidationResult(bool isValid, string text, bool isRecoverable)
		{
			passed = isValid;
			message = text;
			recoverable = isRecoverable;
		}

		public bool Passed()
		{
			return passed;
		}

		public string Message()
		{
			return message;
		}

		public bool IsRecoverableValue()
		{
			return recoverable;
		}
	}
}
