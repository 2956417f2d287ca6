/*
 * Extends IStreamWriter2 with ten emit methods for indexed, coded and tagged text, counts, key
 * pairs, a five-string record with a flag, end markers, binary chunks and named blobs.
 */
namespace QueryRewriting
{
	internal interface IRecordEmitter : IStreamWriter2
	{
		/// <summary>
		/// EmitIndexedText, EmitCodedText and EmitTaggedText all take an int and a string.
		/// </summary>
		void EmitIndexedText(int index, string text);

		void EmitCodedText(int code, string text);

		void EmitCountMarker(int count);

		void EmitTaggedText(int tag, string text);

		void EmitKeyPair(string key, string value);

		void EmitRecordFields(string first, string second, string third, string fourth, string fifth, bool flag);

		void EmitEndMarker(int code);

		/// <summary>
		/// The chunk takes a code, a long offset, an int length and the bytes.
		/// </summary>
		void EmitBinaryChunk(int code, long offset, int length, byte[] data);

		void EmitBlob(string name, byte[] data);

		void EmitNamedBlob(string first, string second, string third, byte[] data);
	}
}
