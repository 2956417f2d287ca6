namespace DataProvider {
    using System;

    /// <summary>
    /// Reads items in sequence. When one reader runs out of pages, or hits a tolerated not-found
    /// error, it closes that reader and opens one for the next item.
    /// </summary>
    internal sealed class FallbackPageReader : IQueryState, IRowSource, IIdentifierSink {
        private int itemIndex;
        private EvdeFenStatement statement;
        private NamedItem[] items;
        private IQueryState current;
        private RsbContextBase context;
        private TypedValueList values;
        private int firstOption;
        private int secondOption;
        private string commandText;
        private CookieJar parameters;

        public FallbackPageReader(RsbContextBase context, EvdeFenStatement statement, NamedItem[] items, TypedValueList values, int firstOption, int secondOption, string commandText, CookieJar parameters) {
            this.itemIndex = 0;
            this.commandText = commandText;
            this.statement = statement;
            this.items = items;
            this.context = context;
            this.firstOption = firstOption;
            this.secondOption = secondOption;
            this.parameters = parameters;
            this.values = values;
            // items must have at least one element, because index 0 is read here.
            this.current = this.context.CreateReaderFor(statement, items[this.itemIndex], this.values, this.firstOption, this.secondOption, this.commandText, this.parameters);
        }

        public RecordList2<AttributeCollection2> ReadPage() {
            RecordList2<AttributeCollection2> rows;
            try {
                rows = this.current.ReadPage();
            } catch (DetailedException ex) {
                bool notFound = StringUtil.CU(ex, typeof(HttpStatusException));
                // Not-found is tolerated unless ThrowsKeyNotFound is set. In that case the read
                // moves on to the next page or item, or returns an empty page when none remain.
                if (notFound && ! context.activeConnection.GetBoolValue("ThrowsKeyNotFound", false)) {
                    if (WaitForNextRows()) {
                        rows = ReadPage();
                    } else {
                        rows = new RecordList2<AttributeCollection2> { };
                    }
                } else {
                    throw ;
                }
            }
            // Empty pages are skipped until a page has rows or nothing more is available.
            while ((rows == null || rows.Length() == 0) && WaitForNextRows()) {
                rows = this.current.ReadPage();
            }
            return rows;
        }

        public string GetToken() {
            string token = this.current.GetToken();
            return token;
        }

        public RecordList2<AttributeCollection2> PeekRows() {
            RecordList2<AttributeCollection2> rows = this.current.PeekRows();
            return rows;
        }

        public ColumnInfoCollection GetStatus() {
            ColumnInfoCollection status = this.current.GetStatus();
            return status;
        }

        /// <summary>
        /// Returns true after switching to a new item even though no rows have been read from it
        /// yet.
        /// </summary>
        public bool WaitForNextRows() {
            if (this.current.WaitForNextRows()) {
                return true;
            }
            if ((itemIndex + 1) >= items.Length) {
                return false;
            } else {
                itemIndex++;
                var item = items[this.itemIndex];
                this.current.Close();
                this.current = context.CreateReaderFor(this.statement, item, values, firstOption, secondOption, commandText, parameters);
                return true;
            }
        }

        public void Close() {
            this.current.Close();
        }

        public void SetCommandText(string token) {
            if ((this.current is PageProviderBase)) {
                ((PageProviderBase)this.current).SetCommandText(token);
            } else if ((this.current is PagedRowProvider)) {
                ((PagedRowProvider)this.current).SetCommandText(token);
            }
        }

        public System.Exception GetLastError() {
            System.Exception error = this.current.GetLastError();
            return error;
        }
    }
}
