/*
 * Fetches one further page of a data source's fields at a given offset and turns each field into
 * column rows. AYe.f drives it. iF builds the page URL, and iS selects every row under /data. vX
 * drops multi-instance fields when bit 2 of the options is set and emits the rows built by AYv.f.
 * iH appends each response row to the metadata list the caller passed in.
 */
using System;


namespace alviNor
{
	/*
	 * Reads one further page of report fields and returns
	 * the resulting column rows.
	 */
	sealed class AYP : FY, AYu<int>
	{
		private string workdayBaseURI;
		private string workdayTableName;
		private string workdayQueryUri;
		private RCR<WFQ> workdayResultColumnMetaData;
		private int schemaParserVersion;
		private bool distinguishSuperInstances;

		public AYP(string baseUri, string tableName, string queryUri, RCR<WFQ> metaData, int schemaParserVersion, bool distinguishSuperInstances)
		{
			workdayBaseURI = baseUri;
			workdayTableName = tableName;
			workdayQueryUri = queryUri;
			workdayResultColumnMetaData = metaData;
			this.schemaParserVersion = schemaParserVersion;
			this.distinguishSuperInstances = distinguishSuperInstances;
		}

		public void iF(WFQ e, int offset)
		{
			e.tH("URL", Wzz.w(workdayQueryUri, offset));
		}

		public void iH(WFQ e, int offset)
		{
			workdayResultColumnMetaData.Add(e);
		}

		public void iS(WWY batch, WFQ requestData)
		{
			RCR<string> pathFilter = new RCR<string>();
			pathFilter.Add("/data");
			AYt callback = new AYt(batch, requestData, this);
			callback.k(pathFilter, null, 2);

			try
			{
				callback.m();
			}
			catch (System.Exception ex) 
			{
				throw WiL.V(ex);
			}
		}

		public void vX(WWY batch)
		{
            WFQ row = batch.Xy();
			ARx.o(row);
			// Bit value 2 of the request options excludes multi-instance fields, the same test
			// AYv.vX applies to the first page.
			if ((schemaParserVersion & 2) != 0 && 
					sR.Rj(row.Wy("type"), "Multi-instance") //does this column have multiple?
			)
			{
				return;
			}
			WFQ[] output = AYv.f(batch, row, workdayBaseURI, workdayTableName, distinguishSuperInstances);
			foreach (WFQ column in output)
			{
				batch.Xy().Wt(false);
				sR.KX(column, batch.Xy(), false); //Read everything from the schema query
				batch.XU();
			}
		}		
	}
}
