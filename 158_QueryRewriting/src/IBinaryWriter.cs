/*
 * Typed write contract whose WriteX members each have a ReadX counterpart on IBinaryReader.
 * ISerializationContext builds such a reader from a writer.
 */
namespace QueryRewriting {
	internal interface IBinaryWriter
	{
		void WriteInt32(int value);

		void WriteInt64(long value);

		void WriteDouble(double value);

		void WriteBoolean(bool value);

		void WriteTypeCode(int value);

		void WriteLength(int value);

		void WriteString(string value);

		void WriteBytes(byte[] value);

		void Flush();

		void Close();
	}
}
