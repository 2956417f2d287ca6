/*
 * Runs queries whose command kind is CrossApply by splitting each into a simplified query, which
 * the base provider runs, and a set of nodes that evaluate the table-valued functions. Rewrite and
 * OpenCursor take the same steps. TableFunctionHelper builds the simplified query and reports how
 * many select columns come before the appended function arguments. BuildBindings then maps each
 * original select column to a function scope, a simplified-query column or nothing. CreateApplies
 * builds one node per function scope in scope-chain order, and BuildAccessors turns the bindings
 * into field readers for ResultReader. Queries without CROSS APPLY go straight to the base class.
 */
using System;
using System.Diagnostics;

namespace QueryEngine {
    // Query provider that evaluates CROSS APPLY clauses over table-valued functions.
    internal class CrossApplyRewriter : MetadataProviderBase {
        /// <summary>
        /// Adapter options, kept for ResultSetBuilder and ResultReader; the same object is also
        /// handed to the base class in the constructor.
        /// </summary>
        AdapterOptions options;

        // processor: adapter options.
        // resultProcessor: Main query processor.
        public CrossApplyRewriter(AdapterOptions processor, BaseProvider resultProcessor) :
            base(processor,
                  new ForwardingQueryProvider(
                      processor,
                      new ExecModel(processor, resultProcessor) )
                )
        {
            this.options = processor;
        }

        // Returns the metadata of the query, including the columns of the applied functions.
        public override FunctionSignature Rewrite(ConnectionHandle statementCache) {
            // The caller's query text is read first. HasCrossApply can throw an error stored on
            // that query before any rewriting starts.
            SqlText originalQuery = statementCache.Ke().GetSession();
            FunctionSignature result;
            if ( !this.HasCrossApply( originalQuery ) ) {
                result = base.Rewrite( statementCache );
            } else {
                // A one-element array used as an out value. CreateSimplifiedBlock stores the
                // select-column count in slot 0, and CreateApplies starts numbering its input
                // columns there.
                int[] outerColumns = new int[1];
                SessionContext newStatementCache = TableFunctionHelper.CreateSimplifiedBlock( statementCache.Ke(), outerColumns );
                // Bindings compare the original select list with the simplified one, so they are
                // built before the simplified query goes to the base provider.
                CrossApplyRewriter.ColumnBinding[] bindings = this.BuildBindings( originalQuery, newStatementCache );
                ConnectionHandle handle = this.Pj( newStatementCache );
                FunctionSignature baseStatement = base.Rewrite( handle );
                // No cursor is opened for metadata. A result set built from the base statement's
                // column metadata stands in for the cursor, so the same node and accessor code as
                // in OpenCursor can run against it.
                DbConnection2 baseProcessor =
                    new ResultSetBuilder( this.options, null )
                        .ApplyFilter( (ColumnMetadata[])baseStatement.GetFunctions(), null )
                            .GetResultSet();

                IOptionSet[] applies = this.CreateApplies( originalQuery, outerColumns[ 0 ], baseProcessor );
                IFieldReader[] accessors = this.BuildAccessors( bindings, applies, baseProcessor );
                ResultReader resultProcessor = new ResultReader( baseProcessor, this.options, accessors, applies );
                // The reported signature comes from the ResultReader's columns, so it follows the
                // original select list order, with function columns typed from their WITH
                // definitions.
                result = new FunctionSignature( NameValueHelper.ConvertAll( resultProcessor.GetColumns() ), null );
            }
            return result;
        }

        // Opens a cursor over the query results.
        public override DbConnection2 OpenCursor(ConnectionHandle statementCache, DataValueCollection parameters, int delta) {
            SqlText originalQuery = statementCache.Ke().GetSession();
            DbConnection2 result;
            if( !this.HasCrossApply( originalQuery ) ) {
                result = base.OpenCursor( statementCache, parameters, delta );
            } else {
                int[] outerColumns = new int[1];
                SessionContext newStatementCache = TableFunctionHelper.CreateSimplifiedBlock( statementCache.Ke(), outerColumns );
                CrossApplyRewriter.ColumnBinding[] bindings = this.BuildBindings( originalQuery, newStatementCache );
                // The base cursor opens on a separate handle for the simplified query; the
                // caller's handle keeps the original text read at the top of the method.
                ConnectionHandle handle = this.Pj( newStatementCache );
                // The base cursor runs the simplified query, whose extra trailing columns hold
                // each function's first argument.
                DbConnection2 baseProcessor = base.OpenCursor( handle, parameters, delta );

                // Node or accessor creation can throw, for example on an unsupported function
                // name. In that case the base cursor is disposed and the original exception is
                // rethrown. Errors from Dispose are swallowed so they cannot replace the original
                // exception.
                try {
                    IOptionSet[] applies = this.CreateApplies( originalQuery, outerColumns[ 0 ], baseProcessor );
                    IFieldReader[] accessors = this.BuildAccessors( bindings, applies, baseProcessor );
                    result = new ResultReader( baseProcessor, this.options, accessors, applies );
                } catch( System.Exception ) {
                    if( baseProcessor != null ) {
                        try {
                            baseProcessor.Dispose();
                        } catch( System.Exception ) {
                            // clean
                        }
                    }
                    throw;
                }
            }
            return result;
        }

