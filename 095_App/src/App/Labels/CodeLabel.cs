/*
 * Sealed label that passes its code and text unchanged to wJ.
 */
namespace App.Labels
{
	internal sealed class CodeLabel : wJ
	{
		public CodeLabel(int code, string text) : base(code, text)
		{
		}
	}
}
