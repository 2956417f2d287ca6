/*
 * Writes rows as CSV or TSV to the response. pG runs first. It picks the separator from the query,
 * sets the Content-Disposition header, can turn on rss exclusion and can load configured column
 * names. Each ww call appends one row and flushes the buffer. On the first row, AppendRow also
 * fixes the columns and writes the header line. wY writes an error as one more row, and pQ does
 * nothing. Because columns are fixed from the state pG leaves, calling pG after the first ww no
 * longer affects the columns.
 */
namespace welleFen
{
    using System;
    using System.Web;

    /// <summary>melmetro for .net
    /// CSV/TSV response writer.
    /// </summary>
    sealed class Cyw : CFl, CFB
    {
        /// <summary>
        /// Set by pG; Escape uses it to decide quoting, and it also separates fields.
        /// </summary>
        private char separator = ',';
        /// <summary>
        /// Holds only text not yet written; each successful Flush replaces it.
        /// </summary>
        private CmV buffer = new CmV();
        private bool excludeRss = false;
        private String header = "";
        /// <summary>
        /// Null until the first row. After that it is fixed, so attributes that appear only in
        /// later rows are not written.
        /// </summary>
        private Cid columns = null;
        /// <summary>
        /// Names come from prov:columnnames in pG, otherwise from the first row's attributes.
        /// </summary>
        private Cid names = null;
        private String newline = "\r\n";
        /// <summary>
        /// Counts rows written by ww; wY reads it but does not increase it.
        /// </summary>
        private int rowCount = 0;

        public void ww(Cpl mirorelContext, CyC y)
        {
            // The newline goes before every row but the first. The header already ends with one,
            // so the first data row follows it directly.
            if (rowCount > 0)
            {
                buffer.Jk(newline);
            }

            AppendRow(y);
            rowCount++;

            Flush(mirorelContext);
        }

        /// <summary>
        /// Finalizing the CSV Response.
        /// </summary>
        public void pQ(Cpl mirorelContext)
        {
        }

        private void AppendRow(CyC y)
        {
            if (columns == null)
            {
                columns = new Cid();

                if (names == null)
                {
                    // A null name lists all attributes of the row, without searching children.
                    names = y.wA(null, false);
                }
                if (names.b() > 0)
                {
                    // Columns are sorted, whether configured or discovered, so column order does
                    // not follow store order.
                    names.Sort();
                }

                bool first = true;
                for (int i = 0; i < names.b(); i++)
                {
                    string name = (string)names.D(i);
                    CUB q = CUN.At(name);
                    // Names that CUN.At cannot parse are skipped. A name in the rss namespace is
                    // dropped only when excludeRss is set: "rss:title" is dropped then, while
                    // "title" is always kept.
                    if (q != null && (q.w == null || !q.w.Equals("rss") || !excludeRss))
                    {
                        if (!first)
                        {
                            header += separator;
                        }
                        else
                        {
                            first = false;
                        }
                        columns.Add(name);
                        // The header shows the parsed q.K, while columns keeps the full name for
                        // value lookups.
                        header += Escape(q.K);
                    }
                }
                buffer.Jk(header);
                buffer.Jk(newline);
            }

#pragma warning disable 1591
            for (int i = 0; i < columns.b(); i++)
            {
                // column
                if (i != 0)
                {
                    buffer.Jk(separator.ToString());
                }
                string colname = (string)columns.D(i);
                // Each cell looks the value up with children, joins multiple values and escapes
                // the result; a missing attribute gives an empty cell.
                buffer.Jk(Escape(JoinValues(y.wG(colname, true))));
            }
#pragma warning restore 1591
        }

