using System;

namespace dlo150p
{
	/// <summary>
	/// ElementException.
	/// </summary>
	internal sealed class Cyx : System.Exception
	{
		internal Cyx () : base ("No more elements.") {}
	}
}
