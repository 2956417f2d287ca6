/*
 * Sealed concrete type that adds nothing but passing an id and name to NamedBase.
 */
#pragma warning disable

namespace App.Lookups
{
	internal sealed class NamedItem : NamedBase
	{
		public NamedItem(int id, string name) : base(id, name)
		{
		}
	}
}
