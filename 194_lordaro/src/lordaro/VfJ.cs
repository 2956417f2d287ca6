/*
 * Reads the rows of one worksheet range a page at a time. When the page provider is a UVK, wn
 * passes the request to the connection with a VfO receiver. Otherwise it either resumes a page
 * iterator cached in the state store under "iterator" or builds a new one: it computes a range
 * with x, writes the url into the request and caches the iterator. ReadRows then takes at most dzb
 * rows per call and calls oH or Vc on the iterator for each row, depending on r. After a full page
 * it passes the next start row to the page provider.
 */
#pragma warning disable 1591

namespace lordaro
{
	using System;
	
	
	
	internal class VfJ : VfU, mH
	{
		
		/// <summary>
		/// Upper bound for the end row of any computed range. ClampRange lowers larger values to
		/// this bound.
		/// </summary>
		private const int defaultRangeRows = 400000;
		
		// Track the data pulled across pages
		private int absoluteRow = 0;
		
		// First row of the current page
		private int pageStartRow = 0;
		
		/// <summary>
		/// Set from k(). In dyw mode, a negative value makes ReadRows call Vc for every row where C
		/// holds.
		/// </summary>
		private int totalRows;

		private VIT pageIterator;
        
        private UAC pageProvider;
        
        private UYA stateStore;
        
		public void wn(VAz b) {
			U(b);
			
			AUf tableInfo = B.d(0);
			
			pageProvider = (UAC) dyr.cV("PageProvider");
			// For a UVK provider no range or iterator is built, and the state store is never read.
			if (pageProvider is UVK)
			{
				dyr.Jn(new VfO(), this.y);
			}
			else
			{
				stateStore = (UYA) b.cV("statestore");
				
				USS cachedIterator = (USS) this.stateStore.GT("iterator");
				
				if (cachedIterator != null) {
					pageIterator = cachedIterator.T;
				}

				// With a cached iterator, the rows@next value decides the path: this branch
				// returns without reading, and the next one resumes at that row.
				if (pageIterator != null && dN.mo(this.y.of("rows@next")))
				{
					return;
				}

				if (this.pageIterator != null) {
					if (pageIterator.Vi()) {
						// absoluteRow continues from the page's start row instead of zero, so r
						// sees row numbers across pages.
						pageStartRow = dN.mR(this.y.of("rows@next"));
						absoluteRow = pageStartRow;
						ReadRows();
					}
					return;
				}

				string worksheetsUrl = M((string)null) + "/items/" + dyv + "/workbook/worksheets/";
				
				int rowInfo = p(dyr, this.y, worksheetsUrl, dyu);
		        
				string lastColumn = tableInfo.yH("other:lastColumn");
				dyt = this.S.O();
		        
				this.F();
				dyy = dN.Mr(tableInfo.yH("other:headerindex"), 1);
				// Passed to T when the range is built, and to r for every row in ReadRows.
				totalRows = this.k();

				// The code addresses the portion of the worksheet which should contain data.
				VSg rangeUrl = new VSg();
				rangeUrl.oo(worksheetsUrl).oo(dyu);
				string range = x(lastColumn, tableInfo);
				this.T(rangeUrl, range, totalRows, lastColumn, string.Concat(rowInfo), tableInfo);
				y.JT("url", rangeUrl.ToString());
				
				y.JT("elementmap:path#", "json/rowIndex");
				y.JT("elementmap:name#", "__startrow");

				mH pagingSeeds = new Vpe();
				this.Q(this.y, f);
				
				pageIterator = dyr.JX(pagingSeeds, this.y);
				pageIterator.oE(1);

				// oS gets five times dzb, the number of rows ReadRows takes per call; with dzb at
				// 100 that is 500.
				pageIterator.oK(dN.Mr(y.of("Timeout"), 60)); // connectionTimeout
				
				pageIterator.oS(dzb * 5); 

				var cache = new USS();
				cache.T = this.pageIterator;
				// Cached so a later wn call for the next page reuses this iterator instead of
				// rebuilding the range.
				this.stateStore.mq("iterator", cache);
				ReadRows();
			} // if
		} // wn

