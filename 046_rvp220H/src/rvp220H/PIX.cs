/*
 * Turns a configured URI into tables and then into rows: PCu lists the tables a URI offers, PCZ
 * streams one resource through a parser and pushes each parsed row, PCW gathers the reading
 * options both use, and PCo manages a local output path. PCu and PCZ each build their PCW through
 * PCW.H, so option defaults and schema-ini overrides are resolved in one place. In PCZ the order
 * matters: Init picks the parser and resets counters, P streams the data while cN (per cell) and
 * aM (per row end) build rows, and only then is an empty row pushed and any stored error thrown.
 * Outside aggregation, PCu reports each table as a visible and a hidden pair.
 */
using System;
using System.IO;

namespace rvp220H
{
    /// <summary>
    /// Lists tables for a connection: one aggregated view, or per resource a visible table row plus
    /// a hidden counterpart.
    /// </summary>
    class PCu : ell
    {
    /// <summary>
    /// Reads the options once, then takes one of two paths. With AggregateFiles on, a single VIEW
    /// named AggregatedFiles is reported, carrying the configured URI. Otherwise the URI is
    /// resolved through the item and classified by source: streamed sources give one table, a
    /// single resource gives one named table, and a folder is listed so each listed file becomes a
    /// table. An IOException during classification or listing ends the call quietly, keeping rows
    /// already pushed.
    /// </summary>
    public void Xc ( CWh context ) {
       Stu connection = (Stu)context.jY ( "connection" );
       PCW settings = PCW.H ( context, context.sL (), connection.At () );
       if ( settings.l ) {
          if ( SoS.JB ( context ) ) {
             var row = context.sU ();
             row.cY ( "BaseCatalogName", connection.ht () );
             row.cY ( "BaseSchemaName", connection.hk () );
             row.cY ( "BaseTableName", "AggregatedFiles" );
             row.cY ( "TableName", "AggregatedFiles" );
             row.cY ( "TableType", "VIEW" );
             row.cY ( "other:uri", settings.k );
             context.sk ();
          }
       } else if ( SoS.Jo ( context ) ) {
          // A non-blank TableName input names a single resource; otherwise the name comes from
          // ShP.cN on the URI.
          string tableName = context.jp ( "TableName" );
          var item = context.st ();
          ShP.bW ( context.sL (), item, false );
          SoS.V ( item, connection );
          Iou.A ( context, item, connection );
          string uri = item.jE ( "URI" );
          IoF source = Iog.P ( uri, connection );
          try {
             // PlainFile, Staging and FTP sources are neither listed nor named from the URI; they
             // always produce the fixed name "streamedtable".
             if ( source == IoF.PlainFile || source == IoF.Staging || source == IoF.FTP ) {
                AddTable ( context, uri, "streamedtable", settings );
             } else if ( !IsFolder ( uri, source ) ) {
                string name = "";
                if ( !ShP.wL ( tableName ) ) {
                   name = tableName;
                } else {
                   name = ShP.cN ( uri );
                }
                AddTable ( context, uri, name, settings );
             } else {
                // The parent directory is prefixed to every path reported below, so rows carry the
                // full location rather than one relative to the listing.
                string parentDir = Iou.H ( uri );
                var options = new Iod ( context, item );
                var streamer = Iov.I ().u ( options );
                // IncludeFiles (default "CSV,TXT,TAB") is put on the options before the folder and
                // the listing target are read back from them.
                options.l ( "IncludeFiles", settings.F );
                string folder = options.P ();
                var files = streamer.ivi (
                        new Ion ( options.T (),
                            folder
                        )
                    );
                streamer.Ya ();
                // An empty listing of a name ending in ".gz" still yields one table for that name;
                // any other empty folder yields nothing.
                if ( files.Gs () == 0 ) {
                   if ( folder.EndsWith ( ".gz" ) ) {
                      AddTable ( context, parentDir + folder,  ShP.cN ( folder ), settings );
                   }
                } else {
                   ICM<Ion> enumerator = files.l ();
                   try {
                      while ( enumerator.MoveNext () ) {
                         Ion file = enumerator.Current;
                         // Only entries for which y() is true and that are not archives become
                         // tables; archive entries are skipped here although IsFolder treats
                         // archives as containers.
                         bool isArchive = IsArchive ( file.S () );
                         if ( file.y () && !isArchive ) {
                            string filePath = file.J ();
                            // The name is derived from the full path using the folder's length,
                            // and a single leading "/" or IeZ.K() separator is then dropped, so a
                            // nested file keeps its sub-path, which AddTable then combines with
                            // the PathSeparator setting.
                            string name = ICY.J ( filePath, folder.Length );
                            if ( name.StartsWith ( "/" ) || name.StartsWith ( IeZ.K () ) ) {
                               name = ICY.J ( name, 1 );
                            }
                            AddTable ( context, parentDir + filePath, name, settings );
                         }
                      }
                   } finally {
                      // The enumerator is disposed only when the cast succeeds, and the finally
                      // block runs even if AddTable throws.
                      IDisposable disposable = enumerator as IDisposable;
                      if ( disposable != null ) {
                         disposable.Dispose ();
                      }
                   }
                }
             }
          } catch ( IOException ) {
          }
       }
    }

    /// <summary>
    /// Always returns null.
    /// </summary>
    public String XL () {
       String result = null;
       return result;
    }

