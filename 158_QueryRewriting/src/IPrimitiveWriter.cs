/*
 * Typed binary writer with the same plain and Swapped numeric variants as IPrimitiveReader. Byte
 * and 16-bit values are passed as int, and WriteString takes an Encoding and returns an int.
 */
namespace QueryRewriting {
	internal interface IPrimitiveWriter
	{
		void WriteByte(int value);

		void WriteInt16(int value);

		void WriteUInt16(int value);

		void WriteInt32(int value);

		void WriteInt64(long value);

		void WriteSingle(float value);

		void WriteDouble(double value);

		void WriteInt16Swapped(int value);

		void WriteUInt16Swapped(int value);

		void WriteInt32Swapped(int value);

		void WriteInt64Swapped(long value);

		void WriteSingleSwapped(float value);

		void WriteDoubleSwapped(double value);

		void WriteBytes(byte[] value);

		int WriteString(string value, System.Text.Encoding encoding);
	}
}
