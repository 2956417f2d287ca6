namespace App.Networking
{
	/// <summary>
	/// 
	///  Represents a key segment record read from the data dictionary.
	/// 
	/// </summary>
	internal class KeySegment {
		/// <summary>
		/// 
		///  The segment number.
		/// 
		/// </summary>
		public readonly int SegmentNumber;

		/// <summary>
		/// 
		///  The segment offset.
		/// 
		/// </summary>
		public readonly int SegmentOffset;

		/// <summary>
		/// 
		///  The segment length.
		/// 
		/// </summary>
		public readonly int SegmentLength;

		/// <summary>
		/// 
		///  The segment type.
		/// 
		/// </summary>
		public readonly int SegmentType;

		/// <summary>
		/// 
		///  The segment flag bits.
		/// 
		/// </summary>
		public readonly int SegmentFlags;

		/// <summary>
		/// 
		///  The version of the record layout.
		/// 
		/// </summary>
		private byte recordType;

		/// <summary>
		/// 
		///  Specify a constructor for class {@code KeySegment}.
		/// 
		/// </summary>
		public KeySegment(byte recordType, int segmentNumber, int segmentOffset, int segmentLength, int segmentType, int segmentFlags) {
			this.recordType = recordType;
			this.SegmentNumber = segmentNumber;
			this.SegmentOffset = segmentOffset;
			this.SegmentLength = segmentLength;
			this.SegmentType = segmentType;
			this.SegmentFlags = segmentFlags;
		}

		/// <summary>
		/// 
		///  Returns whether flag bit 16384 is set.
		/// 
		/// </summary>
		public bool IsNullableSegment() {
			return ((16384 & this.SegmentFlags) > 0);
		}
	}
}
