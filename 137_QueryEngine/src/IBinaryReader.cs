/*
 * Reads primitives in default and little-endian byte order, plus raw byte runs and strings of a
 * given count decoded with a given encoding.
 */
namespace QueryEngine {
	using System.Text;

	internal interface IBinaryReader {
		bool ReadBoolean();
		int ReadByte();
		int ReadUnsignedByte();
		int ReadShort();
		int ReadInt();
		long ReadLong();
		float ReadFloat();
		double ReadDouble();
		int ReadShortLittleEndian();
		int ReadUnsignedShortLittleEndian();
		int ReadIntLittleEndian();
		long ReadLongLittleEndian();
		float ReadFloatLittleEndian();
		double ReadDoubleLittleEndian();
		byte[] ReadBytes(int count);
		string ReadString(int count, System.Text.Encoding encoding);
	}

}
