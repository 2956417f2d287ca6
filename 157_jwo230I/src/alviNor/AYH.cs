/*
 * Fetches one further 50-row page of the data source list at a given offset and records, for each
 * returned row, its ID plus the alias and description keyed by that ID. AYe.f drives it. iF builds
 * the page URL from the offset. iS selects id, alias and description under /data. vX keeps only
 * rows whose alias fits the table filter, and iH stores each row it is handed.
 */
using System;


namespace alviNor
{	
	/*
	 * Reads one further page of the data source list and records
	 * the ID, alias and description of each data source.
	 */
	sealed class AYH : FY, AYu<int>
	{
		private string queryUri;
		private string tableName;
		private RCR<string> workdayIDs = new RCR<string>();
		private xjF<string, string> allFieldsColumnNames = new xjF<string, string>();
		private xjF<string, string> allFieldColumndescriptors = new xjF<string, string>();

		public AYH(string queryUri, string tableName, RCR<string> workdayIDs, xjF<string, string> allFieldsColumnNames, xjF<string, string> allFieldColumndescriptors)
		{
			this.queryUri = queryUri;
			this.tableName = tableName;
			// These are the caller's own collections, so iH writes straight into the caller's
			// results, alongside the rows from the first page.
			this.workdayIDs = workdayIDs;
			this.allFieldsColumnNames = allFieldsColumnNames;
			this.allFieldColumndescriptors = allFieldColumndescriptors;
		}

		public void iF(WFQ e, int offset)
		{
			e.tH("URL", Wzz.w(queryUri, offset));
		}

		public void iH(WFQ e, int offset)
		{
			string workdayID = e.Wy("ID");
			workdayIDs.Add(workdayID);

			allFieldsColumnNames.j(workdayID, e.Wy("alias"));
			allFieldColumndescriptors.j(workdayID, e.Wy("description"));
		}

		public void iS(WWY batch, WFQ requestData)
		{
			RCR<string> pathFilter = new RCR<string>();
			pathFilter.Add("/data");

			WMN selectorNamespace = new WMN(); //Maps selector results to friendly row object names
			selectorNamespace.k("/data/id", "ID");
			selectorNamespace.k("/data/alias", "alias");
			selectorNamespace.k("/data/description", "description");
			
			AYt callback = new AYt(batch, requestData, this);
			callback.k(pathFilter, selectorNamespace, 1);

			try
			{
				callback.m();
			} catch (System.Exception ex) 
			{
				throw WiL.V(ex);
			}
		}

		public void vX(WWY batch)
		{
            WFQ e = batch.Xy();
			ARx.o(e);

			string alias = e.Wy("alias");
            if (sR.TV(alias)) {return;}

			// A row is kept when tableName passes sR.TV or sR.Rj matches it to the alias; any
			// other row returns before XU and is not kept.
			if (!(sR.TV(tableName) || sR.Rj(tableName, alias))) {
				return;
			}
			batch.XU();
		}
	}
}
