/*
 * Reads worksheet rows page by page across repeated Qm calls. The first call builds a range URL,
 * creates a row iterator over ODq and stores it in the state store as "iterator". Later calls
 * reuse it, starting from the row number in rows@next. ReadPage takes up to dco rows, outputs or
 * skips each one, and sets the next page marker after a full page. When the page provider is an
 * HJK, the query is passed to ODO through g.gB instead.
 */
using System;
using EvdeFen.DataProviders;
using EvdeFen.DataProviders.State;
using EvdeFen.DataProviders.Providers;
using EvdeFen.CCLib.ExceptionUtilities;
using EvdeFen.DataProviders.Data;
using EvdeFen.CCLib.CustomFormatter;
using EvdeFen.CCLib.SettingsUtilities;
using EvdeFen.CCLib.StreamHandling;



namespace fx220J
{
	/// <summary>
	/// <para>This class contains the provider's implementation for select queries.</para>
	/// </summary>
	class ODv : OWp, ry
	{
#region Methods

		/// <summary>
		/// Executes the select query against the data source.
		/// </summary>
		/// <param name="context">An interface that provides context about the query being executed.</param>
        public void Qm(Jgl context)
        {
            U(context);

            HpO tableInfo = dcf.T(0);
            pageProvider = (HHv)g.hY("PageProvider");
            // In this case no iterator is created or stored.
            if (pageProvider is HJK)
            {
                g.gB((ry)new ODO(), dcc);
                return;
            }

            stateStore = (HvK)context.hY("statestore");

            HfW iterator = (HfW)(object)stateStore.gt("iterator");

            if (iterator != null)
            {
                rowIterator = iterator.O;
            }

            // An existing iterator with no rows@next means the last page was already read, so
            // nothing more is returned.
            if (rowIterator != null && Ts.Jz(dcc.hS("rows@next")))
            {
                return;
            }

            if (rowIterator != null)
            {
                if (rowIterator.pN())
                {
                    // Resuming from rows@next keeps rowNumber aligned with the rows already
                    // delivered. For example, a marker of 500 makes this page's first row number
                    // 500.
                    startRow = Ts.Jd(dcc.hS("rows@next"));
                    rowNumber = startRow;
                    ReadPage();
                }

                return;
            }

            //start over (new/first request)
            string worksheetsUrl = q(null) + "/items/" + i + "/workbook/worksheets/";

            int worksheetNumber = b(g, dcc, worksheetsUrl, dci);
            string lastColumn = tableInfo.ER("other:lastColumn");
            dch = dcg.U();
            D();
            // Header row index from OTHER:HEADERINDEX, defaulting to 1.
            J = Ts.yL(tableInfo.ER("OTHER:HEADERINDEX"), 1);
            rangeIndex = w();

            JiX url = new JiX();
            url.uQ(worksheetsUrl).uQ(dci);
            string range = H(lastColumn, tableInfo);
            H(url, range, rangeIndex, lastColumn, worksheetNumber.ToString(), tableInfo);

            dcc.NY("url", url.ToString());
            // Maps each row's json/rowIndex into a __startrow column.
            dcc.NY("elementmap:path#", "json/rowIndex");
            dcc.NY("elementmap:name#", "__startrow");

            ry provider = new ODq();
            q(dcc, dce);
            rowIterator = g.gh(provider, dcc);
            rowIterator.uJ(1);
            // Timeout defaults to 60. hZ receives five times dco, for example 2500 for dco 500.
            rowIterator.uW(Ts.yL(dcc.hS("Timeout"), 60));
            rowIterator.hZ(dco * 5);

            iterator = new HfW();
            iterator.O = rowIterator;
            // Stored so that the next Qm call resumes this iterator instead of starting over.
            stateStore.KR("iterator", iterator);

            ReadPage();
        }


