/*
 * Reads worksheet rows in pages. The first call builds a range request for the sheet, opens an
 * iterator on it, stores it in the connection's statestore under "iterator", and reads up to cth
 * rows. Later calls take the stored iterator back, move startRow to the rows@next value and read
 * the next page. When the page provider is a QQ, the work goes to csx.ux with CSA instead. Each
 * row is either passed on with Kt or skipped with wy, according to k and X.
 */
namespace fx200S
{
    /// <summary>
    /// Executes getting rows.
    /// </summary>
    internal class CSt : CSd, EF
    {
        /// <summary>
        /// Kept in the statestore, so one iterator serves every page of a read.
        /// </summary>
        private djw CurIterator;
        private int firstRow;
        private QX pageProvider;
        /// <summary>
        /// Counts rows read so far. It is passed to X for each row.
        /// </summary>
        private int rowIndex = 0;
        /// <summary>
        /// Start row of the current page, from rows@next. The next page's start is startRow plus
        /// cth.
        /// </summary>
        private int startRow = 0;

        public void QQ(dmn connection)
        {
            c(connection);
            EF ExternalConnection;
            XKo meta = u.q(0);
            pageProvider = (QX)csx.Km("PageProvider");
            if (pageProvider is QQ)
            {
                // The QQ path returns right away and never touches the statestore iterator.
                csx.ux(new CSA(), e);
                return;
            }

            {
                Xvb recordState = (Xvb)connection.Km("statestore");
                XCo recorder;
                recorder = (XCo)recordState.dV("iterator");
                if (recorder != null)
                {
                    CurIterator = recorder.G;
                }
                // A stored iterator with no rows@next means no further page was asked for, so
                // nothing is read.
                if (CurIterator != null && lQ.my(e.KJ("rows@next")))
                {
                    return;
                }
                if (CurIterator != null)
                {
                    if (CurIterator.wO())
                    {
                        // A continuation reads from the same iterator, with rowIndex starting at
                        // the requested start row.
                        startRow = lQ.mL(e.KJ("rows@next"));
                        rowIndex = startRow;
                        RowIterator();
                    }
                }
                else
                {
                    string SharedPath = this.b((string)null) + "/items/" + ctb + "/workbook/worksheets/";
                    int count = CSd.I(csx, e, SharedPath, i);
                    string lastColumn = meta.Cd("other:lastColumn");
                    cta = p.L();
                    this.o();
                    // The header row index comes from OTHER:HEADERINDEX, defaulting to 1.
                    cte = lQ.W(meta.Cd("OTHER:HEADERINDEX"), 1);
                    this.firstRow = P();
                    dEI path = new dEI();
                    path.wF(SharedPath).wF(i);
                    string range = Getrange(lastColumn, meta);
                    G(path, range, this.firstRow, lastColumn, count + "", meta);
                    e.dy("url", path.ToString());
                    e.dy("elementmap:path#", "json/rowIndex");
                    e.dy("elementmap:name#", "__startrow");
                    //The execution of getting information from ExcelOnline.
                    ExternalConnection = new CSZ();
                    CurIterator = csx.dB(ExternalConnection, e);
                    CurIterator.Kx(1);
                    // Kg receives the Timeout setting, defaulting to 60. Kl receives five times
                    // the page size, for example 500 when cth is 100.
                    CurIterator.Kg(lQ.W(e.KJ("Timeout"), 60));
                    CurIterator.Kl(cth * 5);
                    recorder = new XCo();
                    recorder.G = CurIterator;
                    recordState.mi("iterator", recorder);
                    RowIterator();
                }
            }
        }

