/*
 * Lists the data sources and emits one view row per data source or, in multi-instance mode, one
 * view row per 50-field page of each source. Ug reads the first 50-row page itself, with vX
 * collecting ID, alias and description. When the reported total exceeds 50, addReports fetches the
 * remaining pages in parallel through AYe and AYH, which write into the same collections. The IDs
 * are then sorted with an AYL comparer. Then either addReport runs once per ID, or
 * addVirtualTables first counts the pages of each ID through AYN.
 */
using System;
using System.Threading;


namespace alviNor
{
	/*
	 * Lists the data sources of the tenant and returns one view per
	 * data source, or one view per page of fields when the data
	 * sources are split.
	 */
	class AYg : Wzz, LP, FY
	{
		AYt getMultithreadedReportListByAlias;
		private int totalRows;
		private int threadCount;
        private int timeoutSeconds;
		private string reportAlias;
		private string tableName;
		private string viewReport;

        private RCR<string> workdayIDs = new RCR<string>();
		private xjF<string, string> allFieldsColumnNames = new xjF<string, string>();
		private xjF<string, string> allFieldColumndescriptors = new xjF<string, string>();
		
        public void Ug(WWY otherTablesMetaData)
        {
			XW(otherTablesMetaData);
            if (!Hk.kL(otherTablesMetaData)) { return; }
            tableName = otherTablesMetaData.dd("TableName");
			bool isMultiInstance = WiR.o(o);
			// Defaults are 10 threads and a 60-second timeout; when Hk.h(o) holds, requests run
			// one at a time.
			this.threadCount = sR.Rm(o.JJ("MaxThreads"), 10);
			this.timeoutSeconds = sR.Rm(o.JJ("Timeout"), 60);
			if (Hk.h(o))
			{
				this.threadCount = 1;
			}

			viewReport = ((HC)otherTablesMetaData.dH("connection")).yz();
			if (isMultiInstance)
			{
				// In multi-instance mode the table name is passed through V before it is used as
				// the alias filter; in the other mode it is the filter as is.
				reportAlias = sR.TV(tableName) ? null : V(tableName);
			} else {
				reportAlias = tableName;
			}

			string schemaQueryUri = n() + "/dataSources?limit=" + 50;
			if (!sR.TV(reportAlias))
			{
				schemaQueryUri += "&alias=" + sR.TT(reportAlias);
			}

			RCR<string> parhFilter = new RCR<string>();
			parhFilter.Add("/data");
			
			WMN selectorNamespace = new WMN();
			selectorNamespace.k("/total", "@total");
			selectorNamespace.k("/data/id", "ID");
            dmz.tH("URL", schemaQueryUri);
			getMultithreadedReportListByAlias = new AYt(otherTablesMetaData, dmz, this);
			getMultithreadedReportListByAlias.k(parhFilter, selectorNamespace, 1);

			try
			{
				getMultithreadedReportListByAlias.m();
			} catch (System.Exception e) 
			{
				throw WiL.V(e);
			}

			// Each request returns at most 50 rows, so a larger @total means further pages; for
			// 120 rows, addReports requests offsets 50 and 100.
			if (totalRows > 50) //iterate again
			{
				addReports(otherTablesMetaData, schemaQueryUri);
			}

			sR.km<string>(workdayIDs, new AYL());
			
			if (isMultiInstance) {
				addVirtualTables(otherTablesMetaData);
			} else {
				var it = workdayIDs.T();
				try {
					while (it.MoveNext()) {
						addReport(otherTablesMetaData, it.get_Current(), -1);
					}
				} finally {
					if (it != null) {((IDisposable)it).Dispose();}
				}
			}
		}

		private void addReport(WWY g, string id, int splitIndex)
		{
			g.Xy().Wt(false); //Delete all previous rows
			string title = this.allFieldsColumnNames.Y(id);
			if (splitIndex >= 0) {
				// For a split view the V-derived title, not the plain alias, is what tableName is
				// compared against below.
				title = V(title, splitIndex);
			}
			if (sR.TV(tableName) || sR.Rj(tableName, title)) {
				g.tN("TableName", title);
				g.tN("Description", this.allFieldColumndescriptors.Y(id));
				g.tN("TableType", "VIEW");
				g.tN("BaseCatalogName", viewReport);
				g.tN("BaseSchemaName", "WQL");
				g.tN("other:ID", id);	
				g.tN("other:alias", this.allFieldsColumnNames.Y(id));
				if (splitIndex >= 0) {
					// Records the first field offset this view covers: index 2 gives 100, which
					// AYv reads back from other:splitRangeMin to fetch that page alone.
					g.tN("other:splitRangeMin", splitIndex * 50 + "");
				}

				g.XU();
			}
		}

		private void addReports(WWY g, string schemaQueryUri)
		{
            int count = (totalRows + 50 - 1) / 50; //Ceiling division

			RCR<int> offset = new RCR<int>();
			// Starts at 1 because Ug already read the page at offset 0.
			for (int i = 1; i < count; i++)
			{
				offset.Add(i * 50);
			}

			AYe<int> multiThreader = new AYe<int>(threadCount, timeoutSeconds, 50);
			AYH schemaDataFuncUpatedFunc = new AYH(schemaQueryUri, tableName, workdayIDs, allFieldsColumnNames, allFieldColumndescriptors);
			multiThreader.f(g, dmz, schemaDataFuncUpatedFunc, offset);
		}

		
		private void addVirtualTables(WWY g) {
			AYe<string> multiThreader = new AYe<string>(threadCount, timeoutSeconds, 50);
			AYN countPerSilo = new AYN(n());
			multiThreader.f(g, dmz, countPerSilo, workdayIDs);

			string id;
			int iterations;
			int y;
			var it = workdayIDs.T();
            try {
                while (it.MoveNext()) {
                    id = it.get_Current();
                    // AYN stored ceiling(total / 50) per ID, so a source with 120 fields yields
                    // three views, with indexes 0, 1 and 2.
                    iterations = countPerSilo.c.Y(id);
                    y = 0;
                    for (; y < iterations; y++)
			        {
				        addReport(g, id, y);	
			        }	
                }
            } finally {
                if (it != null) {((IDisposable)it).Dispose();}
            }
        }

		public void vX(WWY g)
		{
            WFQ v = g.Xy();
			ARx.o(v);
            string alias = v.Wy("alias");
            if(sR.TV(alias)) {return;}

			//Don't add tables we don't match on alias
			if (!(sR.TV(reportAlias) || sR.Rj(reportAlias, alias))) {
				return;
			}

			string totalStr = v.Wy("@total");
			totalRows = sR.Rm(totalStr, totalRows);
			string workdayIDStr = v.Wy("ID");
			workdayIDs.Add(workdayIDStr);
			allFieldsColumnNames.j(workdayIDStr, v.Wy("alias"));
			allFieldColumndescriptors.j(workdayIDStr, v.Wy("description"));
        }

		public string Uy()
		{
            string path = "";
            return path;
		}
	}
}
