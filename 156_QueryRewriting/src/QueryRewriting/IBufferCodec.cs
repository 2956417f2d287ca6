/*
 * Declares a buffer codec. Encoding takes input bytes, a name, a key, text and an offset/length
 * range, and decoding also takes a Hashtable of options.
 */
using System.Collections;


namespace QueryRewriting
{
	internal interface IBufferCodec
	{
		void SetBufferTag(int code, string tag);

		void EncodeBufferRecord(int code, string first, string second, bool flag, string third, string fourth, string fifth);

		void SetBufferCount(int count, int size);

		void EncodeBufferBlock(byte[] input, string name, byte[] key, string text, int offset, int length);

		/// <summary>
		/// output is passed by ref, so an implementation may replace the caller's array reference
		/// and not only fill the existing array.
		/// </summary>
		void DecodeBufferBlock(byte[] input, string name, byte[] key, int length, Hashtable options, ref byte[] output);
	}
}
