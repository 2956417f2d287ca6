/*
 * Stores a 64-bit offset in the field cmq when no reader is attached, otherwise in the reader at
 * Position + 4, and steps its position in 12-byte entries.
 */
namespace cl220T
{
    #region using

    using System;

    #endregion

    internal sealed class HeP : Hef
    {
		#region 变量属性

		private Int64 cmq;

		#endregion

		public HeP(Hek anotherCorBlobReader, Int32 offset) :
			base(anotherCorBlobReader, offset)
		{
		}
		public HeP()
		{
		}
		
		#region Get/Set

		public Int64 GetOffset()
		{
			if (HeV == null)
			{
				return this.cmq;
			}
			else
			{
				// With a reader, the 64-bit offset sits 4 bytes into the entry; otherwise it lives
				// only in cmq.
				return this.HeV.ReadInt64(Position + 4);
			}
		}

		public void SetOffset(Int64 value)
		{
			if (HeV == null)
			{
				this.cmq = value;
			}
			else
			{
				this.HeV.WriteInt64(Position + 4, value);
			}
		}

		#endregion

		public static HeH GotoOffset_TableLocation(HeP anotherEntryInternalResource)
		{
			// The new reader shares this entry's reader and starts at its current Position.
			HeH tableReader = new HeH(
					anotherEntryInternalResource.HeV,
					anotherEntryInternalResource.Position);

			return tableReader;
		}

		/// <summary>
		/// Advances by whole 12-byte entries, so a value of 3 moves Position forward by 36 bytes,
		/// and returns the new Position.
		/// </summary>
		public Int32 GotoNext_TableEntry(Int32 sumOfByteValue)
		{
			this.Position += (sumOfByteValue * 12);

			Int32 position = this.Position;
			return position;
		}
	}
}
