/*
 * Writes and reads value lists and rows through IBinaryWriter and IBinaryReader pairs.
 */
namespace QueryRewriting {
	internal interface IValueCodec
	{
		void WriteContents(IBinaryWriter writer, IValueList values);

		IValueList ReadGroup(IBinaryReader reader);

		void WriteNode(IBinaryWriter writer, IRowList2 row);

		IRowList2 ReadNode(IBinaryReader reader);
	}
}
