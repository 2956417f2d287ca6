/*
 * Defines an XJU subclass that can be built with no arguments, from a code and text, or from text
 * alone.
 */
namespace alteRex
{
	internal class FlexibleNode : XJU
	{
		/// <summary>
		/// Without arguments, the base receives a code of 0.
		/// </summary>
		public FlexibleNode() : base(0)
		{
		}

		public FlexibleNode(int code, string text) : base(code, text)
		{
		}

		public FlexibleNode(string text) : base(text)
		{
		}
	}
}
