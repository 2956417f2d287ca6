/*
 * Extends IStreamWriter2 with six string writes; two pairs of them have identical signatures.
 */
namespace QueryRewriting
{
	internal interface IStringWriter : IStreamWriter2
	{
		/// <summary>
		/// WriteStringA and WriteStringB both take one string.
		/// </summary>
		void WriteStringA(string text);

		void WriteStringB(string text);

		/// <summary>
		/// WriteStringFlagged and WriteStringPairFlagged take the same three strings and a flag.
		/// </summary>
		void WriteStringFlagged(string first, string second, string third, bool flag);

		void WriteStringCode(int code, string text);

		void WriteStringName(string name);

		void WriteStringPairFlagged(string first, string second, string third, bool flag);
	}
}