    /// <summary>
    /// Builds the visible name by passing the raw name twice through ShP.DR together with
    /// settings.gor (the PathSeparator option, default "_"), first for the IeZ.K() separator and
    /// then for "/". With ExcludeFileExtensions on, the extension is trimmed. Two rows follow, the
    /// visible table and then its hidden twin.
    /// </summary>
    private void AddTable (CWh context, string uri, string name, PCW settings ) {
       string tableName = ShP.DR ( ShP.DR ( name, IeZ.K (), settings.gor ), "/", settings.gor );
       string revisedName = TrimExtension ( tableName, settings.q );
       WriteTableRow ( context, uri, revisedName, false );
       WriteTableRow ( context, uri, GetHiddenTableName ( revisedName ), true );

    }
    /// <summary>
    /// Pushes one TABLE row; schema and catalog come from the connection on the context, and
    /// other:uri records the location to read. Each call ends with context.sk(), so one call means
    /// one pushed row.
    /// </summary>
    private void WriteTableRow (CWh context, string uri, string tableName, bool isHidden ) {
       context.NM ( "BaseTableName", tableName );
       context.NM ( "TableName", tableName );
       var pool = (Stu)context.jY ( "connection" );
       context.NM ( "BaseSchemaName", pool.hk () );
       context.NM ( "BaseCatalogName", pool.ht () );
       context.NM ( "TableType", "TABLE" );
       context.NM ( "IsHidden", ShP.hj ( isHidden ) );
       context.NM ( "other:uri", uri );
       context.sk ();
    }

    /// <summary>
    /// Returns the name unchanged when excludeExtension is false or when ShP.cs throws.
    /// </summary>
    private string TrimExtension ( string tableName, bool excludeExtension ) {
       string revisedTableName = tableName;
       if ( excludeExtension ) {
          try {
             revisedTableName = ShP.cs ( revisedTableName );
          } catch ( Exception ) {
          }
       }


       return revisedTableName;
    }

    /// <summary>
    /// Decides whether a URI is listed as a container. Names ending in ".tar.gz", ".tar", ".zip" or
    /// ".gz" always count, local sources are asked through ShP.hp, and a trailing "/" counts. For
    /// other remote URIs it tests whether the name, first via ShI(value).W() and then from the raw
    /// value, holds no "."; a failing first attempt moves on to the second, and a failing second
    /// attempt gives false.
    /// </summary>
    private bool IsFolder ( string value , IoF source) {
       if ( IsArchive ( value ) || value.EndsWith ( ".gz" ) ) {
          return true;
       } else if ( source == IoF.Local ) {
          return ShP.hp ( value );
       } else if ( value.EndsWith ( "/" ) ) {
          return true;
       }
       try {
          string fileName = new ShI ( value ).W ();
          return ! ShP.cN ( fileName ).Contains ( "." );
       } catch ( Exception ) {

       }
       try {
          return ! ShP.cN ( value ).Contains ( "." );
       }  catch ( Exception ) {
          return false;
       }
    }

    private bool IsArchive (String name) {
       // EndsWith here is case-sensitive, so "DATA.ZIP" does not match, and a plain ".gz" name is
       // not counted as an archive.
       bool isArchive = name.EndsWith ( ".tar.gz" ) || name.EndsWith ( ".tar" ) || name.EndsWith ( ".zip" );
       return isArchive;
    }

    /// <summary>
    /// Gives the hidden twin by flipping the extension: when ShP.cE finds none, ".csv" is appended,
    /// otherwise the extension is removed, so the two names differ.
    /// </summary>
    private string GetHiddenTableName (string value) {
       string result;
       if ( ShP.cE ( value ).Length == 0 ) {
          result = value + ".csv";
       }else {
          result = RemoveExtension ( value );
       }
       return result;
    }

       private string RemoveExtension (string value) {
          // Keeps everything before the extension: the end position is the full length minus the
          // length of ShP.cE(value).
          string result = ICY.F ( value, 0, value.Length - ShP.cE ( value ).Length );
          return result;
       }
    }
    /// <summary>
    /// Holds a local output path that can be extended, deleted or renamed; J and x log their action
    /// to the connection first.
    /// </summary>
    class PCo {
    private string path;
    private readonly string outputMode;
    private readonly Stu connection;

    public PCo ( string path, string outputMode, Stu connection ) {
       this.path = path;
       this.outputMode = outputMode;
       this.connection = connection;
    }

    /// <summary>
    /// Extends the path with a value and prepares its target. It returns false, changing nothing,
    /// when the current path has an extension and does not end with IeZ.K(). After ShP.b combines
    /// the parts, a directory gets a trailing separator if it lacks one, and anything else is
    /// created as an empty file when absent, errors ignored. ShP.cB then runs with SFC failures
    /// ignored, and the result is true.
    /// </summary>
    public bool o (string value) {
       if ( !path.EndsWith ( IeZ.K () ) && ShP.cE ( path ).Length > 0 ) {
          return false;
       }
       path = ShP.b ( path, value, false );
       if ( ShP.hp ( path ) ) {
          // Both separators are checked, so a path ending in either is left alone.
          if ( !path.EndsWith ( "/" ) && !path.EndsWith ( "\\" ) ) {
             path = path + IeZ.K ();
          }
       } else {
          try {
             if ( !File.Exists ( path ) ) {
                var stream = File.Create ( path );
                stream.Close ();
             }
          } catch ( Exception ) {

          }
       }
       try {
          ShP.cB ( path );
       } catch ( SFC ) {

       }
       return true;
    }

