namespace QueryEngine
{
	/// <summary>
	/// Holds shared long constants. The fields are static but not readonly, so any caller can
	/// overwrite them for the whole process.
	/// </summary>
	internal sealed class LongConstants
	{
		//===============================================================================
		//*	Methods
		//===============================================================================

		public LongConstants()
		{
		}

		//===============================================================================
		//*	Static Fields
		//===============================================================================

		public static long Zero = 0L;

		/// <summary>
		/// The largest value an unsigned 32-bit integer can hold, kept as a long so it fits without
		/// overflow.
		/// </summary>
		public static long MaxUInt32 = 4294967295L;

		public static long One = 1L;
	}
}
