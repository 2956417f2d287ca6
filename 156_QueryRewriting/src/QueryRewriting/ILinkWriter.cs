/*
 * Declares a name write and a record write that also takes a string-to-string dictionary.
 */
using System.Collections.Generic;


namespace QueryRewriting
{
	internal interface ILinkWriter
	{
		void WriteLinkName(string name);

		void WriteLinkRecord(string name, int code, string first, string second, IDictionary<string, string> values);
	}
}