    /// <summary>
    /// Removes local output. In FilePerBatch mode it first clears the batch folder built from the
    /// path's parent and the ShP.cs result; any failure there is swallowed and does not stop the
    /// final step. Last, the path itself goes to ShP.ht when ShP.cQ is true and ShP.hp is false.
    /// </summary>
    public void J () {
       connection.S ( eSX.a, "DeleteLocalFile" );
       if ( ShP.yW ( outputMode, "FilePerBatch" ) ) {
          try {
             string fileName = ShP.cs ( path );
             string parentDir = ShP.hc ( path );
             string outputDir = ShP.W ( parentDir, fileName );
             bool isDirectory = ShP.hp ( outputDir );
             if ( isDirectory ) {
                // The flag starts true and is cleared by the first listed entry not ending in
                // ".csv"; only entries ending in ".csv" are passed to ShP.ht.
                bool SHOULD_DELETE_OUTPUT_DIR = true;
                string[] files            = ShP.n ( outputDir, "*" );
                for ( int i = 0; i < files.Length; i++ ) {
                    string item = files[i];
                    if ( item.EndsWith ( ".csv" ) ) {
                        ShP.ht ( ShP.W ( outputDir, item ) );
                    } else {
                        if ( SHOULD_DELETE_OUTPUT_DIR ) {
                            SHOULD_DELETE_OUTPUT_DIR = false;
                        }
                    }
                }

                //do not delete the output directory because of other files or sub directory in it
                if ( SHOULD_DELETE_OUTPUT_DIR && ShP.F ( outputDir, "*" ).Length > 0 ) {
                    SHOULD_DELETE_OUTPUT_DIR = false;
                }

                //if output directory is empty then delete it
                if ( SHOULD_DELETE_OUTPUT_DIR && ShP.cQ ( outputDir ) ) {
                    ShP.hk ( outputDir );
                }
             }
          } catch ( Exception ) {

          }
       }
       if ( ShP.cQ ( path ) && !ShP.hp ( path ) ) {
          ShP.ht ( path );
       }

    }

    /// <summary>
    /// When ShP.cE gives a blank result, ".csv" is appended first, so "batch1" is moved as
    /// "batch1.csv". The current location and a new one in the same parent directory go to IeZ.y,
    /// and the new location becomes the path, so later J and x calls act on it.
    /// </summary>
    public void x (String fileName) {
       connection.S ( eSX.a, "RenameLocalFile" );
       if ( ShP.wL ( ShP.cE ( fileName ) ) ) {
          fileName += ".csv";
       }
       IeZ currentLocation = new IeZ ( path );
       string parentDir = ShP.cR ( path );
       IeZ newLocation = new IeZ ( ShP.W ( parentDir, fileName ) );
       currentLocation.y ( newLocation );
       path = newLocation.I ();
    }
    }

    /// <summary>
    /// Holds the reading options for one item; the fields are public but filled only by the factory
    /// u, since the constructor is private.
    /// </summary>
    class PCW{
    /// <summary>
    /// Encoding built from Charset, or from the schema ini when it supplies one.
    /// </summary>
    public SFF S;
    /// <summary>
    /// Field delimiter decoded by J from FMT, possibly replaced by the schema ini.
    /// </summary>
    public string b;
    public string n;
    /// <summary>
    /// Header flag from HDR, possibly overridden by the schema ini.
    /// </summary>
    public bool O;
    public bool p;
    public string k;
    public string x;
    public int Y;
    public int gok;
    public int j;
    public bool h;
    /// <summary>
    /// Row limit; -1 means no limit.
    /// </summary>
    public int gol;
    public bool N;
    /// <summary>
    /// Schema ini, left null unless its delimiter and layout were adopted.
    /// </summary>
    public PIl P;
    public bool c;
    public string gom;
    public bool s;
    public string m;
    public bool gon;
    public string goo;
    public bool gop;
    public string F;
    public bool U;
    public string V;
    public bool l;
    /// <summary>
    /// Quote character, '\0' when the option is "NONE".
    /// </summary>
    public char Q;
    public char o;
    public bool d;
    public bool E;
    public string R;
    public bool goq;
    public int w;
    public bool q;
    public string gor;
    public bool gos;
    public int got;
    public bool I;
    public string gou;
    public bool gov;
    public bool f;
    public string L;

        private PCW() {
        }

