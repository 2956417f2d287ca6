/*
 * Reads the JSON text in one base-cursor column and returns one row per element of the array found
 * at the root path. The second function argument gives the root path, defaulting to "$". Load
 * parses the text and moves onto element 0, later IsEnabled calls step through the elements with
 * MoveNext, and Format reads a named value from the current element. The node moves forward only.
 */
namespace QueryEngine {
    internal sealed class JsonTableNode : IOptionSet {
        DbConnection2 source;
        NameScope function;
        bool isArray;
        int index;
        int count;
        JsonPathReader reader;
        string rootPath;
        int columnPos;
        bool loaded;

        public JsonTableNode( DbConnection2 processor, int outerColumnPos, NameScope function ) {
            this.source = processor;
            this.columnPos = outerColumnPos;
            this.rootPath = TableFunctionHelper.GetRootPath( function );
            this.function = function;
            // When StringUtil.yv holds for the root path argument, including when the argument is
            // absent, the path defaults to "$".
            if( StringUtil.yv( this.rootPath ) ) {
                this.rootPath = "$";
            }
            this.loaded = false;
        }

        /// <summary>
        /// Always resets the element index to -1; renew also drops the parsed reader and array
        /// state so the next IsEnabled loads again.
        /// </summary>
        public void SetEnabled( bool renew ) {
            if( renew ) {
                this.reader = null;
                this.isArray = false;
                this.loaded = false;
                this.count = 0;
            }
            this.index = -1;
        }

        /// <summary>
        /// The first call after a load always returns true, even when there is no text or the array
        /// is empty; Format then returns null for every column. Later calls advance and return
        /// whether the index is still inside the array.
        /// </summary>
        public bool IsEnabled() {
            bool result;
            if( !this.loaded ) {
                this.Load();
                result = true;
            } else {
                this.MoveNext();
                result = ( this.index < this.count );
            }
            return result;
        }

        /// <summary>
        /// Stepping back is not supported.
        /// </summary>
        public bool IsReady() {
            bool result = false;
            return result;
        }

        public string Format( string colName ) {
            string result;
            if( this.reader == null ) {
                result = null;
            } else if( this.index < this.count && this.reader.Z( colName ) ) {
                result = null;
                switch( this.reader.S() ) {
                    case 4:
                        result = this.reader.J();
                        break;
                    case 3:
                        result = this.reader.J();
                        break;
                    case 2:
                        result = this.Unquote( this.reader.J() );
                        break;
                    default:
                        result = null;
                        break;
                }
                this.reader.f( ".." );
            } else {
                result = null;
            }
            return result;
        }

        string Unquote( string str ) {
            string result;
            if( string.IsNullOrEmpty( str ) ) {
                result = str;
            } else {
                result = StringUtil2.C( str, 1, str.Length - 1 );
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

        // Split input into a set of record for current row.
        void Load() {
            // Mark the input as loaded even if there is nothing to read.
            this.loaded = true;

            // A negative column position leaves the reader null, and every later Format returns
            // null.
            if( this.columnPos < 0 ) {
                return;
            }
            string text = (string)this.source.GetValue( this.columnPos );

            if( !StringUtil.yv( text ) ) {
                this.reader = new JsonPathReader();
                this.reader.i( true );
                this.reader.q( text );
                this.reader.p();
                this.reader.f( this.rootPath );

                // Only when reader.S() returns 1 at the root path does the node take R() as the
                // element count and move onto element 0.
                if( this.reader.S() == 1 ) {
                    this.isArray = true;
                    this.count = this.reader.R();
                    this.index = -1;
                    this.MoveNext();
                } else {
                    if( this.reader.S() == 0 ) {
                        this.isArray = false;
                        this.count = 0;
                        this.index = -1;
                    }
                }
            }
        }

        // Pass to the next element.
        void MoveNext() {
            this.index++;
            if( !this.isArray ) { return; }
            if( this.index >= this.count ) { return; }
            // Example: with root "$" and index 2, the reader is positioned at "$[2]".
            this.reader.f( this.rootPath + "[" + this.index + "]" );
        }
    }
}
