/*
 * Typed read contract. Each Read member has a matching Write member on IBinaryWriter, and IsAtEnd
 * reports when input runs out.
 */
namespace QueryRewriting {
	internal interface IBinaryReader
	{
		int ReadInt32();

		long ReadInt64();

		double ReadDouble();

		bool ReadBoolean();

		int ReadTypeCode();

		int ReadLength();

		string ReadString();

		byte[] ReadBytes();

		bool IsAtEnd();

		void Close();
	}
}
