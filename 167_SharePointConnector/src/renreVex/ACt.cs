namespace renreVex
{
	/// <summary>
	/// Sealed error type that only forwards a code and fallback message to AlJ, adding no state of
	/// its own.
	/// </summary>
	internal sealed class ACt : AlJ
	{
		/// @cond INTERNAL

		/// <summary>
		/// Create a new error with the specified code
		/// </summary>
        internal ACt (int code, string fallbackValue) : base(code, fallbackValue) { 
		}

		/// @endcond
	}
}
