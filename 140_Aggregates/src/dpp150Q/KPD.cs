/*
 * Subclass of KPo that forwards a code and message to its base.
 */
namespace dpp150Q
{
	internal class KPD : dpp150Q.KPo
	{
		public KPD(int code, string message) : base(code, message)
		{
		}
	}
}
