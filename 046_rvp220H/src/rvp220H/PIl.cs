/*
 * Finds and reads the schema.ini that describes a text table. The constructor works out the
 * table's file name and where its schema lives; F(handler, connParms) then checks that a schema
 * exists there, either by testing for the file or by inferring one into a temporary file, and
 * passes the outcome to connection.kp under "SCHEMA:" plus that location. P() loads the schema
 * once per cache entry, reads the global "schema.ini" section and then the table's own section
 * into format, charset, header and column settings, and parses each ColN entry with the static F.
 * P() throws unless such a cache entry exists, so F(handler, connParms) must come first, and the
 * accessors reflect the settings that P() has read.
 */
using System;
using EvdeFenBasic;

namespace rvp220H
{
    internal class PIl
    {
        /// <summary>
        /// Source of the schema cache entries, read with Mt and stored with kp under "SCHEMA:" plus
        /// schemaURL.
        /// </summary>
        private readonly eag connection;
        /// <summary>
        /// Table file name; in P() an empty ShP.cE result for it means a section has to be searched
        /// for, and otherwise it is the section name itself.
        /// </summary>
        private string filePath;
        private Shb schemaIni;

        /// <summary>
        /// Section whose settings apply to the table; it stays null when no section name matched.
        /// </summary>
        private string usedSection;

        /// <summary>
        /// Format text, turned in P() into _delimiter or _fixedWidth; the initial value gives a
        /// comma delimiter.
        /// </summary>
        private string _textFormat = "delimited(,)";
        private int _maxScanRows = -1;
        private string _charset = "UTF-8";
        private string _delimiter = ",";
        private bool _fixedWidth = false;

        /// <summary>
        /// Stays empty for URI types other than local file, local folder and UNC path, which makes
        /// F(handler, connParms) return false.
        /// </summary>
        private string schemaURL = "";
        private readonly eKe<IlW> columnAttributes;
        /// <summary>
        /// Comma-separated extension list that section names must pass when the table names a
        /// folder.
        /// </summary>
        private readonly string filterString;
        private readonly Stu contextAccessObject;
        private readonly bool isCombinedTable;  // Use to combined all files of database into one table
        /// <summary>
        /// Parsed ColNameHeader value, from the table section or else from the global one.
        /// </summary>
        private bool _headerGenerated = false;
        /// <summary>
        /// True when ColNameHeader is present in either the global or the table section.
        /// </summary>
        private bool _headerIncludesCountHeader = false;
        private bool _formatSpecified = false;
        private bool _isUtfDbmsHeaderPresent = false;
        private bool _inferSchema = false;
        /// <summary>
        /// Temporary file that receives an inferred schema; it is also stored in the cache entry.
        /// </summary>
        private IeZ _tempSchemaFile = null;

