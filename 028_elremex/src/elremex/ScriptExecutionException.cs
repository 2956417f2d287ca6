namespace elremex
{
	/// <summary>
	/// Wraps an error that was thrown during script execution.
	/// </summary>
	internal sealed class ScriptExecutionException : CodedException
	{

		/// <summary>
		/// Constructs a new error based on the passed in error.
		/// </summary>
		/// <param name="error"> The error that was thrown during script execution </param>
		internal ScriptExecutionException(CodedException error) : base(error.P(), error.u(), error.T())
		{
		}
	}
}
