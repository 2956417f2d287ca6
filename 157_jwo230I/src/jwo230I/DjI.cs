/*
 * Tracks element boundaries in a paged response. F marks entry into wd:Response_Results and P
 * clears it at the matching name, and Total_Pages and Page are read only inside that section. When
 * queuing is on and page 1 arrives, pages 2 through Total_Pages go to the connection's page
 * provider.
 */
using System;
using evdefen.util;
namespace jwo230I
{
	class DjI : Tq
	{
		EYo pageProvider;
		bool inResults;
		bool queuePages;
		int totalPages = -1;
		public DjI(fbM connection, bool queue) : base(connection)
		{
			this.pageProvider = (EYo)connection.dZ("pageprovider");
			this.queuePages = queue;
		}
		public override void F(string ns, string element, string qualifiedName, bool flag)
		{
			if (element.Equals("wd:Response_Results"))
			{
				this.inResults = true;
			}
			base.F(ns, element, qualifiedName, flag);
		}
		public override void P(string ns, string element, string qualifiedName, bool flag)
		{
			if (this.inResults)
			{
				try
				{
					if (element.Equals("wd:Response_Results"))
					{
						this.inResults = false;
					}
					else
					{
						if (element.Equals("wd:Total_Pages"))
						{
							this.totalPages = Hw.Hg(this.asy.ToString(), -1);
						}
						else
						{
							if (this.queuePages && element.Equals("wd:Page"))
							{
								int page = Hw.Hg(this.asy.ToString(), -1);
								if (page == 1)
								{
									// Total_Pages must close before Page, otherwise totalPages is
									// still -1 and nothing is queued. Example: Total_Pages 3
									// queues "2" and "3".
									for (int i = 2; i <= this.totalPages; i++)
									{
										this.pageProvider.io(i + "");
									}
								}
							}
						}
					}
				}
				catch (wv)
				{
				}
			}
			base.P(ns, element, qualifiedName, flag);
		}
	}
}