        /// <summary>
        /// A non-null tableStr is used as the file name as it is. A non-empty uriString decides the
        /// schema location; otherwise filePath does.
        /// </summary>
        public PIl(String filePath, String uriString, String tableStr, eag connection,
                   Stu cao, bool isCombinedTable, String filter_in)
        {
            this.contextAccessObject = cao;
            this.isCombinedTable = isCombinedTable;
            filterString = ShP.yP(filter_in, "CSV,TXT,TAB");

            if (tableStr != null)
            {
                this.filePath = tableStr;
            }
            else
            {
                try
                {
                    this.filePath = ShP.cN(filePath);
                }
                catch (System.IO.IOException)
                {
                    // The start index handed to ICY.J is one past the last '/' when the path
                    // contains one, else one past the last '\', which is 0 when there is neither;
                    // for C:\data\a.csv it is 8.
                    this.filePath = ICY.J(
                        filePath, (filePath.Contains("/") ? filePath.LastIndexOf("/") : filePath.LastIndexOf("\\")) + 1);
                }
            }

            columnAttributes   = new eKe<IlW>();
            this.connection = connection;
            // Only these three URI types get a schema location; the type comes from uriString, or
            // from filePath when the URI is empty.
            IoF uriType = Iog.P(ShP.yP(uriString, filePath), null);
            if (uriType == IoF.LocalFile || uriType == IoF.LocalFolder || uriType == IoF.UncPath)
            {
                _inferSchema = (uriType != IoF.Resource);
                if (!ShP.wL(uriString))
                {
                    // When ShP.cE gives a non-empty result for the URI, the URI itself is used as
                    // the schema location; otherwise schema.ini is appended to it.
                    if (!ShP.wL(ShP.cE(uriString)))
                    {
                        schemaURL = uriString;
                    }
                    else
                    {
                        if (_inferSchema)
                        {
                            // A '/' is added first when missing, so C:/data becomes
                            // C:/data/schema.ini.
                            if (!uriString.EndsWith("/"))
                            {
                                uriString += "/";
                            }
                            schemaURL = uriString + "schema.ini";
                        }
                        else
                        {
                            schemaURL = ShP.W(uriString, "schema.ini");
                        }
                    }
                }
                else
                {
                    if (_inferSchema)
                    {
	                    // A filePath ending in '/' is a folder and schema.ini is appended
	                    // directly; otherwise the folder part from Iou.H and a name part built
	                    // from the rest are joined, with a '/' added before schema.ini.
	                    if (filePath.EndsWith("/"))
                        {
                            schemaURL = filePath + "schema.ini";
                        } else {
                            string filePath_minusFileName = Iou.H( filePath );
                            string filePath_minusFilenameOnlyFileName = (filePath_minusFileName.Length <= filePath.Length ? ICY.J(filePath, filePath_minusFileName.Length) : "");    // get the filename only (assuming the path separator is still in there)
                            string uriString_minusJustFileName = filePath_minusFileName + ShP.DR(ShP.yP(ShP.hc(filePath_minusFilenameOnlyFileName), ""), IeZ.K(),  "/");
                            if ( uriString_minusJustFileName.EndsWith("/") == false )
                            {
                                uriString_minusJustFileName = uriString_minusJustFileName + "/";
                            }
                            schemaURL = uriString_minusJustFileName + "schema.ini";
                        }
                    }
                    else
                    {
                        String dir = ShP.hp(filePath) ? filePath : ShP.hc(filePath);
                        schemaURL = ShP.W(dir, "schema.ini");
                    }
                }
            }
        }