       /// <summary>
       /// Reads the options using the item's own TableName value.
       /// </summary>
       public static PCW H( CWh context, IlW item, eag storage) {
            var settings = u ( context, item, item.jE ( "TableName"), storage );
            return settings;

        }
        /// <summary>
        /// Fills a fresh settings object in three stages: plain options with defaults, the quote
        /// reset and delimiter decoding, then, unless SkipSchemaIni is set, overrides from a schema
        /// ini found through PIl. A blank URI is replaced by baseuri only at the end, so the
        /// schema-ini lookup sees the URI as given, or the Iou.o path when aggregating.
        /// </summary>
        public static PCW u ( CWh context, IlW item, string tableName, eag storage) {
            
            var settings = new PCW ();
            //prepare encoding
            string charset = item.jE ( "Charset" );
            if ( ShP.wL ( charset ) ) {
                charset = "utf-8";
            }
            settings.S = new SFF (charset);
            settings.x = item.jE ( "logFile" );
            settings.k = item.jE ( "URI" );
            settings.p = ShP.yO ( item.jE ( "IncludeEmptyHeaders" ), false );
            settings.N = ShP.yO ( item.jE ( "pushrowsnext" ), false );
            settings.O = ShP.yO ( item.jE ( "HDR" ), false );
            settings.c = ShP.yO ( item.jE ( "userownumbers" ), false );
            settings.gok = ShP.yR ( item.jE ( "rowScanDepth" ), 1000 );
            settings.Y = ShP.yR ( item.jE ( "verbosity" ), 3 );
            settings.gol = ShP.yR ( item.jE ( "limit" ), -1 );
            settings.j = ShP.yR ( item.jE ( "skipTop" ), 0 );
            settings.h = ShP.yO ( item.jE ( "skipHeaderComments" ), false );
            settings.gom = ShP.yP ( item.jE ( "secondarypath" ), null );
            settings.gop = ShP.yO ( item.jE ( "IncludeSubDirectories" ), false );
            settings.w = ShP.yR ( item.jE ( "DirectoryRetrievalDepth" ), -1 );
            settings.s = ShP.yO ( item.jE ( "ColumnsFromRSD" ), false );
            settings.m = ShP.yP ( item.jE ( "Method" ), "GET" );
            settings.goo = ShP.yP ( item.jE ( "Data" ), "" );
            settings.F = ShP.yP ( item.jE ( "IncludeFiles" ), "CSV,TXT,TAB" );
            settings.q = ShP.yO ( item.jE ( "ExcludeFileExtensions" ), false );
            settings.V = ShP.yP ( item.jE ( "MetadataDiscoveryURI" ), "" );
            settings.l = ShP.yO ( item.jE ( "AggregateFiles" ), false );
            settings.U = ShP.yO ( item.jE ( "IncludeResourceColumns" ), false );
            // Each quote setting keeps only the first character of the option text.
            settings.Q = ShP.yP ( item.jE ( "QuoteCharacter" ), "\"" )[0];
            settings.o = ShP.yP ( item.jE ( "QuoteEscapeCharacter" ), "\0" )[0];
            settings.d = ShP.yO ( item.jE ( "PushEmptyValuesAsNull" ), false );
            settings.E = ShP.yO ( item.jE ( "PushNullTextAsNull" ), false );
            settings.R = ShP.yP ( item.jE ( "NullValues" ), "" );
            settings.goq = ShP.yO ( item.jE ( "IgnoreBlankRows" ), false );
            settings.gos = ShP.yO ( item.jE ( "IgnoreIncompleteRows" ), false );
            settings.gor = ShP.yP ( item.jE ( "PathSeparator" ), "_" );
            settings.got = ShP.yR ( item.jE ( "MaxCellLength" ), -1 );
            settings.I = ShP.yO ( item.jE ( "TrimSpaces" ), false );
            settings.gou = ShP.yP ( item.jE ( "BatchNamingConvention" ), "Timestamp_BatchNumber" );
            settings.gov = ShP.yO ( item.jE ( "CreateBatchFolder" ), true );
            settings.f = ShP.yO ( item.jE ( "UseSimpleColumnNames" ), true );
            settings.L = item.jE ( "ResourceColumnName" );
            //reset
            if ( ShP.yW ( ShP.yP ( item.jE ( "QuoteCharacter" ), "\"" ), "NONE" ) ) {
                // For "NONE" the earlier line stored 'N', so the quote character is reset here.
                settings.Q = '\0';
            }

            settings.b = J ( item.jE ( "FMT" ) );
            settings.n = A ( item.jE ( "RowDelimiter" ) );

            //schema ini integration, overrides previous settings
            bool skipSchemaIni = ShP.yO ( item.jE ( "SkipSchemaIni" ), false );
            if ( !skipSchemaIni ) {

                string schemaIniLocation = item.jE ( "schemaIniLocation" );
                string path = settings.k;
                var pool = (Stu)context.jY ( "connection" );
                if ( settings.l ) {
                    path = Iou.o ( pool, item );
                }

                var schemaIni = new PIl ( path, schemaIniLocation,   tableName,  storage, pool, settings.l, settings.F );

                // The delimiter, the gon flag and the PIl itself are adopted only when both F and
                // P succeed; otherwise P stays null, which later makes PCZ build its columns
                // another way.
                if ( schemaIni.F ( context, item ) && schemaIni.P () ) {
                    settings.b = schemaIni.V ();
                    settings.gon = schemaIni.r ();
                    settings.P = schemaIni;
                }

                // A W() result of -1 leaves rowScanDepth as read (default 1000); the header and
                // charset overrides apply only when b() and D() are true.
                if ( schemaIni.W () != -1 ) {
                    settings.gok = schemaIni.W ();
                }

                if ( schemaIni.b () ) {
                    settings.O = schemaIni.o ();
                }

                if ( schemaIni.D () ) {
                    settings.S = new SFF (schemaIni.C() );
                }

            }

            if ( ShP.wL ( settings.k ) ) {
                settings.k = item.jE ( "baseuri" );
            }

            var result = settings;
            return result;

        }

