/*
 * Declares twelve command write methods over codes, names, indexes and groups of two to four
 * strings, with EndCommand as the only parameterless member. Each signature matches a member of
 * ICommandEmitter.
 */
namespace QueryRewriting
{
	internal interface ICommandWriter
	{
		void WriteCommandCode(int code, string text);

		/// <summary>
		/// Eight arguments in a fixed order: code, name, index, four strings, then a count; the
		/// four strings share a type, so their order is not checked.
		/// </summary>
		void WriteCommandRecord(int code, string name, int index, string first, string second, string third, string fourth, int count);

		void WriteCommandPair(string key, string value);

		void WriteCommandTriple(string first, string second, string third);

		/// <summary>
		/// WriteCommandGroup, WriteCommandLabel and WriteCommandTriple all take three strings; only
		/// the name tells them apart.
		/// </summary>
		void WriteCommandGroup(string first, string second, string third);

		void WriteCommandQuad(string first, string second, string third, string fourth);

		void WriteCommandName(string name);

		void EndCommand();

		/// <summary>
		/// WriteCommandIndexed and WriteCommandTagged differ in name only, both taking a string, a
		/// string, an int and a string.
		/// </summary>
		void WriteCommandIndexed(string name, string value, int index, string text);

		void WriteCommandTagged(string name, string value, int tag, string text);

		void WriteCommandLabel(string first, string second, string third);

		void WriteCommandExtended(string first, string second, string third, string fourth);
	}
}