        /// <summary>
        /// Parses one schema entry: name is ColN with N starting at 1, and schemaStr holds the
        /// column name, optional type and then property name and value pairs, all separated by
        /// spaces. Example: Col2 with "First Name" Char Width 20 gives Ordinal 1, ColumnName First
        /// Name, DataTypeName Char and a width of 20. A name not starting with col in any letter
        /// case is rejected.
        /// </summary>
        public static IlW F(Stu mao, String name, String schemaStr)
        {
            if (!name.ToLower().StartsWith("col"))
            {
                throw new SFC("300", "Cannot parse attribute." );
            }

            // Extract the index of this column, will be colIdx - 1 since they start from 1
            // e.g. col1, col2, col3, etc
            int colIdx = -1;
            try
            {
                colIdx = int.Parse( ICY.J( name, 3) );
                colIdx--;
            }
            catch (Exception)
            {
            }
            // Col0 also ends at -1 after the decrement and is rejected, as is any suffix that
            // int.Parse refuses.
            if (colIdx == -1)
            {
                throw new SFC("300", "Column index should start from 1 and be a valid integer.");
            }

            ICu columnName = new ICu();
            ICu dataType   = new ICu();
            int descIdx    = 0;
            ICu desc            = new ICu();
            ICu descValue      = new ICu();
            ICb properties = new ICb();
            int proceedIndicator = 0;
            bool inString      = false;
            bool inEscapeSeq    = false;
            bool end     = false;

            // The trailing space makes the space case store the final property pair; without it a
            // value at the end of the string would be dropped.
            if (!schemaStr.EndsWith(" "))
            {
                schemaStr += " ";
            }

            foreach (char c in schemaStr.ToCharArray())
            {
                switch (c)
                {
                    // proceedIndicator counts the separating spaces: 0 fills the column name, 1
                    // the data type, and 2 or more the property tokens. From then on each space
                    // flips descIdx between property name and value and stores a pair once both
                    // parts are filled.
                    case ' ':
                        {
                            if (proceedIndicator >= 2)
                            {
                                descIdx = (descIdx == 0) ? 1 : 0; // Toggle between column desc and property desc.

                                if (desc.A() > 0 && descValue.A() > 0)
                                {
                                    properties.l(desc.ToString().ToLower(),
                                                        descValue.ToString() );

                                    desc.sO(0);
                                    descValue.sO(0);
                                }
                            }

                            // Skip the whitespace unless inside a quoted column name (or right after its closing quote)
                            if (!inString || (proceedIndicator != 0 && !end))
                            {
                                proceedIndicator++;
                                break;
                            }

                            // The space right after a closing quote is consumed here without
                            // moving on, because the quote itself already advanced
                            // proceedIndicator to the data type.
                            end = false;
                            if (proceedIndicator == 0)
                            {
                                ASSIGN_ATTRIBUTE(  columnName, dataType, desc, descValue,
                                                                  proceedIndicator, end, c, descIdx);
                            }
                            break;
                        }

                    // The backslash is never stored; it only sets inEscapeSeq, which stops the
                    // next '"' from opening a quoted name, and only a character from the default
                    // case clears it.
                    case '\\':
                        {
                            if (!inEscapeSeq)
                            {
                                inEscapeSeq = true;
                            }
                            break;
                        }

                    case '"':
                        {
                            // A '"' opens a quoted name only as the very first character of the
                            // name.
                            if (!inEscapeSeq && (proceedIndicator == 0 && columnName.A() == 0) )
                            {
                                inString = true;
                                break;
                            }

                            // Inside a quoted name a '"' closes it and moves on to the data type;
                            // end then makes ASSIGN_ATTRIBUTE throw if another character follows
                            // directly instead of a space.
                            if ( inString && proceedIndicator == 0)
                            {
                                end = true;
                                proceedIndicator++;
                            }
                            else
                            {
                                ASSIGN_ATTRIBUTE(  columnName, dataType,
                                                                  desc, descValue, proceedIndicator, end, c, descIdx);
                            }
                            break;
                        }

                    default:
                        {
                            inEscapeSeq = false;
                            ASSIGN_ATTRIBUTE(  columnName, dataType, desc,
                                                              descValue, proceedIndicator, end, c, descIdx);
                            break;
                        }
                }
            }

            // An entry without a type becomes Char, and Currency is stored as decimal.
            if (dataType.A() == 0)
            {
                dataType.sw("Char");
            }

            if (ShP.yW(dataType.ToString(), "Currency"))
            {
                dataType = new ICu("decimal");
            }

            IlW attr = edv.u();
            attr.cY("Ordinal", string.Concat(colIdx));
            attr.cY("ColumnName", columnName.ToString());
            attr.cY("IsKey", "false");
            attr.cY("DataTypeName", dataType.ToString());
            attr.cY("Description", "generated column.");

            int dataTypeIdx = eMv.o(dataType.ToString());
            // A width that int.Parse refuses, or that is negative, ends in SFC "300".
            if (properties.ContainsKey("width") )
            {
                String tmp = properties.A("width").ToString();
                try
                {
                    if (int.Parse(tmp) < 0)
                    {
                        throw new SFC("300", "Invalid numeric value specified for variable: [width]. Value must be 0 or higher." );
                    }
                }
                catch (Exception)
                {
                    throw new SFC("300", "Invalid numeric value specified for variable: [width].");
                }

                SrZ md = new Stl(mao);
                eYh mdata;
                try
                {
                    // Errors from the descriptor lookup are rethrown as a DataTypeDescriptor SFC.
                    mdata = md.l(dataTypeIdx, -1, -1, -1);
                }
                catch (Exception ex)
                {
                    throw new SFC("DataTypeDescriptor", ShP.YR(ex), ex);
                }

                // The index that eMv.o returns for the type name decides whether the width is
                // stored as NumericPrecision, as NumericPrecision with a scale from mdata.j, or as
                // ColumnSize, with a scale added for two of those indexes.
                if (dataTypeIdx == 11 || dataTypeIdx == 10 || dataTypeIdx == 2 || dataTypeIdx == 12 || dataTypeIdx == 15 ||
                    dataTypeIdx == 8)
                {
                    attr.cY("NumericPrecision", tmp);
                } else if (dataTypeIdx == 7)
                {
                    attr.cY("NumericPrecision", tmp);
                    attr.cY("NumericScale", string.Concat(mdata.j));
                } else
                {
                    attr.cY("ColumnSize", tmp);
                    if (dataTypeIdx == 17 || dataTypeIdx == 6)
                    {
                        attr.cY("NumericScale", string.Concat(mdata.j));
                    }
                }
            }

            return attr;
        }

