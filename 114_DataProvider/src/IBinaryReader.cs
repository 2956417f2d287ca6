/*
 * Reads typed values from a byte source. Each multi-byte numeric read has a BE-suffixed variant,
 * and strings need an explicit length and Encoding.
 */
using System.Text;

namespace DataProvider
{
	internal interface IBinaryReader
	{
		bool HasMore();
		int ReadByte();
		/// <summary>
		/// The unsigned 16- and 24-bit reads return int, which holds any such value, up to
		/// 16,777,215, without sign loss.
		/// </summary>
		int ReadUInt16();
		int ReadUInt24();
		int ReadInt32();
		long ReadInt64();
		float ReadSingle();
		double ReadDouble();
		int ReadUInt16BE();
		int ReadUInt24BE();
		int ReadInt32BE();
		long ReadInt64BE();
		float ReadSingleBE();
		double ReadDoubleBE();
		byte[] ReadByteArray(int length);
		string ReadString(int length, Encoding encoding);
	}
}
