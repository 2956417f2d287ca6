namespace QueryEngine {
	using System.Text;

	/// <summary>
	/// Writes primitives in default and little-endian byte order, raw byte arrays, and strings
	/// encoded with a given encoding; only WriteString returns a value, an int.
	/// </summary>
	internal interface IBinaryWriter {
		void WriteBoolean(int value);
		void WriteByte(int value);
		void WriteShort(int value);
		void WriteInt(int value);
		void WriteLong(long value);
		void WriteFloat(float value);
		void WriteDouble(double value);
		void WriteShortLittleEndian(int value);
		void WriteUnsignedShortLittleEndian(int value);
		void WriteIntLittleEndian(int value);
		void WriteLongLittleEndian(long value);
		void WriteFloatLittleEndian(float value);
		void WriteDoubleLittleEndian(double value);
		void WriteBytes(byte[] value);
		int WriteString(string value, System.Text.Encoding encoding);
	}

}
