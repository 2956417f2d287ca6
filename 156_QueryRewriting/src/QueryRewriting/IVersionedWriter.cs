/*
 * Extends IBlockWriter with ten versioned writes, open and close tags, and bool field writes.
 */
namespace QueryRewriting
{
	internal interface IVersionedWriter : IBlockWriter
	{
		/// <summary>
		/// WriteVersionedText, WriteVersionedLabel and WriteVersionedValue share a name, int
		/// version, string signature.
		/// </summary>
		void WriteVersionedText(string name, int version, string text);

		void WriteVersionedFlags(string name, int version, bool[] flags);

		void WriteVersionedLabel(string name, int version, string label);

		void WriteVersionedValue(string name, int version, string value);

		void WriteOpenTag(string tag);

		void WriteCloseTag(string tag);

		/// <summary>
		/// The version here is a long, while the other versioned writes take an int.
		/// </summary>
		void WriteVersionedBlob(string name, long version, byte[] data);

		void WriteVersionedPair(string name, int version, string key, string value);

		void WriteBoolField(string name, bool value);

		/// <summary>
		/// WriteBoolField takes one bool; WriteBoolList takes an array.
		/// </summary>
		void WriteBoolList(string name, bool[] values);
	}
}
