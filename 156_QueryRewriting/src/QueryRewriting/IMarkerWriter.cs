/*
 * Extends IStreamWriter2 with ten marker writes covering coded text, named values, labels, keyed
 * pairs, single and array flags, begin and end steps, and a blob.
 */
namespace QueryRewriting
{
	internal interface IMarkerWriter : IStreamWriter2
	{
		/// <summary>
		/// WriteMarkerText and WriteMarkerCode take the same int-and-string arguments.
		/// </summary>
		void WriteMarkerText(int code, string text);

		void WriteMarkerCode(int code, string text);

		void WriteMarkerValue(string name, int code, string value);

		void WriteMarkerLabel(int code, string label);

		void WriteMarkerPair(int code, string key, string value);

		void WriteMarkerFlag(bool flag);

		void WriteMarkerFlags(bool[] flags);

		void BeginMarker();

		void EndMarker();

		/// <summary>
		/// The blob takes only a long offset and bytes, with no code or length.
		/// </summary>
		void WriteMarkerBlob(long offset, byte[] data);
	}
}
