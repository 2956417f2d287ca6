using System;
/// @cond INTERNAL
namespace renreVex
{
	/// <summary>
	/// Sealed error type passing its code and fallback message to AlJ; the second constructor also
	/// keeps an underlying exception as the cause.
	/// </summary>
	internal sealed class ACU : AlJ
	{
		/// <summary>
		/// Create a new error with the specified code
		/// </summary>
		internal ACU (int code, string fallbackValue) : base(code, fallbackValue) {
		}
		
		/// <summary>
		/// Create a new exception with the specified code
		/// </summary>
		internal ACU (Exception innerException, int code, string fallbackValue) : base(innerException, code, fallbackValue) {
		}
	}
}
/// @endcond