        /// <summary>
        /// The ICu builders are changed in place, while the int and bool arguments are copies, so
        /// this method reads the parser state but cannot change it.
        /// </summary>
        private static void ASSIGN_ATTRIBUTE(ICu columnName, ICu dataType, ICu desc, ICu descValue, int proceedIndicator, bool end, char c, int descIdx)
        {
            // end is set only just after a quoted name closes, so any character routed here at
            // that point is an error.
            if (end)
            {
                throw new SFC("300", string.Concat("Expected end of string, found: [", (object)c, (object)"]."));
            }

            switch (proceedIndicator)
            {
                case 0:
                    {
                        columnName.sw(c);
                        break;
                    }

                case 1:
                    {
                        dataType.sw(c);
                        break;
                    }

                default:
                    {
                        if (descIdx == 0)
                        {
                            desc.sw(c);
                        }
                        else
                        {
                            descValue.sw(c);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns whether a schema is available at schemaURL. The answer is worked out once per
        /// cache key; later calls, including from other instances, read the cached status.
        /// </summary>
        public bool F(CWh handler, IlW connParms)
        {
            if (ShP.wL(schemaURL))
            {
	            return false;
            }
            // Status 1 returns true and 2 returns false; an entry with any other status falls
            // through and the check runs again.
            Qf cache_entry = (Qf)connection.Mt("SCHEMA:"+schemaURL);
            if ( cache_entry != null )
            {
				if (cache_entry.P == 1)
				{
					return true; // means we have already created a schema file here - and no need to do it again
				}
				if (cache_entry.P == 2)
				{
					return false;
				}

			}
            if (_inferSchema)
            {
                IlW pList = handler.st();
                ShP.bW(connParms, pList, false);
                // The inference arguments carry schemaURL as URI, but the result is written to a
                // new temporary file instead of the schema location.
                pList.cY("URI", schemaURL);

                Iod argsobj = new Iod(handler, pList);

                Ita   infSchema = null; // Our Inferencing Schema Object will be assigned to this variable at the bottom
                Itl os1    = null; //Output stream to populate the schema.ini file

                try
                {
                    // Create a temp file...
                    _tempSchemaFile = IeZ.H( "schema", ".ini.tmp" );

                    // Open an output stream on it...
                    os1 = new Ite( new IIl( _tempSchemaFile ) );

                    argsobj.V(os1);

                    // Here we do our inferencing work...
                    infSchema = Iov.I().u(argsobj);
                    infSchema.ivv(new Ion(argsobj.T(), argsobj.P()));

                    // Cache the result so the inferred schema can be loaded later
                    connection.kp( "SCHEMA:"+schemaURL , new Qf( 1, null, _tempSchemaFile ) );

                    return true;
                }
                catch ( Exception )
                {
                    // A failed inference is cached with status 2, so later calls for the same
                    // location return false without trying again.
                    _tempSchemaFile.T();
                    connection.kp( "SCHEMA:"+schemaURL , new Qf( 2 ) );
                    return false;
                }
                finally {
                    // Close the streams...
                    if ( os1 != null )
                    {
                        try
                        {
                            // Errors closing the temp-file stream are ignored so they cannot
                            // change the result already returned.
                            os1.Ya();
                        }
                        catch ( Exception )
                        {}
                    }
                    if ( infSchema != null )
                    {
                        infSchema.Ya();
                    }
                }
            }
            else
            {
                // Without inference the result of ShP.cQ for the schema location is cached as
                // status 1 or 2.
                bool result = ShP.cQ(schemaURL);
                connection.kp("SCHEMA:" + schemaURL, new Qf(result?1: 2));
                return result;
            }
        }

        /// <summary>
        /// Returns true only when a section for this table exists in the schema; in that case its
        /// settings and column entries have been read.
        /// </summary>
        public bool P()
        {
            Qf cache_entry = (Qf)connection.Mt("SCHEMA:"+schemaURL);
            if ( cache_entry != null )
            {
                // The schema is loaded only once per cache entry, and later instances reuse gpn.
                if (cache_entry.gpn == null)
                {
                    if (_inferSchema)
                    {
                        try
                        {
                            // In infer mode the schema is read from the temporary file held in the
                            // cache entry, after which T is called on that file.
                            cache_entry.gpn = Shb.cw(new ICZ(cache_entry.gpo));
                            cache_entry.gpo.T();
                        }
                        catch (System.IO.FileNotFoundException)
                        {
                            throw new SFC("SchemaIni", ShP.by("Cannot load schema file, the path: [{0}] does not exists.", schemaURL));
                        }
                    }
                    else
                    {
                        cache_entry.gpn = Shb.ch(schemaURL);
                    }
                }
                schemaIni = cache_entry.gpn;
            }
            // Reached when no cache entry exists, so F(handler, connParms) has to run first.
            if (schemaIni == null)
            {
                throw new SFC("SchemaIni", ShP.by("Cannot load schema file, the path: [{0}] does not exists.", schemaURL));
            }

            // The global section is read first, so its values act as defaults that the table
            // section can replace.
            if (schemaIni.cc("schema.ini"))
            {
                _headerIncludesCountHeader     = !ShP.wL(schemaIni.u("schema.ini", "ColNameHeader"));
                _isUtfDbmsHeaderPresent = !ShP.wL(schemaIni.u("schema.ini", "CharacterSet"));
                _formatSpecified   = !ShP.wL(schemaIni.u("schema.ini", "Format"));

                _headerGenerated        = ShP.yO(schemaIni.u("schema.ini", "ColNameHeader"), _headerGenerated);
                _textFormat             = ShP.yP(schemaIni.u("schema.ini", "Format"), _textFormat);
                _maxScanRows            = ShP.yR(schemaIni.u("schema.ini", "MaxScanRows"), _maxScanRows);
                _charset                = ShP.yP(schemaIni.u("schema.ini", "CharacterSet"), _charset);
            }

            if (isCombinedTable == false)
            {
                // filePath will specify a file or a directory. If it specifies a directory,
                // we need to find the matching section.
                if (ShP.cE(filePath).Equals(""))
                {
                    ICS<string>
                        files = schemaIni.u();
                    eKe<string> all
                             = new eKe<string>();
                    // Only section names accepted by valid_file_name with filterString are
                    // considered.
                    foreach (string f1_t in files )
                    {
                        if (!(ShP.wL(f1_t)) && valid_file_name( f1_t, filterString))
                        {
                            all.Add(f1_t); //make sure we only use sections with accepted extensions
                        }
                    }

                    // The first section whose ShP.cs result matches filePath is used; sections
                    // whose check throws an IOException are skipped.
                    foreach (string file in all.l())
                    {
                        try
                        {
                            String fileName = ShP.cs(file);
                            if ( ShP.yW( filePath, fileName) )
                            {
                                usedSection = file;
                                break;
                            }
                        }
                        catch (System.IO.IOException)
                        {}
                    }
                } else {
                    usedSection = filePath;
                }
            }
            else
            {
                // Combined tables always use the AggregatedFiles section.
                usedSection = "AggregatedFiles";
            }

            // False when no section was chosen or the schema lacks it; settings read from the
            // global section stay in place.
            bool      res  = (usedSection != null && schemaIni.cc(usedSection));
            if (res)
            {
                // Each presence flag is true when its setting is found in either the table section
                // or the global section.
                _headerIncludesCountHeader = (!ShP.wL(schemaIni.u(usedSection, "ColNameHeader")) ||
                                          _headerIncludesCountHeader);
                _isUtfDbmsHeaderPresent = (!ShP.wL(schemaIni.u(usedSection, "CharacterSet")) ||
                                      _isUtfDbmsHeaderPresent);
                _formatSpecified   = (!ShP.wL(schemaIni.u(usedSection, "Format"))
                                || _formatSpecified);

                _headerGenerated        = ShP.yO(schemaIni.u(usedSection, "ColNameHeader"), _headerGenerated);

                _textFormat             = ShP.yP(schemaIni.u(usedSection, "Format"), _textFormat);
                _maxScanRows            = ShP.yR(schemaIni.u(usedSection, "MaxScanRows"), _maxScanRows);
                _charset                = ShP.yP(schemaIni.u(usedSection, "CharacterSet"), _charset);
                // Only the charset that goes through the table section branch is passed to Sha.T.
                _charset = Sha.T( _charset );

                String dList = _textFormat.ToLower();
                // Format names are compared in lower case: CSVDelimited gives ",", TabDelimited
                // gives a tab, FixedLength sets _fixedWidth and leaves _delimiter as it was, and
                // Delimited(x) gives x.
                if (dList.Equals("csvdelimited"))
                {
                    _delimiter = ",";
                }
                else if (dList.Equals("tabdelimited"))
                {
                    _delimiter = "\t";
                }
                else if (dList.Equals("fixedlength"))
                {
                    _fixedWidth = true;
                }
                else if (dList.StartsWith("delimited"))
                {
                    // Both brackets are required, with the first '(' before the last ')'.
                    if (!_textFormat.Contains("(") || !_textFormat.Contains(")") || (_textFormat.IndexOf("(") > _textFormat.LastIndexOf(")")))
                    {
                        throw new SFC("SchemaIni", ShP.by(
                                                      "Invalid {0} specified in: [{1}] at section [{2}]",
                                                      "format", schemaURL, usedSection));
                    }

                    // Pull out just the inner-delimiter character(s)
                    String d1_t = ICY.F(_textFormat, _textFormat.IndexOf("(") + 1, _textFormat.LastIndexOf(")"));
                    // For Delimited(;) the bounds given to ICY.F are 10 and 11, giving ";";
                    // Delimited() gives an empty string and is rejected.
                    if (d1_t.Length < 1)
                    {
                        throw new SFC("SchemaIni", ShP.by(
                                                      "Invalid {0} specified in: [{1}] at section [{2}]",
                                                      "format", schemaURL, usedSection));
                    }

                    _delimiter = d1_t;
                }
                else
                {
                    // Any other format name is an error.
                    throw new SFC("SchemaIni", ShP.by(
                                                  "Invalid {0} specified in: [{1}] at section [{2}]", "format", schemaURL,
                                                  usedSection));
                }

                // The Col* pattern also matches ColNameHeader, which is skipped; attributes are
                // added in the order schemaIni.F returns the names.
                foreach (string name in schemaIni.F(usedSection, "Col*"))
                {
                    if (name.ToLower().Equals("ColNameHeader".ToLower()))
                    {
                        continue;
                    }

                    columnAttributes.Add( F(
                                                       contextAccessObject, name, schemaIni.u(usedSection, name)));
                }
            }

            return res;
        }

        /// <summary>
        /// True when ColNameHeader is present in the global or the table section.
        /// </summary>
        public bool b()
        {
            return _headerIncludesCountHeader;
        }

        /// <summary>
        /// True when CharacterSet is present in either section.
        /// </summary>
        public bool D()
        {
            return _isUtfDbmsHeaderPresent;
        }

        /// <summary>
        /// Parsed ColNameHeader value, not just its presence.
        /// </summary>
        public bool o()
        {
            return _headerGenerated;
        }

        public int W()
        {
            return _maxScanRows;
        }

        public String C()
        {
            return _charset;
        }

        public String V()
        {
            return _delimiter;
        }

        /// <summary>
        /// Returns the list itself, so changes made by callers show up here.
        /// </summary>
        public eKe<IlW> l()
        {
            return columnAttributes;
        }

        public bool r()
        {
            return _fixedWidth;
        }

        /**
        * Tells us if the name passed in matches the filter list. The NOEXT option
        * accepts names without an extension; other names go on to the later entries.
        *
        * @return  True only when "name" matches the filter list.
        */
        private static bool valid_file_name(String name, String filter_in)
        {
            if ( filter_in == null)
            {
                return false;
            }

            string[] filter = ShP.Di(filter_in, true, ",");
            foreach (string f2_t in filter)
            {
                if (ShP.yW(f2_t, "NOEXT"))
                {
                    /* NOEXT accepts files without an extension;
                        * other files are checked against the later entries. */
                    if (name.IndexOf('.') == -1)
                    {
                        return true;
                    }
                    continue;
                }

                // The entry is tried as it stands first and again after being turned into a
                // wildcard pattern.
                if (ShP.bW(f2_t, name))
                {
                    return true;
                }

                String pFilter = f2_t;

                // .csv becomes *.csv, csv becomes *.csv, and a pattern already starting with '*'
                // is kept.
                if (pFilter != null && pFilter.Length > 0)
                {
                    char pFilterChar = pFilter[0];
                    if (pFilterChar == '.')
                    {
                        pFilter = "*" + pFilter;
                    }
                    else if (pFilterChar == '*')
                    {
                        /* Pattern is already setup correctly. */
                    }
                    else
                    {
                        pFilter = "*." + pFilter;
                    }
                }

                if (ShP.bW(pFilter, name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Cache entry stored on the connection for one schema location, holding its status, the
        /// loaded schema and, after inference, the temporary schema file.
        /// </summary>
        public sealed class Qf : Soe
        {
            /// <summary>
            /// 1 after a schema was found or inferred, 2 after it was missing or inference failed.
            /// </summary>
            public readonly int P;
            /// <summary>
            /// Schema loaded by P() on first use and then shared through the cache.
            /// </summary>
            public Shb gpn;
            /// <summary>
            /// Temporary file holding an inferred schema; null when the schema came from the schema
            /// location itself.
            /// </summary>
            public IeZ gpo;

            public Qf(int a)
            {
                P = a;
            }

            public Qf(int a, Shb first, IeZ second)
            {
                P = a;
                gpn = first;
                gpo = second;
            }

            public void Ya()
            {
                // don't delete the temp file here because it is cached for future use by this object
            }
        }
    }
}
