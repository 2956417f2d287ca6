/*
 * Extends IBlockWriter with twenty-one script writes. Most take a name or three strings followed
 * by a flag and parallel int size and string value arrays. Several share a signature exactly and
 * differ only in name, so the method name at a call site is the only thing that selects the
 * behavior. The signatures never tie array lengths to each other.
 */
namespace QueryRewriting
{
	internal interface IScriptWriter : IBlockWriter
	{
		void WriteScriptValue(string name, int code, string value);

		/// <summary>
		/// Takes a name, a code and two more strings.
		/// </summary>
		void WriteScriptQuad(string name, int code, string first, string second);

		void WriteScriptTag(string name, int code, string tag);

		/// <summary>
		/// Three strings and a string array, with no flag or sizes.
		/// </summary>
		void WriteScriptList(string first, string second, string third, string[] values);

		/// <summary>
		/// WriteScriptFlagged and WriteScriptNamed have identical signatures: three strings, a
		/// flag, sizes and values.
		/// </summary>
		void WriteScriptFlagged(string first, string second, string third, bool flag, int[] sizes, string[] values);

		/// <summary>
		/// WriteScriptArrays, WriteScriptArraysAlt and WriteScriptArraysBatch share this name,
		/// value, flag, sizes, values signature.
		/// </summary>
		void WriteScriptArrays(string name, string value, bool flag, int[] sizes, string[] values);

		/// <summary>
		/// Eight parameters: three strings, a flag, then names, types, sizes and values arrays.
		/// </summary>
		void WriteScriptFull(string first, string second, string third, bool flag, string[] names, string[] types, int[] sizes, string[] values);

		void WriteScriptArraysAlt(string name, string value, bool flag, int[] sizes, string[] values);

		void WriteScriptArraysBatch(string name, string value, bool flag, int[] sizes, string[] values);

		/// <summary>
		/// A long time sits between the value and the flag, ahead of three arrays.
		/// </summary>
		void WriteScriptTimed(string name, string value, long time, bool flag, string[] names, int[] sizes, string[] values);

		/// <summary>
		/// WriteScriptLists and WriteScriptListsAlt take identical arguments.
		/// </summary>
		void WriteScriptLists(string name, string value, bool flag, string[] names, int[] sizes, string[] values);

		void WriteScriptListsAlt(string name, string value, bool flag, string[] names, int[] sizes, string[] values);

		void WriteScriptNamed(string first, string second, string third, bool flag, int[] sizes, string[] values);

		/// <summary>
		/// Nine parameters: name, value, long time, three bools, then names, sizes and values
		/// arrays; the three bools can be swapped without a compile error.
		/// </summary>
		void WriteScriptExtended(string name, string value, long time, bool first, bool second, bool third, string[] names, int[] sizes, string[] values);

		/// <summary>
		/// A code and two strings follow the name and value, then names, values and flags arrays.
		/// </summary>
		void WriteScriptDetails(string name, string value, int code, string first, string second, string[] names, string[] values, bool[] flags);

		void WriteScriptName(string name);

		void WriteScriptTitle(string title);

		void WriteScriptFlags(string name, int code, bool[] flags);

		/// <summary>
		/// Order is name, value, code, unlike the name, code, value order of WriteScriptValue; both
		/// strings share a type.
		/// </summary>
		void WriteScriptPair(string name, string value, int code);

		/// <summary>
		/// The blob takes a name, a value, a code, a long offset and the bytes.
		/// </summary>
		void WriteScriptBlob(string name, string value, int code, long offset, byte[] data);

		/// <summary>
		/// Takes a name, a value, an int start and length, and text.
		/// </summary>
		void WriteScriptIndexed(string name, string value, int start, int length, string text);
	}
}
