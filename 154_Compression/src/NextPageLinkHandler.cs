/*
 * Watches JSON name tokens for next-page link keys, keeping a top-level link in NextLink and
 * gathering nested ones in a buffer. ApplyNextPage then attaches them to the current row under
 * meta:nextpage.
 */
using System;

namespace Compression
{
	internal class NextPageLinkHandler : JsonFormat, IReaderHandler
	{
		private DecimalBuilder result = new DecimalBuilder();
		public String NextLink = null;
		public int ItemCount = 0;
		private bool isMetaData = false;
		private bool UseNullCheck = true;
		public NextPageLinkHandler(IRequestContext connectionStringDictionary) : base(connectionStringDictionary) { }
		
		public void ApplyNextPage()
		{
			// With UseNullCheck on, any non-null NextLink counts as paging; after
			// SetUseNullCheck(false), NextLink must also fail the StringUtil.Ts test.
			bool hasPaging = (UseNullCheck ? this.NextLink != null : !StringUtil.Ts(this.NextLink));
			int z;
			if (!(result.j() <= 0 && !hasPaging) && ago.G() > 0)
			{
				result.dt((result.j() > 0 && hasPaging != false ? "|" + this.NextLink : hasPaging ? this.NextLink : ""));
				for (z = ((BatchPartList)ago.v()).G(); z < agn.X(); z++)
				{
					((BatchPartList)ago.v()).Add(null);
				}
				agn.m("meta:nextpage", agn.X());
				((BatchPartList)ago.v()).Add(result.ToString());
			}
			this.ItemCount = ago.G();
			base.m();

		}
		public void HandleNameToken(String text) // JSON
		{
			if (text.Equals("__next") || text.Equals("odata.nextLink") || text.Equals("@odata.nextLink") || text.Equals("NextPageLink"))
			{
				String PredicateFound = agr.ToString();
				// Only these root paths count as the feed's own link. The same keys found deeper
				// go to the buffer, the first prefixed rabbithole= and later ones after |.
				if (PredicateFound.Equals("/json/d/__next") || PredicateFound.Equals("/json/odata.nextLink") || PredicateFound.Equals("/json/@odata.nextLink") || PredicateFound.Equals("/json/NextPageLink"))
				{
					this.NextLink = agq.ToString();
				}
				else
				{
					result.dt((result.j() > 0 ? "|" : "rabbithole=")).dt(agq.ToString());
				}
			}
			if (ahc && "}".Equals(text))
			{
				this.isMetaData = true;
			}
			base.qI(text);	
		}
		public bool HasNextPage()
		{
			return this.isMetaData;
		}
		public void SetUseNullCheck(bool value)
		{
			UseNullCheck = value;
		}
	}
}
