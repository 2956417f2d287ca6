/*
 * Adds no members to EntryBase; its only constructor forwards code and text.
 */
using System.Data.Odbc;

namespace CrmConnector
{
	class CodedEntry : EntryBase
	{
		public CodedEntry(int code, string text) : base(code, text) { }
	}
}