        /// <summary>
        /// Returns null when gon is off; otherwise one size per schema-ini column from its
        /// columnsize value, with 0 as the default given to ShP.yR.
        /// </summary>
        public int[] C () {
            if ( !gon ) {
                return null;
            }
            var columns = P.l ();
            int[] sizes = new int[ columns.Gs () ];
            for (int i = 0; i < columns.Gs (); i++ ) {
                sizes[i] = ShP.yR ( columns.GL ( i).jE ( "columnsize" ), 0 );
            }

            return sizes;

        }

        /// <summary>
        /// Maps FMT to a delimiter string, "," when blank. CSVDelimited, TabDelimited and
        /// FixedLength are compared through ShP.yW, and FixedLength yields the text "FixedLength"
        /// rather than a character. The delimiter(...) and delimited(...) forms are matched
        /// regardless of case and give the text between the first "(" and the final ")". A "0x"
        /// prefix goes to ShP.hf; anything else is returned as written.
        /// </summary>
        public static string J (string format) {
            string result = ",";

            if ( !ShP.wL ( format ) ) {
                string lower                      = format.ToLower ();
                if ( ShP.yW ( format, "CSVDelimited" ) ) {
                    result = ",";
                } else if ( ShP.yW ( format, "TabDelimited" ) ) {
                    result = "\t";
                } else if ( ShP.yW ( format, "FixedLength" ) ) {
                    result = "FixedLength";
                }else if ( ( lower.StartsWith ( "delimiter(" ) || lower.StartsWith ( "delimited(" ) ) && lower.EndsWith ( ")" ) ) {
                    int lIdx = ( format.IndexOf ( "(" ) + 1 );
                    int rIdx = ( format.Length - 1 );
                    // Example: in "Delimited(|)" the "(" is at 9, so lIdx is 10, rIdx is 11 and
                    // the call below gets 10 and 11; for "Delimited()" both are 10 and the format
                    // is rejected with code "300".
                    if ( (lIdx - rIdx) == 0 ) {
                        throw new SFC ( "300", "Please pass the delimiter between the parenthesis. For eg. Delimited(|) or delimiter(|)." );
                    }
                    result = ICY.F ( format, format.IndexOf ( "(" ) + 1, format.Length - 1 );
                } else if ( format.StartsWith ( "0x" ) ) {
                    result = ShP.hf ( format );
                }else {
                    result = format ?? "";
                }
            }

            return result;

        }



        /// <summary>
        /// Decodes a row delimiter only when it starts with "0x"; null, blank and other values pass
        /// through unchanged.
        /// </summary>
        public static string A (string delimiter) {
            string result = delimiter;
            if ( !ShP.wL ( delimiter ) && delimiter.StartsWith ( "0x" ) ) {
                result = ShP.hf ( delimiter );
            }


            return result;

        }
    }


    /// <summary>
    /// Reads one resource and pushes its rows. Cells arrive at cN and row ends at aM, which decides
    /// per row whether it is skipped, taken as a header, counted against the limit or pushed. The
    /// column layout is fixed on the first row by ProcessHeader, from a schema ini, from the header
    /// row, or from colname inputs and defaults. Errors raised during row handling are kept in M
    /// rather than thrown, so streaming finishes first.
    /// </summary>
    class PCZ : ell , ShF, SFu,eXK {
    protected internal CWh w;
    protected internal Stu s;
    protected internal SjS gow;
    /// <summary>
    /// Set true once streaming stops at the limit or finishes.
    /// </summary>
    protected internal bool U;
    /// <summary>
    /// Last error caught while handling rows; Oj throws it after streaming.
    /// </summary>
    protected internal Exception M;
    protected internal PCW G;
    private ICl row;
    private ICb columns;
    private bool isFirstRow;
    private bool[] numericColumns;
    private bool rowHasData;
    private Ita streamer;

    /// <summary>
    /// Keeps the context and its connection, then passes itself to evZ and runs its Oj. SFC errors
    /// pass through unchanged; any other exception is wrapped in an SFC with code "500".
    /// </summary>
    public void Xc(CWh f){
        w = f;
        s = (Stu)w.jY ( "connection" );
        try {
            new evZ ( s, this ).Oj ();
        } catch ( SFC ) {
            throw;
        } catch ( Exception ex ) {
            throw new SFC ( "500", ShP.YR ( ex ) );
        }
    }

    /// <summary>
    /// Init must build settings, parser and counters before P streams; PushEmptyRow needs the
    /// columns set up during streaming; a stored error is thrown with code "300" only after all
    /// that, so rows already pushed stay pushed.
    /// </summary>
    public void Oj () {
        Init ();
        P ();
        PushEmptyRow ();
        if ( M != null ) {
            throw new SFC ( "300",  ShP.YR ( M ) );
        }
    }

    public eKe<IlW> Os () {
        eKe<IlW> result = null;
        return result;
    }

    /// <summary>
    /// The parser gow is passed to options.C before the streamer is created from those options; Ya
    /// runs even if streaming throws, and b then finishes the parser.
    /// </summary>
    protected internal void P () {
        Iod options = new Iod ( w, w.sL() );
        options.C ( gow);
        streamer = Iov.I ().u ( options );
        Ion target = new Ion ( options.T (), options.P () );
        try {
            streamer.ivv (target);
        } finally {
            streamer.Ya ();
        }
        b ();
    }

