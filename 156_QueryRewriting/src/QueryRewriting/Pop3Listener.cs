/*
 * Extends IStreamWriter2 with eight writes covering named values, pairs, indexed codes, coded
 * text, counts, flagged blobs, end markers and tags.
 */
namespace QueryRewriting
{
	internal interface Pop3Listener : IStreamWriter2
	{
		void WriteAuditValue(string name, int code, string value);

		void WriteAuditPair(string key, string value);

		/// <summary>
		/// Order is code, name, index, unlike the indexed writes elsewhere that take a name first.
		/// </summary>
		void WriteAuditIndexed(int code, string name, int index);

		void WriteAuditCode(int code, string text);

		void WriteAuditCount(int count);

		/// <summary>
		/// The blob takes a code, a long offset, an int length, the bytes and a trailing bool.
		/// </summary>
		void WriteAuditBlob(int code, long offset, int length, byte[] data, bool flag);

		void WriteAuditEnd(int code);

		void WriteAuditTag(int code, string tag);
	}
}
