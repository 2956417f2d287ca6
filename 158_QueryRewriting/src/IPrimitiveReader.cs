/*
 * Typed binary reader in which most numeric reads come in a plain and a Swapped variant. Byte and
 * 16-bit reads return int, and ReadString needs an explicit length and Encoding.
 */
namespace QueryRewriting {
	internal interface IPrimitiveReader
	{
		bool ReadBoolean();

		int ReadByte();

		int ReadInt16();

		int ReadUInt16();

		int ReadInt32();

		long ReadInt64();

		float ReadSingle();

		double ReadDouble();

		int ReadInt16Swapped();

		int ReadUInt16Swapped();

		int ReadInt32Swapped();

		long ReadInt64Swapped();

		float ReadSingleSwapped();

		double ReadDoubleSwapped();

		byte[] ReadBytes(int count);

		string ReadString(int length, System.Text.Encoding encoding);
	}
}
