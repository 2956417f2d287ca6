/*
 * Sealed named entry whose constructor only passes its name and node to NamedEntryBase.
 */
using System.Security;

using QuickBooksAdapter;

namespace QuickBooksAdapter
{
	internal sealed class PlainFunction: NamedEntryBase
	{
		public PlainFunction(string name, INodeBase node) : base(name, node) 
		{
		}

	}
} 
