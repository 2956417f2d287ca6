using System;

namespace QueryRewriting
{
	/// <summary>
	/// A versioned, length-prefixed binary record.
	/// </summary>
	internal sealed class BlobRecord
	{
		/// <summary>
		/// The record data.
		/// </summary>
		public byte[] Data = Argon2Constants.E;

		/// <summary>
		/// The record version.
		/// </summary>
		public int Version = 0;

		/// <summary>
		/// Initializes a new instance of the <see cref="BlobRecord"/> class.
		/// </summary>
		public BlobRecord()
		{
			// Every record starts at version 0; Data keeps its field default unless the
			// two-argument constructor replaces it.
			Version = 0;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BlobRecord"/> class.
		/// </summary>
		/// <param name="tag">The tag.</param>
		/// <param name="val">The val.</param>
		public BlobRecord(int tag, byte[] val)
		{
			Version = tag;
			Data = val;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BlobRecord"/> class.
		/// </summary>
		/// <param name="asnReader">The reader parameter.</param>
		internal BlobRecord(BitBuffer asnReader)
		{
			// Reads in the same order Serialize writes: version, then length, then exactly that
			// many data bytes.
			this.Version = asnReader.E();
			int length = asnReader.E();
			this.Data = asnReader.CO(length);
		}

		/// <summary>
		/// Serializes the record.
		/// </summary>
		/// <returns>The serialized record.</returns>
		public byte[] Serialize()
		{
			ByteWriter writer = new ByteWriter();
			writer.CE(this.Version);
			// A null Data is written as length 0 with no payload bytes, so it reads back as an
			// empty block rather than null.
			int num = ((this.Data != null) ? this.Data.Length : 0);
			writer.CE(num);
			if (num > 0)
			{
				writer.b(this.Data);
			}
			var result = writer.J();
			return result;
		}
	}
}