        // Binds each column of the original query to its source.
        CrossApplyRewriter.ColumnBinding[] BuildBindings( SqlText originalQuery, SessionContext newStatementCache ) {
            // The first apply scope of the original query; the other scopes are reached through
            // GetParent.
            NameScope columnRef = originalQuery.Z().bs().GetAggregateSpec();
            ColumnList<ColumnBase> dstColumns = originalQuery.Z().bF();
            ColumnList<ColumnBase> srcColumns = newStatementCache.GetSession().Z().bF();
            // One binding per original select column, in the same order, so the output column
            // order matches the original query.
            CrossApplyRewriter.ColumnBinding[] bindings = new CrossApplyRewriter.ColumnBinding[ dstColumns.C() ];

            for( int i = 0; i < dstColumns.C(); i++ ) {
                ColumnBase dst = dstColumns.t( i );
                // Only ResultColumn entries are tried against the function scopes. A column that
                // resolves there is read from a function node and never from the base cursor.
                if( dst is ResultColumn ) {
                    NameScope fn = this.FindSourceScope( dst, columnRef );
                    if( fn != null ) {
                        bindings[ i ] = new CrossApplyRewriter.ColumnBinding( dst, -1, fn );
                        continue;
                    }
                }

                // Otherwise the column is matched by name, using StringUtil.Qn, against the
                // simplified select list. The first match wins, and its index becomes the ordinal
                // into the base cursor's columns.
                for( int j = 0; j < srcColumns.C(); j++ ) {
                    ColumnBase src = srcColumns.t( j );
                    if( StringUtil.Qn( dst.n(), src.n() ) ) {
                        bindings[ i ] = new CrossApplyRewriter.ColumnBinding( dst, j, null );
                        break;
                    }
                }
                // A column found in neither place is unbound: it has no source scope and ordinal
                // -1, and later yields only null values.
                if( bindings[ i ] == null ) {
                    bindings[ i ] = new CrossApplyRewriter.ColumnBinding( dst, -1, null );
                }
            }
            return bindings;
        }

        /// <summary>
        /// Finds the function scope that defines the column. A column qualified by a non-wildcard
        /// table is never given to a function. Unqualified and wildcard-qualified columns go to the
        /// first scope in the chain whose ResolveReference accepts them.
        /// </summary>
        NameScope FindSourceScope( ColumnBase exp, NameScope scope ) {
            QueryField table = exp.GetTable();
            NameScope origin;

            if( table != null && !table.IsWildcard() ) {
                origin = null;
                return origin;
            } else {
                for( NameScope columnRef = scope; columnRef != null; columnRef = columnRef.GetParent() ) {
                    if( columnRef.ResolveReference( exp, false ) ) {
                        origin = columnRef;
                        return origin;
                    }
                }
                origin = null;
                return origin;
            }
        }

        /// <summary>
        /// Returns the query's first apply scope, or null when the command kind is not CrossApply.
        /// </summary>
        NameScope GetApplyScope( SqlText originalQuery ) {
            NameScope origin;

            // An exception stored on the parsed query is thrown here. Both entry points therefore
            // raise it before doing any work.
            if( originalQuery.ffs != null ) {
                throw originalQuery.ffs;
            }

            if( originalQuery.a() != CommandKind.CrossApply ) {
                origin = null;
            } else {
                origin = originalQuery.Z().bs().GetAggregateSpec();
            }
            return origin;
        }

        /// <summary>
        /// True only when GetApplyScope returns a scope, so any stored query exception also escapes
        /// from here.
        /// </summary>
        bool HasCrossApply( SqlText originalQuery ) {
            bool result = this.GetApplyScope( originalQuery ) != null;
            return result;
        }

