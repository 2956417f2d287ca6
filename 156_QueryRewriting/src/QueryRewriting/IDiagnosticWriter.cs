/*
 * Extends IStreamWriter2 with twelve diagnostic writes. They cover named and coded values, pairs,
 * triples, groups, timed five-string records, a nine-value record with a time, counts, spans, end
 * markers, tags and flag arrays.
 */
namespace QueryRewriting
{
	internal interface IDiagnosticWriter : IStreamWriter2
	{
		void WriteDiagnosticValue(string name, int code, string value);

		void WriteDiagnosticPair(string key, string value);

		void WriteDiagnosticTriple(string first, string second, string third);

		void WriteDiagnosticGroup(string first, string second, string third);

		/// <summary>
		/// Five strings are followed by a long time, so the time is always the last argument here.
		/// </summary>
		void WriteDiagnosticTimed(string first, string second, string third, string fourth, string fifth, long time);

		/// <summary>
		/// A name and a long time come first, followed by seven strings named value1 to value7.
		/// </summary>
		void WriteDiagnosticRecord(string name, long time, string value1, string value2, string value3, string value4, string value5, string value6, string value7);

		void WriteDiagnosticCode(int code, string text);

		void WriteDiagnosticCount(int count);

		/// <summary>
		/// A span here carries text, not bytes.
		/// </summary>
		void WriteDiagnosticSpan(int code, long offset, int length, string text);

		void WriteDiagnosticEnd(int code);

		void WriteDiagnosticTag(int code, string tag);

		void WriteDiagnosticFlags(string name, bool[] flags);
	}
}
