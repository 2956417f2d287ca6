/*
 * Turns the CSV text in one base-cursor column into rows for a CROSS APPLY. The first parsed row
 * supplies the column headers, and later rows are the data. The text is read and parsed lazily on
 * the first IsEnabled after construction or after SetEnabled(true). IsEnabled and IsReady then
 * move a shared position forward and back through the parsed rows, and Format reads the current
 * row by header name. The second function argument, if given, is the delimiter.
 */
namespace QueryEngine {
    internal sealed class CsvTableNode : IOptionSet {
        DbConnection2 source;
        int columnPos;
        NameScope function;
        /// <summary>
        /// False until Load runs. SetEnabled(true) clears it, so the next IsEnabled re-reads the
        /// current value of the base column.
        /// </summary>
        bool loaded;
        CsvTableNode.CsvRowReader rows;

        public CsvTableNode( DbConnection2 processor, int outerColumnPos, NameScope function ) {
            this.source = processor;
            this.columnPos = outerColumnPos;
            this.function = function;
        }

        /// <summary>
        /// Always puts the cursor before the first row. When renew is set, the input is parsed
        /// again on the next IsEnabled.
        /// </summary>
        public void SetEnabled( bool renew ) {
            if( renew ) {
                this.loaded = false;
            }
            if( this.rows != null ) {
                this.rows.ResetGroups();
            }
        }

        /// <summary>
        /// Steps back one row. Returns false before any load or when moving past the first row.
        /// </summary>
        public bool IsReady() {
            bool result;
            if( this.rows != null ) {
                result = this.rows.MovePreviousGroup();
            } else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Loads on demand and then advances. The first call after a reset returns true only if at
        /// least one data row exists.
        /// </summary>
        public bool IsEnabled() {
            bool result;
            if( !this.loaded ) {
                this.Load();
            }
            if( this.rows != null ) {
                result = this.rows.MoveNextGroup();
            } else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Looks up the value in the current row by header name; returns null when nothing is
        /// loaded.
        /// </summary>
        public string Format( string colName ) {
            string result;
            if( this.rows != null ) {
                result = this.rows.GetValueByName( colName );
            } else {
                result = null;
            }
            return result;
        }

        public ColumnDefinition2 Build( ColumnBase exp ) {
            ColumnDefinition2 result = this.function.FindEntryFor( exp );
            return result;
        }

        public bool Accepts( NameScope columnRef ) {
            bool result = this.function == columnRef;
            return result;
        }

        /// <summary>
        /// The second function argument doubles as the delimiter. A comma is used when
        /// StringUtil.yv holds for it, which includes the null returned when the argument is
        /// absent.
        /// </summary>
        string GetDelimiter() {
            string delimiter = TableFunctionHelper.GetRootPath( this.function );
            string result;
            if( StringUtil.yv( delimiter ) ) {
                result = ",";
            } else {
                result = delimiter;
            }
            return result;
        }

        // Read all values and analyze it.
        void Load() {
            // Marked loaded before reading, so empty input is not parsed again on every call.
            this.loaded = true;
            string text = (string)this.source.GetValue( this.columnPos );
            // A fresh reader is created even for empty text, which leaves zero rows, so IsEnabled
            // returns false instead of touching a null reader.
            this.rows = new CsvRowReader();

            if( !StringUtil.yv( text ) ) {
                CsvFormatter formatter = new CsvFormatter( this.rows, this.GetDelimiter(), true );
                formatter.t( text );
                formatter.ll();
            }
        }

        // Delimited Text cursor.
        sealed class CsvRowReader : ICsvSink {
            /// <summary>
            /// False until the first CloseGroup; the values received until then are header names.
            /// </summary>
            bool headerDone;
            HeaderCollection headers;
            ValueList<ValueList<string>> groups;
            ValueList<string> current;

            // Row index in the input string.
            int position;

            public CsvRowReader() {
                this.headerDone = false;
                this.headers = new HeaderCollection();
                this.groups = new ValueList<ValueList<string>>();
                // -1 is before the first row, so the first MoveNextGroup lands on row 0.
                this.position = -1;
            }

            // Number of rows.
            public int GroupCount() {
                int result = this.groups.k();
                return result;
            }

            // Move next row.
            // Returns:
            //   If no next row, false.
            public bool MoveNextGroup() {
                // Example: with 2 rows, positions 0 and 1 return true, and the third call reaches
                // 2 and returns false.
                this.position++;
                bool result = this.position < this.GroupCount();
                return result;
            }

            // Move previous row.
            // Returns:
            //   If no previous row, false.
            public bool MovePreviousGroup() {
                this.position--;
                bool result = this.position >= 0;
                return result;
            }

            // Make cursor invalid.
            public void ResetGroups() {
                this.position = -1;
            }

            // Retrieve a column value of current row.
            public string GetValueByName( string colName ) {
                string result;
                // Returns null outside the row range, for an unknown header, or when the row has
                // fewer values than the header's index.
                if( this.position < 0 || this.position >= this.GroupCount() ) {
                    result = null;
                } else {
                    ValueList<string> cols = this.groups.h( this.position );
                    // The name goes through the same StringUtil.ck step that AddValue applies to
                    // headers, so lookups and stored headers are compared in the same form.
                    colName = StringUtil.ck( colName );
                    if( this.headers.ContainsKey( colName ) ) {
                        int pos = (int)this.headers.M( colName );
                        if( pos >= 0 && pos < cols.k() ) {
                            result = cols.h( pos );
                        } else {
                            result = null;
                        }
                    } else {
                        result = null;
                    }
                }
                return result;
            }

            /// <summary>
            /// Header values are stored under their ck form with headers.M() as the value, which
            /// GetValueByName later uses as the column index. Data values are appended to the row
            /// being built.
            /// </summary>
            public void AddValue( string value ) {
                if( this.headerDone ) {
                    if( this.current == null ) {
                        this.current = new ValueList<string>();
                    }
                    this.current.Add( value );
                } else {
                    this.headers.C( StringUtil.ck( value ), this.headers.M() );
                }
            }

            /// <summary>
            /// Closing the header row adds no data row, since current is still null. An empty row
            /// is dropped. Example: the calls AddValue a, AddValue b, CloseGroup, AddValue 1,
            /// AddValue 2, CloseGroup give headers a and b and one row.
            /// </summary>
            public void CloseGroup() {
                this.headerDone = true;
                if( this.current != null && this.current.k() > 0 ) {
                    this.groups.Add( this.current );
                }
                this.current = null;
            }
        }
    }
}
