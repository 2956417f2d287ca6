/*
 * Subclass of KPo whose constructors forward a code, a message, or both.
 */
namespace dpp150Q
{
	internal class KPv : dpp150Q.KPo
	{
		/// <summary>
		/// Passes code 0 to the base.
		/// </summary>
		public KPv() : base(0)
		{
		}
		public KPv(int code, string message) : base(code, message)
		{
		}
		public KPv(string message) : base(message)
		{
		}
	}
}
