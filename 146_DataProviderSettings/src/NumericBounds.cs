namespace DataProviderSettings
{
	/// <summary>
	/// A class providing a fixed set of constant values that are used by the metadata engine.
	/// </summary>
	internal sealed class NumericBounds
	{
		/// <summary>Zero as a 64-bit value.</summary>
		public static long Zero = 0L;
		/// <summary>The maximum value of the unsigned 32-bit range as a 64-bit value (4294967295).</summary>
		public static long MaxUnsigned = 4294967295L;
		/// <summary>One as a 64-bit value.</summary>
		public static long One = 1L;
	}
}