    /// <summary>
    /// Any exception from the parser's pQ is swallowed and U is set true either way; D ends the
    /// same way.
    /// </summary>
    protected internal virtual void b () {
        if (gow != null ) {
            try {
                gow.pQ();
            } catch (Exception) {

            }
        }
        U = true;
    }

    /// <summary>
    /// Called per cell. A value is null when it is empty under PushEmptyValuesAsNull, equals "null"
    /// under ShP.yW with PushNullTextAsNull, or otherwise matches the NullValues option as checked
    /// through ShP.uv and ShP.yt with ",".
    /// </summary>
    public void cN (String value) {
        cellCount++;
        rowHasData = true;
        bool isNull;
        if ( ( G.d && value.Length == 0 ) || ( G.E && ShP.yW ( value, "null" ) ) ) {
            isNull = true;
        } else {
            isNull = !ShP.wL ( G.R ) && ShP.yt ( ShP.uv(G.R, ","), value );
        }
        // First-row cells are appended as they come, since that row may be a header: with HDR on,
        // header text is kept even when it reads as null.
        if ( isFirstRow ) {
            if ( !G.O && isNull ) {
                value = null;
            }
            row.Add ( value );
        } else {
            if ( isNull ) {
                value = null;
            }
            // Later cells fill existing slots by position; cells beyond the row's length are
            // dropped, and numeric columns are cleaned first.
            if ( cellIndex < row.l () ) {
                row.m ( CleanNumber(value), cellIndex );
                cellIndex++;
            }
        }
    }


    /// <summary>
    /// Called at each row end. In order: the completeness test, the blank-row skip, the hard stop
    /// once the limit plus skipTop is passed, the skipTop discard, header handling, and finally the
    /// push. A fresh row sized to the column count follows each handled data row.
    /// </summary>
    public void aM () {
        // A row is incomplete only when HDR and IgnoreIncompleteRows are both on and its cell
        // count differs from the header's; incomplete rows are counted but not pushed.
        bool isComplete = !G.O || !G.gos || cellCount == headerCount;
        cellCount = 0;
        // Only a row with no cell calls at all counts as blank; cells with empty text still set
        // rowHasData.
        if ( G.goq && !rowHasData ) {
            return;
        }
        rowHasData = false;
        cellIndex = 0;
        linesRead++;
        // Example with limit 10 and skipTop 0: rows 1 to 10 are pushed, row 11 raises rowsRead to
        // 11 and is dropped below, and row 12 hits this check and stops the streamer.
        if ( G.gol != -1 && rowsRead > G.gol + G.j ) {
            U = true;
            streamer.ivE ();
        } else if ( G.j != 0 && linesRead <= G.j ) {
            // skipTop lines are cleared before any header is looked for, so the header is the
            // first line after them.
            row.Clear ();
        } else {
            try {
                if ( ProcessHeader () ) {
                    return;
                }
            } catch ( SFC e ) {
                // Only the most recent error is kept in M.
                M = e;
                return;
            }
            if ( !skipNextRow ) {
                rowsRead++;
            }
            // This second limit check stops pushing exactly at the limit, while the earlier check
            // only halts streaming; a header row consumed by skipNextRow is not counted.
            if ( skipNextRow || ( G.gol != -1 && rowsRead > G.gol ) ) {
                skipNextRow = false;
                row = new ICl ( columns.e() );
                row.J ( columns.e() );
                return;
            }
            // rowsPushed rises even when an incomplete row is not pushed, so RowNumber values can
            // have gaps.
            rowsPushed++;
            try {
                if ( isComplete ) {
                    PushRow ();
                }
            } catch ( Exception e ) {
                M = e;
            }
            
            row = new ICl ( columns.e() );
            row.J ( columns.e() );
        }


    }

    public string XL () {
        string result = null;
        return result;
    }


    public virtual void D () {
        b ();
    }
    /// <summary>
    /// Passes each chunk to gow.Lc, then logs it.
    /// </summary>
    public void LY (char[] datablob, int startPos, int ContentLen) {
        gow.Lc(datablob, startPos, ContentLen);

        LogBuffer(datablob, startPos, ContentLen);
    }

    /// <summary>
    /// With gon on, column sizes are built as in PCW.C and handed to Shd; otherwise Shv gets the
    /// delimiter, trim flag and row delimiter, then the quote, escape, header-comment and
    /// max-cell-length settings. The colname and datatype inputs are read by index, and "decimal"
    /// marks a column numeric.
    /// </summary>
    private void Init () {
        G = PCW.H ( w, w.sL(), s.At () );
        if (G.gon ) {
            var schemaColumns = G.P.l ();
            int[] sizes = new int[schemaColumns.Gs () ];
            int i;
            for ( i = 0; i < schemaColumns.Gs (); i++ ) {
                sizes[i] = ShP.yR ( schemaColumns.GL ( i).jE ( "columnsize" ), 0 );
            }
            gow = new Shd ( this, sizes, G.I );
        } else {
            var parser = new Shv ( this, G.b, G.I, G.n );
            parser.u ( G.Q );
            parser.b ( G.o );
            parser.y ( G.h );
            parser.e (G.got);
            gow = parser;
        }

        loggedBytes = 0;
        columns = new ICb ();
        row = new ICl ();
        isFirstRow = true;
        rowHasData = false;
        int columnCount = w.jk ( "colname" );
        columnNames = new String[columnCount];
        numericColumns = new bool[columnCount];
        for ( int i = 0; i < columnCount;
              i++ ) {
            columnNames[i] = w.NO ( "colname", i );
            string datatype = w.NO ( "datatype", i );
            if ( !ShP.wL ( datatype ) && ShP.yW ( datatype, "decimal" ) ) {
                numericColumns[i] = true;
            }
        }
    }

