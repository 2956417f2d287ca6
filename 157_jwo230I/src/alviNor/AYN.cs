/*
 * Counts, for each data source ID, how many 50-field pages its field list spans, and stores that
 * count in c under the ID. iF asks for a single field per source, just to read /total. vX turns
 * that total into a page count and writes it into a splits column. iH stores the splits value of
 * each response row in c.
 */
using System;


namespace alviNor
{	
	/*
	 * Determine how many views there are 
	 */
	sealed class AYN : FY, AYu<string>
	{
		public xjF<string, int> c = new xjF<string, int>();
		private string workdayRootSchema;

		public AYN(string rootUri)
		{
			workdayRootSchema = rootUri;
		}

		public void iF(WFQ schemaQueryRequestData, string prop)
		{
			schemaQueryRequestData.tH("URL", workdayRootSchema + "/dataSources/" + prop + "/fields?limit=1");
		}

		public void iH(WFQ e, string prop)
		{
			int splits = sR.Rm(e.Wy("splits"), 0);
			c.j(prop, splits);
		}

		public void iS(WWY batch, WFQ requestData)
		{
                RCR<string> pathFilter = new RCR<string>();
				pathFilter.Add("/");

				WMN selectorNamespace = new WMN();
				selectorNamespace.k("/total", "@total");
				AYt getAFieldPageCount = new AYt(batch, requestData, this);
				getAFieldPageCount.k(pathFilter, selectorNamespace, 1);
				try
				{
					getAFieldPageCount.m();
				}
				catch (System.Exception ex) 
				{
					throw WiL.V(ex);
				}
		}

		public void vX(WWY batch)
		{
            WFQ e = batch.Xy();
			int totalFieldsPerReport = sR.Rm(e.Wy("@total"), 0);
			// Ceiling division into 50-field pages: a total of 120 gives (120 + 49) / 50 = 3, and
			// a total of 0 gives 0.
			int numberOfSiloedColumnMetaData = (totalFieldsPerReport + 50 - 1) / 50;
			
			batch.Xy().Wt(false);
			batch.tN("splits", numberOfSiloedColumnMetaData + "");
			batch.XU();
		}		
	}
}
