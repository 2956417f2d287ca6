/*
 * Holds a key and a type, both starting empty, plus a new FormatCache of options.
 */
using System;
namespace AttributeFormatters
{
	internal sealed class ExpansionState
	{
		public string Key;
		public string Type;
		public FormatCache Options;
		public ExpansionState()
		{
			Key = "";
			Type = "";
			Options = new FormatCache();
		}
	}
}
