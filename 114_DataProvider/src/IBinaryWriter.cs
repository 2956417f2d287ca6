/*
 * Writer counterpart to IBinaryReader; each numeric write is paired with a BigEndian-suffixed
 * variant, and strings take an explicit Encoding.
 */
namespace DataProvider
{
	internal interface IBinaryWriter
	{
		/// <summary>
		/// WriteByte, WriteInt16 and WriteInt24 all accept int, so the signature itself does not
		/// limit a value to the width that is written.
		/// </summary>
		void WriteByte(int value);
		void WriteInt16(int value);
		void WriteInt24(int value);
		void WriteInt32(int value);
		void WriteInt64(long value);
		/// <summary>
		/// The big-endian variants here use the full BigEndian suffix, where the reader uses BE.
		/// </summary>
		void WriteSingleBigEndian(float value);
		void WriteDoubleBigEndian(double value);
		void WriteInt16BigEndian(int value);
		void WriteInt24BigEndian(int value);
		void WriteInt32BigEndian(int value);
		void WriteInt64BigEndian(long value);
		void WriteSingle(float value);
		void WriteDouble(double value);
		void WriteBytes(byte[] data);
		void WriteString(string text, System.Text.Encoding encoding);
	}
}
