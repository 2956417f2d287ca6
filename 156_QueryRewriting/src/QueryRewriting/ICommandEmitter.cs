/*
 * Declares twelve command emit methods over codes, names, indexes and groups of two to four
 * strings. FinishCommand is the only member with no parameters. The parameter lists match
 * ICommandWriter one for one, with Emit in place of Write and FinishCommand in place of
 * EndCommand.
 */
namespace QueryRewriting
{
	internal interface ICommandEmitter
	{
		void EmitCommandCode(int code, string text);

		/// <summary>
		/// Eight arguments in a fixed order: code, name, index, four strings, then a count.
		/// </summary>
		void EmitCommandRecord(int code, string name, int index, string first, string second, string third, string fourth, int count);

		void EmitCommandPair(string key, string value);

		void EmitCommandTriple(string first, string second, string third);

		/// <summary>
		/// EmitCommandGroup and EmitCommandLabel share EmitCommandTriple's three-string signature,
		/// so only the method name distinguishes them at a call site.
		/// </summary>
		void EmitCommandGroup(string first, string second, string third);

		void EmitCommandQuad(string first, string second, string third, string fourth);

		void EmitCommandName(string name);

		void FinishCommand();

		/// <summary>
		/// EmitCommandIndexed and EmitCommandTagged share one signature, with a string, a string,
		/// an int and a string.
		/// </summary>
		void EmitCommandIndexed(string name, string value, int index, string text);

		void EmitCommandTagged(string name, string value, int tag, string text);

		void EmitCommandLabel(string first, string second, string third);

		void EmitCommandExtended(string first, string second, string third, string fourth);
	}
}