    /// <summary>
    /// Pushes one row of empty strings, one per column, only when no data row was counted, some
    /// column is known and pushempty is true. Columns exist only after a first row reached
    /// ProcessHeader, so a resource with no rows pushes nothing.
    /// </summary>
    private void PushEmptyRow () {
        if ( rowsRead == 0 && columns.e () > 0 && ShP.yO ( w.jp ( "pushempty" ), false ) ) {
            w.sU ().jZ ( true );
            ICS<string> emptyValues = new ICS<string> ();
            emptyValues.e ( columns.e () );
            for ( int i = 0; i < columns.e (); i++ ) {
                emptyValues.Add ( "" );
            }
            w.sU ().sv ( columns );
            w.sU ().si ( emptyValues );
            w.sk ();
        }
    }

    /// <summary>
    /// Takes names and order from the schema ini; numeric flags grow when it has more columns than
    /// the colname inputs, and currency or decimal types mark a column numeric. The result is true
    /// in every case.
    /// </summary>
    private bool LoadSchemaColumns () {
        var schemaColumns = G.P.l ();
        int index = 0;
        IlW column;
        IlW[] items = schemaColumns.T ();
        if ( numericColumns.Length < items.Length ) {
            Array.Resize ( ref numericColumns, items.Length );
        }
        for ( int i = 0; i < items.Length; i++ ) {
            column = items[i];
            if ( ShP.yW ( column.jE ( "DataTypeName" ), "currency" ) || ShP.yW ( column.jE ( "DataTypeName" ), "decimal" ) ) {
                numericColumns[index] = true;
            }
            columns.l ( column.jE ( "ColumnName" ), index++ );
        }
        if ( G.O ) {
            AddSpecialColumns(true );
            return true;
        }


        return true;
    }

    /// <summary>
    /// rows@next is appended at the end only once, because ContainsKey guards it.
    /// </summary>
    private void AddSpecialColumns (bool resetRow ) {
        if ( G.N && !columns.ContainsKey ( "rows@next" ) ) {
            rowsNextIndex = columns.e ();
            columns.l ( "rows@next", rowsNextIndex );
        }
        if ( resetRow ) {
            row = new ICl ( columns.e () );
            row.J ( columns.e () );
        }
    }

    /// <summary>
    /// Makes header names unique, ignoring case, by adding a counter. With numbered names on,
    /// headers "Id", "id", "" become "Id", "id1" and "Col2". Without numbered names a blank header
    /// stays blank and is not deduplicated, since the loop stops on blank text.
    /// </summary>
    private void NormalizeHeaders ( ICl headers,  bool useNumberedNames) {
        Cdl<string, string> dic = new Cdl<string, string> ();
        int i;
        for ( i = 0; i < headers.l() ; i++ ) {
            string baseName = "";
            if ( useNumberedNames ) {
                baseName = "Col" + i;
            }
            if ( !ShP.wL ((string)headers.I ( i) ) ) {
                baseName = (string)headers.I ( i);
            }
            string text                       = baseName;
            int j                             = 0;
            while ( !ShP.wL ( text ) && dic.ContainsKey ( text.ToLower () ) ) {
                j++;
                text = baseName + j;
            }
            // Names are stored and looked up lowercased, so duplicates differing only in case
            // are renamed too.
            dic.pZ ( text.ToLower (), "" );
            headers.S ( i, text );
        }
    }