        /// <summary>
        /// Drops double quotes, backslashes and control characters, then wraps the rest in quotes:
        /// a"b\c becomes "abc".
        /// </summary>
        private static String QuoteFileName(String name)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char c in name)
            {
                if (c == '"' || c == '\\' || char.IsControl(c))
                {
                    continue;
                }
                sb.Append(c);
            }
            return "\"" + sb.ToString() + "\"";
        }

        /// <summary>
        /// A field is quoted when it contains the separator or a quote, and its quotes are doubled.
        /// CR and LF are always removed. With a comma separator, He said "hi", ok becomes "He said
        /// ""hi"", ok".
        /// </summary>
        private String Escape(String s)
        {
            String uns = "";
            Boolean addQuotes = false;
            Boolean dupQuotes = false;


            // Look for special characters.
            if (s.IndexOf(separator) != -1)
            {
                addQuotes = true;
            }
            if (s.IndexOf("\"") != -1)
            {
                dupQuotes = true;
            }

            if (addQuotes || dupQuotes)
            {
                uns = uns + "\"";
            }

            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];

                if (c == '\"')
                    uns = uns + "\"\"";
                else if (c == '\r') continue;
                else if (c == '\n') continue;
                else
                    uns = uns + c;
            }

            if (addQuotes || dupQuotes)
            {
                uns = uns + "\"";
            }

            return uns;
        }

        private void Flush(Cpl mirorelContext)
        {
            try
            {
                // When X is null the bytes are not written, but the buffer is still cleared.
                byte[] bs = Cji.H(buffer.ToString());
                if (mirorelContext.X != null)
                {
                    mirorelContext.X.VU(bs);
                    mirorelContext.X.pR();
                }
                buffer = new CmV();
            }
            catch (Exception e)
            {
                // On failure the buffer is not cleared, so its text goes out again with the next
                // Flush.
                throw new CRt("mirorel:console_repsonse", "Unable to write csv/tsv to the response." +
                    "The write failed because of the following error." + Cjq.e(e));
            }
        }

        /// <summary>
        /// Null gives "", one value is returned as is, and several are joined with spaces: a, b, c
        /// give "a b c".
        /// </summary>
        private String JoinValues(Cid v)
        {
            String rs = "";

            if (v != null)
            {

                if (v.b() == 1)
                {
                    rs = (String)v.D(0);
                }
                else
                {
                    for (int i = 0; i < v.b(); i++)
                    {
                        if (i != 0)
                        {
                            rs = rs + " ";
                        }
                        rs = rs + (String)v.D(i);
                    }
                }
            }

            return rs;
        }

        /// <summary>
        /// Writes the error code and message back to the client as a row.
        /// </summary>
        public void wY(Cpl mirorelContext, CRt eVbB)
        {
            if (rowCount > 0)
            {
                buffer.Jk(newline);
            }
            // An error row has two escaped fields, code then message, and does not end with a
            // newline.
            buffer.Jk(Escape("mirorel:ecode:: " + eVbB.C()));
            buffer.Jk(separator.ToString());
            buffer.Jk(Escape("mirorel:emessage:: " + eVbB.T()));
            Flush(mirorelContext);
        }

        /// <summary>
        /// Set headers on a GET response.
        /// </summary>
        public void pG(Cpl mirorelContext)
        {
            // "csv" selects the comma branch; any other value selects tab.
            String qs = mirorelContext.N.j;

            if (CUN.g("ex_non_rss", mirorelContext.N))
            {
#pragma warning disable 1591
                excludeRss = true;
#pragma warning restore 1591
            }

            String fn = null, tn = null;
            if (CUN.g("filename", mirorelContext.N))
            {
                String qss = mirorelContext.N.q;
                // The value starts one character past the word "filename" and runs to the next
                // tab, or to the end when no tab follows.
                int fi = qss.IndexOf("filename") + 9;

                int nfi = qss.IndexOf('\t', fi);
                if (nfi > fi)
                {
                    fn = Cma.C(qss, fi, nfi);
                }
                else
                {
                    fn = Cma.o(qss, fi);
                }
            }
            else
            {
                CyC i = mirorelContext.T();
                // Used only when no filename is given; a null title falls back to the default
                // name.
                tn = i.M("rss:title");
            }

            if (qs.Equals("csv"))
            {

                // The name comes from the explicit filename first, then the title plus extension,
                // then the default: title Report gives Report.csv.
                String fname = "melmetro.csv";
                if (fn != null)
                {
                    fname = fn;
                }
                else if (tn != null)
                {
                    fname = tn + ".csv";
                }

                // The header is set only when the context returns a header item.
                if (mirorelContext.g("") != null)
                {
                    mirorelContext.g("").wO("Content-Disposition", "attachment; filename=" + QuoteFileName(fname));
                }
                separator = ',';
            }
            else
            {

                String fname = "melmetro.tsv";
                if (fn != null)
                {
                    fname = fn;
                }
                else if (tn != null)
                {
                    fname = tn + ".tsv";
                }

                if (mirorelContext.g("") != null)
                {
                    mirorelContext.g("").wO("Content-Disposition", "attachment; filename=" + QuoteFileName(fname));
                }
                separator = '\t';
            }

            // Are there defined columns?
            String colnames = mirorelContext.K().M("prov:columnnames");
            // Configured names are split on commas and lowercased here; AppendRow sorts them
            // later.
            if (!CEt.Kj(colnames))
            {
                names = new Cid();
                foreach (string cs in CEt.H(colnames, true, ','))
                {
                    names.Add(cs.ToLower());
                }
            }
        }
    }

#pragma warning restore 1591
}
