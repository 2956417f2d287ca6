/*
 * Extends IStreamWriter2 with fourteen index writes over codes, names, lengths, text, flags,
 * labels, byte data and runs of two to five strings. Several members share a signature and differ
 * only in name, so picking the right method at the call site matters.
 */
namespace QueryRewriting
{
	internal interface IIndexWriter2 : IStreamWriter2
	{
		/// <summary>
		/// WriteIndexCode and WriteIndexText share an int-and-string signature, as do
		/// WriteIndexLabel and WriteIndexName.
		/// </summary>
		void WriteIndexCode(int code, string text);

		void WriteIndexValue(string name, int code, string value);

		void WriteIndexTag(int code, string tag);

		void WriteIndexText(int code, string text);

		/// <summary>
		/// WriteIndexSpan and WriteIndexRange take the same code, name, length and text.
		/// </summary>
		void WriteIndexSpan(int code, string name, int length, string text);

		void WriteIndexRange(int code, string name, int length, string text);

		void WriteIndexTriple(int code, string key, string value);

		void WriteIndexFlags(int code, string name, int length, string text, bool[] flags);

		void WriteIndexLabel(int code, string label);

		void WriteIndexName(int code, string name);

		/// <summary>
		/// A code, name and length precede two strings and the bytes.
		/// </summary>
		void WriteIndexBlob(int code, string name, int length, string first, string second, byte[] data);

		/// <summary>
		/// Takes three strings.
		/// </summary>
		void WriteIndexPair(string first, string second, string third);

		void WriteIndexQuad(string first, string second, string third, string fourth, string fifth);

		/// <summary>
		/// Three strings come first, then a code and text.
		/// </summary>
		void WriteIndexRecord(string first, string second, string third, int code, string text);
	}
}