        /// <summary>
        /// Returns the range of cells that is requested from the worksheet.
        /// </summary>
        /// <param name="lastColumn"></param>
        /// <param name="meta"></param>
        /// <returns></returns>
        protected internal string Getrange(string lastColumn, XKo meta)
        {
            string Boundary = "";
            int limit;
            int offset;
            // With O set and no W.n().Cl(): offset 10 with limit 20 gives "10:30". Offset alone
            // gives "10:" plus other:RowCount. Limit 50 alone, with cte 1 and last column D, gives
            // "A1:D51".
            if (O)
            {
                if (s != null)
                {
                    s.j(s.k() + 1);
                    Boundary = s.I();
                }

                if (s == null && W.n().Cl() == null)
                {
                    limit = W.n().Y();
                    offset = W.n().M();
                    if (offset > 0 && limit > 0)
                    {
                        limit = CheckLimit(limit + offset);
                        Boundary = offset + ":" + limit;
                    }
                    else if (offset > 0)
                    {
                        Boundary = offset + ":" + csy.Cd("other:RowCount");
                    }
                    else if (limit > 0)
                    {
                        Boundary = "A" + cte + ":" + meta.Cd("other:lastcolumn") + CheckLimit(cte + limit);
                    }
                }
            }
            else
            {
                // Otherwise the range always starts at A1. Offset 10 with limit 20 gives "A1:D30".
                // Offset alone uses other:RowCount, or 400000 when lQ.W cannot use it. Limit alone
                // gives "A1:D" plus the limit. With neither, the range stays empty.
                if (s != null)
                {
                    Boundary = s.I();
                }
                else if (W.n().Cl() == null)
                {
                    limit = W.n().Y();
                    offset = W.n().M();
                    if (offset > 0 || limit > 0)
                    {
                        if (offset > 0 && limit > 0)
                        {
                            limit += offset;
                        }
                        else if (offset > 0)
                        {
                            limit = lQ.W(csy.Cd("other:RowCount"), 400000);
                        }
                        limit = CheckLimit(limit);
                        Boundary = "A1:" + lastColumn + limit;
                    }
                }
            }
            return Boundary;
        }

        /// <summary>
        /// Check the maximum row size of Excel Online it is given as Range.
        /// </summary>
        /// <param name="limit"></param>
        /// <returns></returns>
        private int CheckLimit(int limit)
        {

            // Caps the last range row at 400000, so 450000 becomes 400000. A warning is written
            // when the logfile property is set.
            if (limit > 400000)
            {
                string logfile = csz.mQ("logfile");
                if (!lQ.my(logfile))
                {
                    wC.n(logfile).L(2, "The LIMIT and OFFSET of " + limit + " exceeds the maximum Range supported by Excel Online. Setting Range to 400000 instead.");
                }
                return 400000;
            }
            else
            {
                return limit;
            }
        }

        /// <summary>
        /// Execute iterator.
        /// </summary>
        private void RowIterator()
        {
            int page = 0;
            // Reads at most cth rows per call. An iterator that runs out first queues no next
            // page, which ends paging.
            while (CurIterator.wO() && page < cth)
            {
                djC ToutputColumn = CurIterator.wE();
                page++;
                // With O set, rowIndex is checked before it is incremented, and a row passing k
                // while firstRow is negative is skipped. Otherwise rowIndex is incremented first,
                // so the first row is checked as startRow + 1.
                if (O)
                {
                    if (k(ToutputColumn) && (firstRow < 0))
                    {
                        CurIterator.wy();
                    }
                    else if (X(ToutputColumn, rowIndex, firstRow, cte))
                    {
                        CurIterator.Kt(csx);
                    }
                    else
                    {
                        CurIterator.wy();
                    }
                    rowIndex++;
                }
                else
                {
                    rowIndex++;
                    if (X(ToutputColumn, rowIndex, firstRow, cte))
                    {
                        CurIterator.Kt(csx);
                    }
                    else
                    {
                        CurIterator.wy();
                    }
                }
                if (page == cth)
                {
                    // A full page queues the next start row. With startRow 0 and cth 100, that is
                    // lQ.mu(100).
                    pageProvider.uZ(lQ.mu(startRow + cth));
                    break;
                }
            }
        }

        public string Ql()
        {
            string link = null;
            return link;
        }

    }
}
