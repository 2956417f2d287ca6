/*
 * Splits the text in one base-cursor column into tokens and returns them one per row as a
 * single-column table-valued function. The tokens are parsed lazily when first needed after
 * construction or after SetEnabled(true). IsEnabled and IsReady then move a shared position
 * forward and back through the token list, and Format returns the token at that position. The
 * delimiter comes from the second function argument and defaults to a comma.
 */
namespace QueryEngine {
    internal sealed class DelimitedTableNode : IOptionSet {
        DbConnection2 source;
        int columnPos;
        NameScope function;
        /// <summary>
        /// Null means not yet loaded. Both IsEnabled and IsReady call Load when it is null.
        /// </summary>
        ValueList<string> tokens;
        int position;

        public DelimitedTableNode( DbConnection2 processor, int outerColumnPos, NameScope function ) {
            this.source = processor;
            this.columnPos = outerColumnPos;
            this.function = function;
            this.tokens = null;
        }

        /// <summary>
        /// Always moves before the first token; renew discards the tokens so the next call re-reads
        /// the base column.
        /// </summary>
        public void SetEnabled( bool renew ) {
            if( renew ) {
                this.tokens = null;
            }
            this.position = -1;
        }

        /// <summary>
        /// Steps back one token. Returns false once the position drops below zero.
        /// </summary>
        public bool IsReady() {
            bool result;
            if( this.tokens == null ) {
                this.Load();
            }
            this.position--;
            result = this.position >= 0;
            return result;
        }

        public bool IsEnabled() {
            bool result;
            if( this.tokens == null ) {
                this.Load();
            }
            this.position++;
            result = this.position < this.tokens.k();
            return result;
        }

        /// <summary>
        /// The column name is ignored, because only one column definition is allowed for this
        /// function.
        /// </summary>
        public string Format( string colName ) {
            string result;
            if( this.tokens != null ) {
                if( this.position >= 0 && this.position < this.tokens.k() ) {
                    result = this.tokens.h( this.position );
                    return result;
                }
            }
            result = null;
            return result;
        }

        public ColumnDefinition2 Build( ColumnBase exp ) {
            ColumnDefinition2 result = this.function.FindEntryFor( exp );
            return result;
        }

        public bool Accepts( NameScope columnRef ) {
            bool result = ( this.function == columnRef );
            return result;
        }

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

        // Split input into tokens.
        void Load() {
            string text = (string)this.source.GetValue( this.columnPos );
            if( !StringUtil.yv( text ) ) {
                string delimiter = this.GetDelimiter();
                DelimitedTableNode.ValueCollector collector = new DelimitedTableNode.ValueCollector();
                CsvFormatter formatter = new CsvFormatter( collector, delimiter, true );
                formatter.t( text );
                formatter.ll();
                this.tokens = collector.GetValues();
            } else {
                // Empty input gives an empty list rather than null, so IsEnabled returns false at
                // once.
                this.tokens = new ValueList<string>();
            }
        }

        /// <summary>
        /// Keeps every value received until MarkComplete is called and ignores all later values.
        /// </summary>
        sealed class ValueCollector : ICsvSink {
            bool done = false;
            ValueList<string> values = new ValueList<string>();

            public ValueList<string> GetValues() {
                ValueList<string> result = this.values;
                return result;
            }

            public void AddValue( string text ) {
                if( !this.done ) {
                    this.values.Add( text );
                }
            }

            public void MarkComplete() {
                this.done = true;
            }
        }
    }
}
