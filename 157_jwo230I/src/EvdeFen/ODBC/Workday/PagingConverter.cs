/*
 * Tracks the qName values passed to p and U. p marks entry at wd:Response_Results. While inside
 * it, U records wd:Total_Pages and, when checkPaging is set and wd:Page is 1, passes page keys 2
 * through totalPages to pageProvider.gl. Both methods always call the base method afterwards.
 */
using System;
using System.Web;

namespace EvdeFen.ODBC.Workday
{
	class PagingConverter : tv
	{
		private RxH pageProvider;
		private bool isRoot;
		private bool checkPaging;
		private string refIdType;
		private int totalPages = -1;

		public PagingConverter(WWY baseConverter, string refIdType, bool checkPaging)
			: base(baseConverter)
		{
			this.pageProvider = (RxH)baseConverter.dH("pageprovider");
			this.checkPaging = checkPaging;
			this.refIdType = refIdType;
		}

		public override void p(string localName, string qName, string namespaceURI, bool bRowTrigger)
		{
			if (qName.Equals("wd:Response_Results"))
			{
				isRoot = true;
			}

			base.p(localName, qName, namespaceURI, bRowTrigger);
		}

		public override void U(string localName, string qName, string namespaceURI, bool bRowTrigger)
		{
			if (isRoot)
			{
				try
				{
					if (qName.Equals("wd:Response_Results"))
					{
						isRoot = false;
					}
					else if (qName.Equals("wd:Total_Pages"))
					{
						// This must arrive before wd:Page; while totalPages is still -1, the loop
						// below runs zero times.
						totalPages = sR.Rm(ard.ToString(), -1);
					}
					else if (checkPaging && qName.Equals("wd:Page"))
					{
						int currentPage = sR.Rm(ard.ToString(), -1);
						if (currentPage == 1)
						{
							for (int i = 2; i <= totalPages; i++)
							{
								// Example: totalPages 3 and refIdType "T" pass "2|T" and then
								// "3|T".
								this.pageProvider.gl(i + "|" + this.refIdType);
							}
						}
					}
				}
				catch (Mu)
				{
					// Do nothing
				}
			}

			base.U(localName, qName, namespaceURI, bRowTrigger);
		}
	}
}
