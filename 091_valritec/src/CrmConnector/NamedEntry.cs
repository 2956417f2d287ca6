/*
 * Offers three EntryBase constructors: a parameterless one passing zero, code with text, or name
 * alone.
 */
using System.Data.Odbc;

namespace CrmConnector
{
	class NamedEntry : EntryBase
	{
		public NamedEntry() : base(0) { }
		public NamedEntry(int code, string text) : base(code, text) { }
		public NamedEntry(string name) : base(name) { }
	}
}
