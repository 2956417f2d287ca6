namespace elremex
{
	/// <summary>
	/// Wraps an error that was thrown during script execution.
	/// </summary>
	internal sealed class AmK : CodedException
	{

		/// <summary>
		/// Constructs a new error based on the passed in error.
		/// </summary>
		/// <param name="error"> The error that was thrown during script execution </param>
		internal AmK(CodedException error) : base(error.P(), error.u(), error.T())
		{
		}
	}
}