        protected internal string H(string lastcolumn, HpO tableInfo)
        {
            string value = "";

            if (dcl)
            {
                if (G != null)
                {
                    G.U(G.b() + 1);
                    value = G.P();
                }

                if (G == null && dcd.H().@do() == null)
                {
                    int limit = dcd.H().I();
                    int offset = dcd.H().e();
                    if (offset > 0 && limit > 0)
                    {
                        limit = LimitRange(limit + offset);
                        value = offset + ":" + limit;

                    }
                    else if (offset > 0)
                    {

                        value = offset + ":" + dce.ER("other:RowCount");
                    }
                    else if(limit > 0)
                    {
                        value = "A" + J + ":" + tableInfo.ER("other:lastcolumn") + LimitRange(J + limit);
                    }
                }
            }
            else
            {
                if (G != null)
                {
                    value = G.P();
                }
                else if (dcd.H().@do() == null)
                {
                    int limit = dcd.H().I();
                    int offset = dcd.H().e();
                    if (offset > 0 || limit > 0)
                    {
                        if (offset > 0 && limit > 0)
                        {
                            limit += offset;
                        }
                        else if (offset > 0)
                        {
                            limit = Ts.yL(dce.ER("other:RowCount"), 400000);
                        }

                        limit = LimitRange(limit);
                        value = "A1:" + lastcolumn + limit;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Caps a row bound at 400000, writing a warning to the logfile when one is set. For
        /// example, 450000 becomes 400000.
        /// </summary>
        private int LimitRange(int num)
        {
            const int MAX_RANGE = 400000;
            string logFile;
            if (num > MAX_RANGE)
            {
                logFile = this.h.Ku("logfile");

                if (!Ts.Jz(logFile))
                {
                    yM.s(logFile).U(2, "The LIMIT and OFFSET of " + num + " exceeds the maximum Range supported by Excel Online. Setting Range to " + MAX_RANGE + " instead.");
                }
                return MAX_RANGE;
            }
            else
            {
                return num;
            }
        }

        /// <summary>
        /// Stops after dco rows. A full page sets the marker to startRow + dco, for example 0 + 500
        /// gives "500". A shorter page sets none, which ends paging.
        /// </summary>
        private void ReadPage()
        {
            try
            {
                int count = 0;
                while (this.rowIterator.pN() && count < this.dco)
                {
                    JrZ objects = this.rowIterator.pd();
                    count++;
                    if (this.dcl)
                    {
                        if (this.TY(objects) && this.rangeIndex < 0)
                        {
                            //Skipping this decoded row
                            this.rowIterator.pE();
                        }
                        else
                        {
                            // include this row in the output:
                            if (this.U(objects, this.rowNumber, this.rangeIndex, this.J))
                            {
                                this.rowIterator.hA(this.g);
                            }
                            else
                            {
                                // skip this row
                                this.rowIterator.pE();
                            }
                        }

                        this.rowNumber++;
                    }
                    else
                    {
                        // Here rowNumber grows before U checks it, so the first row is checked as
                        // startRow + 1. In the dcl branch the increment comes after the check.
                        this.rowNumber++;
                        if (this.U(objects, this.rowNumber, this.rangeIndex, this.J))
                        {
                            this.rowIterator.hA(this.g);
                        }
                        else
                        {
                            // skip this row
                            this.rowIterator.pE();
                        }
                    }

                    if(count == this.dco) {
                        this.pageProvider.Wt(Ts.JF((this.startRow + dco)));
                    }
                }
            }
            catch (yl)
            {
                // The stored iterator is dropped so the next request starts over instead of
                // resuming a failed read.
                this.stateStore.gR("iterator");
                throw;
            }
        }

        #endregion
        public string YA()
        {
        	string ret = null;
			
            return ret;
        }

        public ODv() { }

        private JpH rowIterator;

        private HHv pageProvider;

        private HvK stateStore;

        private int rangeIndex;

        private int rowNumber = 0;

		private int startRow = 0;
    }
}
