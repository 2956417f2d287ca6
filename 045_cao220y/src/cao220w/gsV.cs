/*
 * Declares a sealed subclass that adds nothing and only forwards its name and context to gsR's
 * constructor.
 */
using cao220w;

namespace cao220w
{
	internal sealed class gsV : gsR
	{
		public gsV(string name, gTQ context) : base(name, context)
		{
		}
	}
}