        /// <summary>
        /// Returns "" when nothing constrains the rows. In dyw mode with A set, A's N is advanced
        /// by one and A's Y becomes the range. Otherwise, when SH() is null, offset and rowCount
        /// come from F(). If both are positive the range is offset:end, with the end clamped, so
        /// offset 10 and count 50 give 10:60. Offset alone gives offset:RowCount. Count alone spans
        /// from column A at row dyy.
        /// </summary>
        protected internal string x(string lastColumn, AUf tableInfo)
        {
            string range = "";
            if (dyw)
            {
                if (base.A != null)
                {
                    base.A.N(base.A.N() + 1);
                    range = base.A.Y();
                }

                if (base.A == null && dys.F().SH() == null)
                {
                    int rowCount = dys.F().N();
                    int offset = dys.F().Y();
                    if (offset > 0 && rowCount > 0)
                    {
                        rowCount = ClampRange(rowCount + offset);
                        range = offset + ":" + rowCount;
                    }
                    else if (offset > 0)
                    {
                        range = offset + ":" + f.yH("other:RowCount");
                    }
                    else if (rowCount > 0)
                    {
                        range = "A" + dyy + ":" + tableInfo.yH("other:lastcolumn") + ClampRange(dyy + rowCount);
                    } 
                }

            }
            else
            {
                // Without dyw the range always starts at A1. With A unset, offset 10, count 50 and
                // last column F, the result is A1:F60.
                if (base.A != null)
                {
                    range = base.A.Y();
                }
                else if (dys.F().SH() == null)
                {
                    int rowCount;
                    int offset;
                    rowCount = dys.F().N();
                    offset = dys.F().Y();
                    if (offset > 0 || rowCount > 0)
                    {
                        if (offset > 0 && rowCount > 0)
                        {
                            rowCount += offset;
                        }
                        else if (offset > 0)
                        {
                            // With only an offset, the end row comes from other:RowCount through
                            // dN.Mr, with 400000 as its second argument.
                            rowCount = dN.Mr(f.yH("other:RowCount"), defaultRangeRows);
                        }
                        rowCount = ClampRange(rowCount);

                        range = "A1:" + lastColumn + rowCount;
                    }  
                }
            }


            return range;
        }

        /// <summary>
        /// Caps an end row at 400000: 400001 becomes 400000, and 400000 is kept. The warning goes
        /// through G.BR().H only when G and BR() are both non-null.
        /// </summary>
        private int ClampRange(int rowCount)
        {
            if (rowCount > defaultRangeRows)
            {
                if ((G != null) && (G.BR() != null))
                {
                    G.BR().H(2, SO.gD, string.Concat("The LIMIT and OFFSET of ", rowCount, " exceeds the maximum Range supported by Excel Online. Setting Range to 400000 instead."), new object[0]);
                }
                return defaultRangeRows;
            }

            return rowCount;
        }

		// Reads the rows of the current page
		private void ReadRows() {
			// Counts rows for this call only. Reaching dzb ends the loop after the next start row
			// has been reported.
			int rowsRead = 0;
			try {
				while (pageIterator.Vi() && rowsRead < dzb) {
					VId row = pageIterator.Vo();
					rowsRead++;

					if (dyw)
					{
						if (C(row) && totalRows < 0)// if we don't have the info to page then we need to wait until the end to read the responses.
						{
							this.pageIterator.Vc();
						}
						else if (r(row, absoluteRow, totalRows, dyy))
						{
							pageIterator.oH(dyr);
						}
						else 
						{
							this.pageIterator.Vc();
						}
						
						// In this mode r sees absoluteRow before the increment, and in the other
						// mode after it. On a fresh read the first row therefore passes 0 here and
						// 1 there.
						absoluteRow++; // blindly increment always
					}
					else
					{
						absoluteRow ++ ;
						if (r(row, absoluteRow, totalRows, dyy))
						{
							pageIterator.oH(dyr);
						}
						else 
						{
							this.pageIterator.Vc();
						}
					}
	
					if (rowsRead == dzb)
					{
						// Reports pageStartRow + dzb rather than absoluteRow; for example, start
						// 200 with dzb 100 reports 300.
						pageProvider.ni(dN.mE(pageStartRow + dzb));
					}
				}
			} catch (gO) {
				// GD is called on the state store's "iterator" key before the gO is rethrown.
				// Other exception types skip this step.
				this.stateStore.GD("iterator");

				throw;
			}
		} // ReadRows
		
		/// <summary>
		/// Always returns null.
		/// </summary>
		public string wm() {
			string catalogName = null;
			return catalogName;
		} // wm
	} // VfJ
}
