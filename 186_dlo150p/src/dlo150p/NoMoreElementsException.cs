using System;

namespace dlo150p
{
	/// <summary>
	/// ElementException.
	/// </summary>
	internal sealed class NoMoreElementsException : System.Exception
	{
		internal NoMoreElementsException () : base ("No more elements.") {}
	}
}