        // Create all table-valued functions.
        // Returns:
        //    One node for each applied function.
        IOptionSet[] CreateApplies( SqlText originalQuery, int outerColumns, DbConnection2 baseProcessor ) {
            ColumnSource sd = originalQuery.Z();
            NameScope scope = sd.bs().GetAggregateSpec();
            TypedList<IOptionSet> applies = new TypedList<IOptionSet>();

            // Node k in the scope chain reads input column outerColumns + k. This matches the
            // order in which AppendApplyColumns adds the __ca__ columns. Example: with 3 select
            // columns and two functions, the nodes read positions 3 and 4 of the base cursor.
            for( int i = outerColumns; scope != null; i++, scope = scope.GetParent() ) {
                string functionName = TableFunctionHelper.GetFunctionName( scope );
                // Every function must declare at least one output column in its WITH clause.
                if( scope.GetEntries().C() == 0 ) {
                    throw ErrorFactory2.L( "SqlException", "Table-valued function requires '{0}' at least 1 column definition in the WITH clause.", new object[]{ functionName } );
                }

                // The function name is matched with StringUtil.Qn against the supported names in
                // turn. STRING_SPLIT is handled by DelimitedField.
                if( StringUtil.Qn( "JSONTABLE", functionName ) ) {
                    applies.Add( new JsonTableNode( baseProcessor, i, scope ) );
                    continue;
                }
                if( StringUtil.Qn( "XMLTABLE", functionName ) ) {
                    applies.Add( new XmlTableNode( baseProcessor, i, scope ) );
                    continue;
                }
                if( StringUtil.Qn( "CSVTABLE", functionName ) ) {
                    applies.Add( new CsvTableNode( baseProcessor, i, scope ) );
                    continue;
                }
                if( StringUtil.Qn( "DELIMITEDTABLE", functionName ) ) {
                    // DelimitedTableNode returns the current token for any column name, so only
                    // one column definition is allowed.
                    if( scope.GetEntries().C() > 1 ) {
                        throw ErrorFactory2.L( "SqlException", "DELIMITEDTABLE expression only supports a single column definition.", new object[0] );
                    }
                    applies.Add( new DelimitedTableNode( baseProcessor, i, scope ) );
                    continue;
                }
                if( StringUtil.Qn( "STRING_SPLIT", functionName ) ) {
                    applies.Add( new DelimitedField( baseProcessor, i, scope ) );
                    continue;
                }
                // Any other function name ends the whole query with an error.
                throw ErrorFactory2.L( "SqlException", "CROSS APPLY clause is followed by unsupported table-valued function '{0}'.", new object[]{ functionName } );
            }

            IOptionSet[] result = applies.ToArray();
            return result;
        }

        // Build Apply Definition.
        IFieldReader[] BuildAccessors( CrossApplyRewriter.ColumnBinding[] model, IOptionSet[] applies, DbConnection2 baseProcessor ) {
            // Metadata of the base cursor; the ordinals stored by BuildBindings index into this
            // array.
            ColumnMetadata[] indices = baseProcessor.GetColumns();
            IFieldReader[] accessors = new IFieldReader[ model.Length ];

            for( int i = 0; i < accessors.Length; i++ ) {
                ColumnBase column = model[ i ].GetColumn();

                // Unbound columns are checked first, then function columns; the remaining case is
                // a base-cursor column with a valid ordinal.
                if( model[ i ].IsUnbound() ) {
                    accessors[ i ] = new NullColumnAccessor( column );
                } else if( model[ i ].HasSource() ) {
                    NameScope originalColumn = model[ i ].GetSource();
                    // The column definition is looked up in its scope by the column's h() value.
                    // The definition's name and type later drive FunctionColumnAccessor.
                    ColumnDefinition2 argument = originalColumn.FindEntry( column.h() );
                    IOptionSet function = this.FindApply( applies, originalColumn );
                    accessors[ i ] = new FunctionColumnAccessor( i, function, argument, column.n() );
                } else {
                    // The source metadata is taken from the base cursor at the bound ordinal; i is
                    // the column's position in the output.
                    accessors[ i ] = new SourceColumnAccessor( indices[ model[ i ].GetOrdinal() ], i );
                }
            }

            IFieldReader[] result = accessors;
            return result;
        }

        // Retrieve the node that evaluates the given function scope.
        IOptionSet FindApply( IOptionSet[] applies, NameScope columnRef ) {
            // Returns the first node whose Accepts is true for the scope; the nodes shown compare
            // scopes by reference. Returns null when no node matches.
            for( int i = 0; i < applies.Length; i++ ) {
                IOptionSet entry = applies[ i ];
                if( entry.Accepts( columnRef ) ) {
                    IOptionSet result = entry;
                    return result;
                }
            }

            IOptionSet result2 = null;
            return result2;
        }

        // Represents a related column definition.
        sealed class ColumnBinding {
            /// <summary>
            /// A binding has three states. A non-null source means a function column; otherwise an
            /// ordinal of zero or more means a simplified-query column; otherwise it is unbound.
            /// </summary>
            readonly int ordinal;
            readonly NameScope source;
            readonly ColumnBase column;
            public ColumnBinding( ColumnBase column, int pos, NameScope fn ) {
                this.column = column;
                this.ordinal = pos;
                this.source = fn;
            }
            public int GetOrdinal() {
                int result = this.ordinal;
                return result;
            }
            public ColumnBase GetColumn() {
                ColumnBase result = this.column;
                return result;
            }
            public NameScope GetSource() {
                NameScope result = this.source;
                return result;
            }
            public bool HasSource() {
                bool result = this.source != null;
                return result;
            }
            public bool IsUnbound() {
                // An ordinal of -1 alone does not mean unbound, because function bindings also
                // carry -1.
                bool result = this.source == null && this.ordinal < 0;
                return result;
            }
        }
    }
}
