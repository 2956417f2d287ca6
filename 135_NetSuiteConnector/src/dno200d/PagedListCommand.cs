/*
 * Runs an eBy request one page at a time. oo reads the page number from rows@next, sends the
 * aggregate columns as element name and path pairs, and calls D. ME then maps the columns onto
 * each returned row's schema, trims percent values, stamps the next page number and copies the row
 * to cmo. The schema mapping is cached by schema id across ME calls.
 */
namespace dno200d {

    internal class PagedListCommand : eAA, LF, qj {

        private int pageNumber = 0;
        /// <summary>
        /// The initial -1 makes ME build the mapping for the first row.
        /// </summary>
        private int lastSchemaId = -1;
        private bool isLastPage = false;
        private Lv columns = null;

        private xix<int> percentColumns = new xix<int>();

        public void oo(wvy request)
        {
            this.e(request);

            string tableName = this.E.I().l();
            this.columns = Uj.I((Bz) this.c, tableName);
            string nextPage = request.HN("rows@next");

            // An incoming rows@next of "3" sends page 3 through F. pageNumber then becomes 4,
            // which is written as rows@next on rows that are not the last page.
            if (!Av.ky(nextPage)) {
                this.pageNumber = Av.kP(nextPage);
            }

            eAA.F(request, this.cmp, this.pageNumber);
            this.pageNumber++;

            for (int i = 0; i < this.columns.G(); i++) {
                xyv column = this.columns.e(i);

                // Only aggregate columns, and columns whose local path contains "(", are sent, as
                // paired elementname and elementpath entries.
                if (Av.VB(column.dH("other:isaggregate"), false) || Av.VH(column.dH("other:localpath"), "").Contains("(")) {
                    this.cmp.Xw("elementname", column.n());
                    this.cmp.Xw("elementpath", Av.VH(column.dH("other:localpath"), ""));
                }
            }

            eAA.FF(this.c, this.cmp);

            try {
                this.D(new eBy(), request, this.cmp, this);
            } catch (io ex) {
                // An error whose Av.cW text contains INVALID_PAGE_RANGE ends the read without
                // error, keeping any rows already delivered. Any other error is rethrown.
                if (Av.cW(ex).Contains("INVALID_PAGE_RANGE")) {
                } else {
                    throw ex;
                }
            }
        }

        public string oJ()
        {
            string metadata = "";
            return metadata;
        }

        public void ME(whK b)
        {
            // Rebuilt only when the schema id differs from the last one seen. A column missing by
            // name is looked up by its local path with slashes turned into dots and lower-cased
            // (Entity/Name → entity.name), and schema.D is called with the lower-cased column name
            // and that position.
            if (this.lastSchemaId != ((wym) b.bP()).V()) {
                wym schema = (wym) b.bP();
                percentColumns = new xix<int>();
                int position = -1;

                for (int i = 0; i < this.columns.G(); i++) {
                    position = -1;

                    xyv column = this.columns.e(i);

                    if (!schema.ContainsKey(column.n().ToLower())) {
                        string localPath = column.dH("other:localpath");

                        if (!Av.ky(localPath)) {
                            localPath = localPath.Replace('/', '.').ToLower();

                            if (schema.ContainsKey(localPath)) {
                                position = (int) schema.B(localPath);
                                schema.D(column.n().ToLower(), position);
                            }
                        }
                    } else {
                        position = (int) schema.B(column.n().ToLower());
                    }

                    // Only columns resolved to a position and flagged other:ispercent are trimmed.
                    if (position != -1 && Av.VB(column.dH("other:ispercent"), false)) {
                        percentColumns.Add(position);
                    }
                }

                this.lastSchemaId = schema.V();
            }

            wPj values = (wPj) b.bw();

            wyF<int> enumerator = percentColumns.O();
            try {
                while (enumerator.MoveNext()) {
                    int index = enumerator.Current;
                    if (values.B() > index) {
                        object value = values.n(index);
                        if (value is string && ((string) value).Length > 0) {
                            // Drops the last character of percent values, e.g. "12.5%" becomes
                            // "12.5". An empty string is left as it is.
                            values.T(index, ((string) value).Substring(0, ((string) value).Length - 1));
                        }
                    }
                }
            } finally {
                System.IDisposable disposable = enumerator as System.IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }

            // isLastPage carries over from row to row, because the current value is passed as the
            // fallback when islast is read.
            this.isLastPage = Av.VB(b.HL("islast"), this.isLastPage);

            if (!this.isLastPage) {
                b.XP("rows@next", string.Empty + this.pageNumber);
            }

            this.cmo.bg().HJ(true);
            this.cmo.bg().Hv(b.bP());
            this.cmo.bg().Hy(b.bw());
            this.cmo.bt();
        }

        public PagedListCommand()
        {
        }
    }
}
