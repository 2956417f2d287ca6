/*
 * DSc extends DST and passes its code and message straight to the base constructor.
 */
namespace rqo150w
{
	internal class DSc : DST
	{
		public DSc(int code, string message) : base(code, message)
		{
		}
	}
}
