using System;


namespace alviNor
{
	/*
	 * Reads the prompts and calculations of batches of fields.
	 */
	sealed class AYD : FY, AYu<RequestBatch>
	{
		/// <summary>
		/// Only aliases returned by the query are present; AYv treats a missing alias according to
		/// option bit 4.
		/// </summary>
		public xjF<string, bool> U = new xjF<string, bool>(); //True when the field has neither prompts nor a calculation

		public void iF(WFQ e, RequestBatch workdayRequestBatch)
		{
			e.tH("URL", workdayRequestBatch.T);
			// The batch's query is sent as the POST body to the data URL.
			e.tH("PostData", AYz.e(workdayRequestBatch.I));
		}

		public void iH(WFQ e, RequestBatch workdayRequestBatch)
		{
			string alias = e.Wy("alias"); //Require this
			// A field counts as true only when the reply lists neither prompts nor a calculation.
			bool isMultiInstanceOfSuperInstance = e.WJ("prompts") == 0 && e.WJ("calculation") == 0;
			U.j(alias, isMultiInstanceOfSuperInstance);
		}

		public void iS(WWY batch, WFQ requestData)
		{
			RCR<string> pathFilter = new RCR<string>();
			pathFilter.Add("/data");
				
			WMN selectorNamespace = new WMN(); //Maps selector results to friendly row object names
			selectorNamespace.k("/data/built_InPrompts/id", "prompts");
			selectorNamespace.k("/data/calculatedFieldFunction/id", "calculation");
			selectorNamespace.k("/data/WQLAlias", "alias");

			AYt callback = new AYt(batch, requestData, this);
			callback.k(pathFilter, selectorNamespace, 2);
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
			ARx.o(batch.Xy());
			batch.XU();
		}		
	}
}
