using System;

namespace App.Networking
{
	/// <summary>
	/// 
	///  Represents an index record read from the data dictionary.
	/// 
	/// </summary>
	internal class IndexInfo {
		/// <summary>
		/// 
		///  The key number.
		/// 
		/// </summary>
		public readonly int KeyNumber;

		/// <summary>
		/// 
		///  The offset value.
		/// 
		/// </summary>
		public readonly int Offset;

		/// <summary>
		/// 
		///  The name.
		/// 
		/// </summary>
		public readonly string Name;

		/// <summary>
		/// 
		///  Flag bits.
		/// 
		/// </summary>
		public readonly int Flags;

		/// <summary>
		/// 
		///  The type.
		/// 
		/// </summary>
		public readonly int Type;

		/// <summary>
		/// 
		///  The length.
		/// 
		/// </summary>
		public readonly int Length;

		/// <summary>
		/// 
		///  The segment.
		/// 
		/// </summary>
		public readonly int Segment;

		/// <summary>
		/// 
		///  The key attribute bits.
		/// 
		/// </summary>
		public readonly int KeyAttributes;

		/// <summary>
		/// 
		///  The version of the record layout.
		/// 
		/// </summary>
		private byte recordType;

		/// <summary>
		/// 
		///  Specify a constructor for class {@code IndexInfo}.
		/// 
		/// </summary>
		public IndexInfo(byte recordType, int keyNumber, int offset, string name, int flags, int type,
			int length, int segment, int keyAttributes) {
			this.recordType = recordType;
			this.KeyNumber = keyNumber;
			this.Offset = offset;
			this.Name = name.Trim();
			this.Flags = flags;
			this.Type = type;
			this.Length = length;
			this.Segment = segment;
			this.KeyAttributes = keyAttributes;
		}

		/// <summary>
		/// 
		///  Returns whether the flags equal 255.
		/// 
		/// </summary>
		public bool IsPrimary() {
			return (this.Flags == 255);
		}

		/// <summary>
		/// 
		///  Returns whether the flags equal 227.
		/// 
		/// </summary>
		public bool IsAutoIncrement() {
			return (this.Flags == 227);
		}

		/// <summary>
		/// 
		/// Key attribute bit 4 is set.
		/// 
		/// </summary>
		public bool IsSegmented() {
			return ((0x4 & this.KeyAttributes) > 0);
		}
	}
}
