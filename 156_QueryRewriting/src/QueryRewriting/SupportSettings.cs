/*
 * Collects optional feature flags from support-setting rows. Each known column overrides its field
 * only when the row carries a value, so missing columns keep the defaults below. The second
 * argument given to StringUtil2.uD matches each field's initial value. When several rows arrive,
 * later rows override earlier ones for the columns they carry.
 */
namespace QueryRewriting
{
	internal sealed class SupportSettings : IReportVisitor
	{
		public void Visit(ResultRow row)
		{
			string text = row.Br("SUPPORT_MANDT_FILTER");
			bool flag = !StringUtil2.CZ(text);
			if (flag)
			{
				this.MandtFilter = StringUtil2.uD(text, true);
			}
			string text2 = row.Br("SUPPORT_USE_ET_DATA_4_RETURN");
			flag = !StringUtil2.CZ(text2);
			if (flag)
			{
				this.UseEtDataForReturn = StringUtil2.uD(text2, false);
			}
			string text3 = row.Br("SupportOrderBy");
			flag = !StringUtil2.CZ(text3);
			if (flag)
			{
				this.OrderBy = StringUtil2.uD(text3, false);
			}
			string text4 = row.Br("SUPPORT_GET_SORTED");
			flag = !StringUtil2.CZ(text4);
			if (flag)
			{
				this.GetSorted = StringUtil2.uD(text4, false);
			}
		}

		/// <summary>
		/// Starts true, unlike the other flags.
		/// </summary>
		public bool MandtFilter = true;

		public bool UseEtDataForReturn = false;

		public bool OrderBy = false;

		public bool GetSorted = false;
	}
}