    /// <summary>
    /// Runs only for the first row that reaches it; true means that row is consumed as a header and
    /// not pushed. The schema-ini path consumes it when HDR is on or G.P.o() is true, the header
    /// path always does, and the last path returns false, so the first row is pushed as data unless
    /// skipNextRow was set.
    /// </summary>
    private bool ProcessHeader () {
        if ( !isFirstRow ) {
            return false;
        }
        isFirstRow = false;
        if ( G.P != null && G.P.l ().Gs () > 0 ) {
            if ( LoadSchemaColumns () ) {
                AddSpecialColumns(false);
                return G.O || G.P.o ();
            }
        }else if ( G.O && !G.s ) {
            // headerCount is fixed from the raw header, which the completeness test in aM compares
            // against.
            headerCount = row.l ();
            //use the header info from the file if using _schema.ini else go with dynamic headers;
            NormalizeHeaders( row, G.p);
            for ( int i = 0; i < row.l () ; i++ ) {
                // With UseSimpleColumnNames on (the default) each name goes through ShP.wN before
                // being mapped to its position.
                string columnName               = G.f ? ShP.wN ( (string)row.I ( i ) ) : (string)row.I ( i );
                columns.l ( columnName, i );
            }
            // Resource and row-number columns get positions past the last file column.
            if ( G.U ) {
                resourceColumnIndex = columns.e ();
                columns.l ( G.L, resourceColumnIndex );
            }
            if ( G.c ) {
                rowNumberIndex = columns.e ();
                columns.l ( "RowNumber", rowNumberIndex );
            }
            AddSpecialColumns(true);
            return true;
        } else {
            if ( G.O ) {
                // With HDR on but columns taken from the RSD, the header line is still in the
                // data, so aM drops it through skipNextRow.
                skipNextRow = true;
            }
            var tableInfo = new eld ();
            if ( G.s ) {
                var connection = (Stu)w.jY ( "connection" );
                var query   = (etC)w.jY ( "query" );
                // Column metadata for the query's table comes from the connection, so each name
                // can be mapped to its internal name.
                tableInfo = connection.o ( null, null, query.D ().n () );
            }

            // Names come from the colname inputs; when there are none, defaults Col0, Col1 and so
            // on match the first row's cell count.
            var names = ShP.YY ( columnNames );
            var defaultNames = new eKe<string> ();
            for ( int i = 0; i < row.l () ; i++ ) {
                defaultNames.Add ( "Col" + i );
            }
            if ( names.Gs () == 0 ) {
                names = defaultNames;
            }

            for ( int i = 0; i < names.Gs () ; i++ ) {
                string columnName = names.GL ( i );
                int index = i;
                if ( G.s ) {
                    string internalColumnName = tableInfo.n ( columnName ) != null ? tableInfo.n ( columnName ).BL ( "other:internalname" ) : "";
                    if ( !ShP.wL ( internalColumnName ) ) {
                        // An internal name is looked up in the header row when HDR is on, else
                        // among the defaults; without HDR, internal name "Col3" maps the column to
                        // position 3.
                        index = G.O ? row.IndexOf ( internalColumnName ) : defaultNames.IndexOf ( internalColumnName );
                    }
                }
                columns.l ( columnName, index );

                //special column
                if ( G.c && ShP.yW ( columnName,  "RowNumber") ) {
                    // A RowNumber column here reuses its mapped position, so PushRow later
                    // overwrites that cell with the push count.
                    rowNumberIndex = index;
                }
            }
            if ( G.U ) {
                resourceColumnIndex = columns.e ();
                columns.l ( G.L, resourceColumnIndex );
            }

            AddSpecialColumns(false);
            return false;
        }
        AddSpecialColumns(true);
        return true;
    }

    /// <summary>
    /// Special values are written last, widening the row with J when columns outnumber its slots:
    /// rows@next gets rowsRead, the resource column gets the URI, and RowNumber gets rowsPushed.
    /// Since aM raises rowsPushed before this call, the first pushed row is numbered 1.
    /// </summary>
    private void PushRow () {
        var target = w.sU ();
        target.jj ( null );
        target.jZ ( true );
        target.sv ( columns );
        if ( G.N ) {
            if ( columns.e () > row.l () ) {
                row.J ( columns.e () );
            }
            row[rowsNextIndex] = ShP.hs ( rowsRead );
        }
        if ( G.U && resourceColumnIndex != -1 ) {
            if ( columns.e () > row.l () ) {
                row.J ( columns.e () );
            }
            row[resourceColumnIndex] = G.k;
        }
        if ( G.c && rowNumberIndex != -1 ) {
            if ( columns.e () > row.l () ) {
                row.J ( columns.e () );
            }
            row[rowNumberIndex] = ShP.hs ( rowsPushed );
        }
        target.si ( row );
        w.sk ();
        
    }

    /// <summary>
    /// Only numeric columns change, through ShP.DT with the pattern "[^\d-.,]+" and an empty
    /// replacement; null stays null. The position used is cellIndex before cN advances it.
    /// </summary>
    private string CleanNumber (String value) {
        if ( value != null ) {
            if ( cellIndex < numericColumns.Length && numericColumns[cellIndex] ) {
                value = ShP.DT ( value, "[^\\d-.,]+", "" );
            }
        }
        return value;
    }

    /// <summary>
    /// Writes only when a logFile is configured, at level 3, each message on a new line.
    /// </summary>
    private void Log (String message) {
        if ( !ShP.wL ( G.x ) ) {
            SMo.J ( G.x).r ( 3, "\r\n" + message );
        }
    }

    /// <summary>
    /// Logging needs verbosity 3 or more and stops once loggedBytes reaches 2097152. The count adds
    /// the whole buffer length, not contentLen, so it can rise faster than the text logged.
    /// </summary>
    private void LogBuffer (char[] datablob, int startPos, int contentLen ) {
        if ( loggedBytes < 2097152 && G.Y >= 3 ) {
            Log ( "Current buffer data:" );
            Log ( new String ( datablob, startPos, contentLen ) );
            loggedBytes += datablob.Length;
        }
    }

        private int loggedBytes;
        private int cellIndex;
        private int rowsRead;
        private int rowsPushed;
        private int linesRead;
        private string[] columnNames;
        private int rowsNextIndex;
        private int rowNumberIndex;
        private bool skipNextRow;
        private int resourceColumnIndex;
        private int headerCount;
        private int cellCount;
        /// <summary>
        /// The -1 indices mark a special column as absent, and headerCount stays -1 until a header
        /// is read.
        /// </summary>
        public PCZ (){
            loggedBytes = 0;
            rowsNextIndex = -1;
            rowNumberIndex = -1;
            skipNextRow = false;
            resourceColumnIndex = -1;
            headerCount = -1;
            cellCount = 0;
            cellIndex = 0;
            rowsRead = 0;
            rowsPushed = 0;
            linesRead = 0;
            columnNames = null;
        }
    }
}
