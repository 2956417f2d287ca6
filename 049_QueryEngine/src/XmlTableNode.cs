using System;

namespace QueryEngine {
    internal sealed class XmlTableNode : IOptionSet {
        DbConnection2 source;
        int columnPos;
        NameScope function;
        string rootPath;
        int flags;
        XmlPathReader reader;
        bool loaded;
        int position;
        bool finished;

        // Parameters:
        //    processor The base processor.
        //    outerColumnPos Position of a pushed parameter.
        //    function Table-valued function.
        public XmlTableNode( DbConnection2 processor, int outerColumnPos, NameScope function ) {
            this.source = processor;
            this.columnPos = outerColumnPos;
            this.rootPath = TableFunctionHelper.GetRootPath( function );
            this.function = function;
            // The flags value decides which lookup Format uses: 1 by name, 2 by path, 0 both with
            // name first; any other value makes every column null.
            this.flags = TableFunctionHelper.GetFlags( function );
            if( StringUtil.yv( this.rootPath ) ) {
                this.rootPath = "/*/*";
            }
        }

        // Call before read all the rows from the CROSS APPLY operation.
        public void SetEnabled( bool renew ) {
            // Always restarts at position 0 and clears finished; renew also drops the reader so
            // the next IsEnabled loads again.
            if( renew ) {
                this.reader = null;
                this.loaded = false;
            }
            this.position = 0;
            this.finished = false;
        }

        public bool IsReady() {
            bool result = false;
            return result;
        }

        // Move next record.
        // Returns:
        //   If no record, false is returned.
        public bool IsEnabled() {
            bool result;
            // With no input text, the first call still returns true, and Format returns null for
            // that row.
            if( !this.loaded ) {
                this.Load();
                result = !this.finished;
            } else {
                this.MoveToNextNode();
                result = !this.finished;
            }
            return result;
        }

        // Retrieve a column value of current record.
        public string Format( string colName ) {
            string result;
            if( this.reader == null ) {
                result = null;
            } else {
                result = null;
                if( !this.finished ) {
                    if( this.MatchesByName() ) {
                        result = this.FindByName( colName );
                    }
                    // Path evaluation runs only when the name lookup was skipped or StringUtil.yv
                    // holds for its result.
                    if( StringUtil.yv( result ) && this.MatchesByPath() ) {
                        result = this.EvaluatePath( colName );
                    }
                }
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

        // Returns true if the first construct is possible.
        bool MatchesByName() {
            bool result = this.flags == 1 || this.flags == 0;
            return result;
        }

        // Returns true if the second construct is possible.
        bool MatchesByPath() {
            bool result = this.flags == 2 || this.flags == 0;
            return result;
        }

        string FindByName( string colName ) {
            // Compares the column name with each entry name from reader.t using StringUtil.Ql, and
            // returns the first match's value.
            for( int i = 0; i < this.reader.R(); i++ ) {
                if( StringUtil.Ql( colName, this.reader.t( i ) ) ) {
                    return this.reader.J( i );
                }
            }
            return null;
        }

        string EvaluatePath( string colName ) {
            // The reader's current path is saved first. The finally block always re-navigates to
            // that path indexed by the current position, even when evaluating the column path
            // throws, which returns null.
            string storedPath = this.reader.E();
            try {
                this.reader.g( colName );
                return this.reader.S();
            } catch( System.Exception ) {
                return null;
            } finally {
                this.reader.g( this.IndexedPath( storedPath, this.position ) );
            }
        }

        // Fetch a record from the input.
        void Load() {
            // Mark the input as loaded even if there is nothing to read.
            this.loaded = true;

            // A negative column position leaves the reader null, and every later Format returns
            // null.
            if( this.columnPos < 0 ) {
                return;
            }
            this.position = 0;
            this.finished = false;
            string text = (string)this.source.GetValue( this.columnPos );

            if( !StringUtil.yv( text ) ) {
                this.reader = new XmlPathReader();
                this.reader.v( true );
                this.reader.R( text );
                this.reader.O();
                this.MoveToNextNode();
            }
        }

        string IndexedPath( string storedPath, int i ) {
            string result = storedPath + "[" + i + "]";
            return result;
        }

        // Bind next context node.
        void MoveToNextNode() {
            this.position++;
            try {
                this.reader.g( this.IndexedPath( this.rootPath, this.position ) );
            } catch( System.Exception ) {
                this.finished = true;
            }
        }
    }
}
