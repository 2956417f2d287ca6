/*
 * Sealed named entry like PlainFunction, plus one static default value string shared by all
 * instances.
 */
using System.Security;

using QuickBooksAdapter;

namespace QuickBooksAdapter
{
	internal sealed class ValueFunction : NamedEntryBase
	{
		public static string DefaultValue = "VALUEOFFUNC";        


		public ValueFunction(string name, INodeBase node) : base(name, node) 
		{
		}

	}
} 
