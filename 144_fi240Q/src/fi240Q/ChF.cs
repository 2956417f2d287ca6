/*
 * Base cursor over a Thrift query result: it walks the rows of the current TRowSet page and, when
 * fetchInBackground is set, pulls further pages from a ChV link that keeps fetching on worker
 * threads. The constructor turns the TTableSchema column descriptions, the optional parsed query
 * OZW and the optional ChM name mapper into Fht column metadata. Subclasses read cell values
 * through JK and use Q to convert raw values by type code. The cursor lives in dzw, the page in D
 * and its row count in dzx; Wa tears down by clearing the schema columns, cancelling the link job
 * and closing the server operation.
 */
namespace fi240Q {
    using System;
    using System.Collections.Generic;

    internal abstract class ChF : PY {
        protected internal sV C;
        protected internal TTableSchema dzu;
        protected internal OZW I;
        /// <summary>
        /// Column metadata, one Fht per schema column in schema order, built once in the
        /// constructor.
        /// </summary>
        protected internal Fht[] dzv;
        /// <summary>
        /// Cursor inside the current page: -1 before the first row, at most dzx - 1.
        /// </summary>
        protected internal int dzw;
        /// <summary>
        /// Row count of the current page D, as computed by F.
        /// </summary>
        protected internal int dzx;
        /// <summary>
        /// Column count read from the schema in the constructor; Wa clears the schema list but
        /// leaves this value as it was.
        /// </summary>
        protected internal int dzy;
        protected internal xV dzz;
        protected internal ChQ s;
        protected internal TOperationHandle eaa;
        /// <summary>
        /// Map from lower-cased column name to position, built lazily on the first n(string) call.
        /// </summary>
        protected internal hdF J;
        protected internal eP S;
        /// <summary>
        /// Taken from connection.RX(); when true, BuildColumn drops everything up to the first dot
        /// of each column name.
        /// </summary>
        protected internal bool eab;
        /// <summary>
        /// Set when either HTTPTestFile or GenerateHTTPTestFile fails the jF.oI check; Wa then
        /// leaves the server operation open.
        /// </summary>
        protected internal bool K;
        /// <summary>
        /// Background page fetcher; null when fetchInBackground is false, and then only the initial
        /// row set is visible.
        /// </summary>
        protected internal ChV eac;

        public abstract object JK(int p0, int p1);

        /// <summary>
        /// Starts with no row set and background fetching on, so the first WK call waits for the
        /// link's first page.
        /// </summary>
        protected internal ChF(OZW query, TTableSchema schema, TOperationHandle operationHandle, ChQ session, int fetchSize, int queueSize, ChM nameMapper, sV connection) :
            this(query, schema, null, operationHandle, true, session, fetchSize, queueSize, nameMapper, connection) {
        }

        /// <summary>
        /// Current page of rows; each page WK pulls from the link replaces it.
        /// </summary>
        protected internal TRowSet D = null;

        protected internal object ead = new object();

        /// <summary>
        /// Field order matters here: dzu, S (from connection.ER()) and eab must be set before
        /// BuildColumns, because BuildColumn reads eab for qualifier stripping and S to choose how
        /// type sizes are computed.
        /// </summary>
        protected internal ChF(OZW query, TTableSchema schema, TRowSet rowSet, TOperationHandle operationHandle, bool fetchInBackground, ChQ session, int fetchSize, int queueSize, ChM nameMapper, sV connection) {
            this.dzu = schema;

            bool skip = rowSet == null;
            if (!skip) {
                this.D = rowSet;
                this.dzx = F(this.D);
            }

            this.I = query;

            this.s = session;
            this.eaa = operationHandle;

            skip = connection == null;
            if (!skip) {
                this.C = connection;
                this.S = connection.ER();
            }

            skip = connection == null;
            if (!skip) {
                this.eab = connection.RX();
            }

            this.dzv = this.BuildColumns(this.I, this.dzu, nameMapper);
            // Column count taken from the same schema list that BuildColumns walked.
            this.dzy = this.dzu.B().Count;
            // -1 means positioned before the first row, so the first WK moves to row 0.
            this.dzw = -1;
            this.dzz = xV.Q(connection);

            skip = connection == null;
            if (!skip) {
                // Hands the converter used by Q the value connection.qW(FFe.EP, true) returns.
                this.dzz.D(connection.qW(FFe.EP, true));
            }

            this.K = false;
            skip = jF.oI(connection.dJ("HTTPTestFile")) && jF.oI(connection.dJ("GenerateHTTPTestFile"));
            if (!skip) {
                this.K = true;
            }

            skip = !fetchInBackground;
            if (!skip) {
                // The link starts fetching for eaa right away on its own threads, before any row
                // is read.
                this.eac = new ChV(fetchSize, queueSize, connection, session);
                this.eac.n(eaa);
            }
        }

        /// <summary>
        /// Steps back one row within the current page only. From row 0 or -1 it returns false and
        /// leaves the cursor where it is, and it never returns to an earlier page.
        /// </summary>
        public bool WH() {
            bool moved;
            bool canMove = this.dzw > 0;
            if (!canMove) {
                moved = false;
            } else {
                this.dzw--;
                moved = true;
            }

            return moved;
        }

        /// <summary>
        /// Advances one row. When the page is used up it blocks on the link for the next page and
        /// retries, so the loop ends either on the first row of a new page or at the end of the
        /// data. Example: with dzx = 3 and dzw = 2, the link returns a 5-row page, so dzx becomes 5
        /// and dzw becomes -1, and the next pass sets dzw to 0 and returns true.
        /// </summary>
        public virtual bool WK() {
            bool moved = false;
            while (true) {
                bool atEnd = this.dzw >= this.dzx - 1;
                if (!atEnd) {
                    this.dzw++;
                    moved = true;
                    break;
                }

                // Without a link, the end of the current page is the end of the result.
                bool noLink = this.eac == null;
                if (noLink) {
                    break;
                }

                bool failed = this.eac.L() != null;
                if (failed) {
                    // An error stored by the link's worker is rethrown here; the link keeps it, so
                    // every later call that reaches a page boundary throws it again.
                    throw this.eac.L();
                }

                TRowSet next = this.eac.j(this.eaa);
                // A null or zero-row page is taken as the end of data, and the cursor stays on the
                // last row of the old page.
                bool hasRows = next != null && F(next) != 0;
                if (!hasRows) {
                    break;
                }

                this.D = next;
                this.dzx = F(this.D);
                this.dzw = -1;
            }

            bool result = moved;
            return result;
        }

        /// <summary>
        /// The range check is made on position, so only -1 (back before the first row, as callers
        /// use it to restart) or a row index inside the current row set is accepted.
        /// </summary>
        public bool WN(int position) {
            bool moved;
            bool inRange = position >= -1 && position < this.dzx;
            if (!inRange) {
                moved = false;
            } else {
                this.dzw = position;
                moved = true;
            }

            return moved;
        }

        /// <summary>
        /// Clears the schema's column list, drops the page and resets the cursor. The link job for
        /// eaa is cancelled first, so the worker's stop flag is already set when the operation is
        /// closed.
        /// </summary>
        public virtual void Wa() {
            this.dzu.B().Clear();
            this.dzw = -1;
            bool skip = this.D == null;
            if (!skip) {
                this.D = null;
            }

            skip = this.eaa == null || this.eac == null;
            if (!skip) {
                this.eac.v(this.eaa);
            }

            // The operation stays open in test-file mode (K) or when there is no session or no
            // handle.
            skip = this.K || this.s == null || this.eaa == null;
            if (!skip) {
                this.CloseOperation(this.s, this.eaa);
            }
        }

        /// <summary>
        /// Sends TCloseOperationReq while holding the session's iR() lock, the same lock object the
        /// link's fetch job takes for its calls. Failures are logged at level 3 when a logger
        /// exists and are not rethrown.
        /// </summary>
        private void CloseOperation(ChQ session, TOperationHandle handle) {
            object sessionLock = session.iR();
            lock (sessionLock) {
                try {
                    session.iV().aU(new TCloseOperationReq(handle));
                } catch (Exception ex) {
                    bool noLogger = this.C.dW() == null;
                    if (!noLogger) {
                        tj logger = this.C.dW();
                        int level = 3;
                        dW category = dW.WJ;
                        string format = "Close operation {0} failed. Exception: {1}.";
                        string[] args = new string[2];
                        args[0] = handle.ToString();
                        args[1] = jF.na(ex);
                        logger.f(level, category, jF.@do(format, args), new object[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the internal array itself, not a copy, so changes made by a caller are seen here
        /// too.
        /// </summary>
        public FFt[] Wi() {
            FFt[] columns = this.dzv;
            return columns;
        }

        /// <summary>
        /// -99 tells JK to use the column's own type code, which j resolves.
        /// </summary>
        public object WZ(int column) {
            object value = this.JK(column, -99);
            return value;
        }

        public int WN() {
            int count = this.dzy;
            return count;
        }

        /// <summary>
        /// Returns -1 when there is at least one column and 0 when there are none.
        /// </summary>
        public int WZ() {
            int result = this.dzv.Length > 0 ? -1 : 0;
            return result;
        }

        public void dc(xU context) {
        }

        /// <summary>
        /// Case-insensitive lookup: names are lower-cased both in the map and in the query. When
        /// two columns share a name ignoring case, the first position wins, so for columns "Id" and
        /// "ID" a lookup of "id" gives 0. Returns -1 for an unknown name or when there is no column
        /// metadata.
        /// </summary>
        public int n(string columnName) {
            int index;
            int position;
            Fht column;
            string key;
            bool skip = this.dzv == null;
            if (!skip) {
                skip = this.J != null;
                if (!skip) {
                    this.J = new hdF();
                    position = 0;
                    while (position < this.dzv.Length) {
                        column = this.dzv[position];
                        key = column.D().ToLower();
                        skip = this.J.ContainsKey(key);
                        if (!skip) {
                            // The value is the column position in the metadata array.
                            this.J.L(key, position);
                        }

                        position++;
                    }
                }

                skip = this.J.ContainsKey(columnName.ToLower());
                if (!skip) {
                    index = -1;
                } else {
                    index = (int)this.J.y(columnName.ToLower());
                }
            } else {
                index = -1;
            }

            return index;
        }

        /// <summary>
        /// -99 is the sentinel from WZ(int) meaning "take the column's type"; any other value is
        /// used unchanged.
        /// </summary>
        protected internal int j(int dataType, int column) {
            int result;
            bool useColumnType = dataType == -99;
            if (!useColumnType) {
                result = dataType;
            } else {
                result = this.dzv[column].k();
            }

            return result;
        }

        /// <summary>
        /// Converts a non-null raw value by type code. Code 16 goes through dzz.lJ on the object
        /// itself. Each other listed code goes through dzz.Ja, with the value's string form, that
        /// code and scale. Any other code returns the value unchanged, and a null value stays null
        /// whatever the type.
        /// </summary>
        protected internal object Q(object value, int dataType, int scale) {
            object result;
            bool isNull = value == null;
            if (!isNull) {
                switch (dataType) {
                    case 16:
                        result = this.dzz.lJ(value);
                        break;
                    case 11:
                        result = this.dzz.Ja(value.ToString(), 11, scale);
                        break;
                    case 12:
                        result = this.dzz.Ja(value.ToString(), 12, scale);
                        break;
                    case 3:
                        result = this.dzz.Ja(value.ToString(), 3, scale);
                        break;
                    case 1:
                        result = this.dzz.Ja(value.ToString(), 1, scale);
                        break;
                    case 5:
                        result = this.dzz.Ja(value.ToString(), 5, scale);
                        break;
                    case 7:
                        result = this.dzz.Ja(value.ToString(), 7, scale);
                        break;
                    case 8:
                        result = this.dzz.Ja(value.ToString(), 8, scale);
                        break;
                    case 15:
                        result = this.dzz.Ja(value.ToString(), 15, scale);
                        break;
                    case 10:
                        result = this.dzz.Ja(value.ToString(), 10, scale);
                        break;
                    case 17:
                        result = this.dzz.Ja(value.ToString(), 17, scale);
                        break;
                    case 6:
                        result = this.dzz.Ja(value.ToString(), 6, scale);
                        break;
                    case 14:
                        result = this.dzz.Ja(value.ToString(), 14, scale);
                        break;
                    default:
                        result = value;
                        break;
                }
            } else {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Builds one Fht per column description and passes its position as the column index, so
        /// dzv[i] matches schema column i.
        /// </summary>
        private Fht[] BuildColumns(OZW query, TTableSchema schema, ChM nameMapper) {
            OGI<Fht> columns = new OGI<Fht>();
            OGI<TColumnDesc> descriptions = (OGI<TColumnDesc>) schema.B();
            int index = 0;
            while (index < descriptions.fU()) {
                TColumnDesc description = descriptions.US(index);
                columns.Add(this.BuildColumn(index, this.eab, description, query, nameMapper));
                index++;
            }

            Fht[] result = columns.r();
            return result;
        }

        /// <summary>
        /// Returns name unchanged when it has no dot; otherwise it returns hdP.h's result cut just
        /// after the first dot.
        /// </summary>
        private string StripQualifier(string name) {
            string result;
            bool qualified = name.Contains(".");
            if (!qualified) {
                result = name;
            } else {
                result = hdP.h(name, name.IndexOf(".") + 1);
            }

            return result;
        }

        /// <summary>
        /// Resolves one column's metadata in stages. First the display name, through the mapper
        /// when one is given. Then the type code and qualifiers from the schema type entry. Then
        /// catalog, schema and table, from the parsed query or from a name prefix. Finally prefix
        /// stripping and sizes, which come from S when the connection supplied one and otherwise
        /// from ee's defaults for the type code.
        /// </summary>
        private Fht BuildColumn(int index, bool stripQualifier, TColumnDesc column, OZW query, ChM nameMapper) {
            string catalog = null;
            string schemaName = null;
            string tableName = null;
            string baseTableName = null;
            bool skip = nameMapper == null;
            string name;
            if (!skip) {
                name = nameMapper.k(column.B());
            } else {
                name = column.B();
            }

            // Type 16 is the fallback when the column does not have exactly one type entry, or
            // that entry is not primitive.
            int dataType = 16;
            string displayType = null;
            object precision = null;
            object scale = null;
            OGI<TTypeEntry> typeEntries = (OGI<TTypeEntry>) column.F().B();
            skip = typeEntries.fU() != 1;
            if (!skip) {
                TTypeEntry typeEntry = typeEntries.US(0);
                skip = !typeEntry.__isset.primitiveEntry;
                if (!skip) {
                    TPrimitiveTypeEntry primitive = typeEntry.T();
                    dataType = CCF.L(primitive.B());
                    displayType = CCF.e(primitive.B());
                    TTypeQualifiers qualifiers = primitive.F();
                    skip = qualifiers == null;
                    if (!skip) {
                        IDictionary<string, TTypeQualifierValue> qualifierMap = qualifiers.n();
                        IEnumerator<KeyValuePair<string, TTypeQualifierValue>> entries = qualifierMap.GetEnumerator();
                        while (entries.MoveNext()) {
                            KeyValuePair<string, TTypeQualifierValue> entry = entries.Current;
                            // For type 7 both the precision and scale qualifiers are kept; for
                            // every other type only characterMaximumLength is kept, stored as
                            // precision. The values are still TTypeQualifierValue wrappers at this
                            // point and are unwrapped later.
                            skip = dataType != 7;
                            if (!skip) {
                                skip = !jF.on(entry.Key, "precision");
                                if (!skip) {
                                    precision = entry.Value;
                                }

                                skip = !jF.on(entry.Key, "scale");
                                if (!skip) {
                                    scale = entry.Value;
                                }
                            } else {
                                skip = !jF.on(entry.Key, "characterMaximumLength");
                                if (!skip) {
                                    precision = entry.Value;
                                }
                            }
                        }
                    }
                }
            }

            // Table names come from the parsed query only when one is given; without it, catalog,
            // schema and table stay null.
            skip = query == null || query.I() == null;
            if (!skip) {
                OLd<OYZ> selectColumns = query.I().bX();
                OYZ selectColumn = null;
                FBO table = null;
                // Columns past the end of the query's select list get no select column.
                skip = index >= selectColumns.B();
                if (!skip) {
                    selectColumn = query.I().bX().Q(index);
                    // An FBR select item is not asked for a table, so table stays null for it.
                    skip = (object)selectColumn is FBR;
                    if (!skip) {
                        table = selectColumn.bR();
                        skip = !(selectColumn.bR() == null);
                        if (!skip) {
                            // A select column without a table falls back to the query's bf()
                            // table.
                            table = query.I().bf();
                        }
                    }
                }

                skip = table == null;
                if (!skip) {
                    catalog = table.e();
                    schemaName = table.j();
                    skip = nameMapper == null;
                    if (!skip) {
                        tableName = nameMapper.C(table.u());
                        baseTableName = nameMapper.C(table.D());
                    } else {
                        tableName = table.u();
                        baseTableName = table.D();
                    }
                } else {
                    // Without a table, the part of the name before the first dot becomes the table
                    // name; dot <= 0 covers a name with no dot or one that starts with a dot.
                    int dot = name.IndexOf('.');
                    skip = dot <= 0;
                    if (!skip) {
                        tableName = hdP.h(name, 0, dot);
                        baseTableName = tableName;
                    }
                }

                // Prefix stripping runs only when there is no select column for this index or the
                // select column is an FBR.
                skip = selectColumn != null && !((object)selectColumn is FBR);
                if (!skip) {
                    skip = nameMapper == null;
                    if (!skip) {
                        // The first mapper prefix that the name starts with (case-insensitive,
                        // followed by a dot) is cut off, and both table names become the mapped
                        // prefix.
                        htx prefixes = nameMapper.U.u();
                        while (prefixes.HE()) {
                            string prefix = (string)prefixes.Hd();
                            skip = !name.ToLower().StartsWith(prefix.ToLower() + ".");
                            if (!skip) {
                                name = hdP.h(name, prefix.Length + 1);
                                tableName = nameMapper.C(prefix);
                                baseTableName = nameMapper.C(prefix);
                                break;
                            }
                        }
                    } else {
                        // Without a mapper, the table name itself is the prefix: for tableName
                        // "orders" and name "orders.id" the cut is at 7, just past the dot.
                        skip = tableName == null || !name.ToLower().StartsWith(tableName.ToLower() + ".");
                        if (!skip) {
                            name = hdP.h(name, tableName.Length + 1);
                        }
                    }
                }
            }

            // Runs after the table-prefix step, so it can remove a further qualifier still left in
            // the name.
            skip = !stripQualifier;
            if (!skip) {
                name = this.StripQualifier(name);
            }

            string remarks = column.C();
            // The S path builds sizes from the schema qualifiers; the other path ignores precision
            // and scale and uses ee's per-type defaults.
            skip = this.S == null;
            Fht result;
            if (!skip) {
                OYA typeInfo = null;
                try {
                    // Qualifier wrappers are unwrapped with Q() before being passed to
                    // CreateTypeInfo.
                    skip = precision == null || !(precision is TTypeQualifierValue);
                    if (!skip) {
                        precision = ((TTypeQualifierValue) precision).Q();
                    }

                    skip = scale == null || !(scale is TTypeQualifierValue);
                    if (!skip) {
                        scale = ((TTypeQualifierValue) scale).Q();
                    }

                    typeInfo = this.CreateTypeInfo(dataType, precision, scale);
                } catch (Exception ex) {
                    // Any failure here, including one inside CreateTypeInfo, is rethrown as a tW
                    // carrying "RSBException" and the original message only.
                    throw new tW("RSBException", ex.Message);
                }

                OGI<string> extraInfo = null;
                // The display type is attached as a displayDataType pair unless jF.oI(displayType)
                // is true.
                skip = jF.oI(displayType);
                if (!skip) {
                    extraInfo = new OGI<string>();
                    extraInfo.n(0, "displayDataType");
                    extraInfo.n(1, displayType);
                }

                result = new Fht(index, catalog, schemaName, tableName, baseTableName, name, name, dataType, 0, typeInfo.e, typeInfo.b, typeInfo.r, false, false, false, true, false, false, false, remarks, null, extraInfo);
            } else {
                int columnSize = ee.B(dataType);
                int columnPrecision = ee.y(dataType, columnSize);
                int columnScale = ee.F(dataType);
                result = new Fht(index, catalog, schemaName, tableName, baseTableName, name, name, dataType, 0, columnSize, columnPrecision, columnScale, false, false, false, true, false, false, false, remarks, null, null);
            }

            return result;
        }

        /// <summary>
        /// Tests one bit, least significant first within each byte: bit 10 reads byte 1 with mask
        /// 4, since 10 % 8 = 2. A bit index past the end of the array counts as not set.
        /// </summary>
        protected internal static bool g(int bit, byte[] bits) {
            int bitCount = bits.Length * 8;
            bool isSet;
            bool outOfRange = bit >= bitCount;
            if (!outOfRange) {
                bool hasBit = (bits[bit / 8] & ChF.BitMasks[bit % 8]) != 0;
                if (!hasBit) {
                    isSet = false;
                } else {
                    isSet = true;
                }
            } else {
                isSet = false;
            }

            return isSet;
        }

        /// <summary>
        /// Counts rows from the value list of whichever listed field is set on the first column; a
        /// column with none of those fields counts as 0. A row set with no columns falls back to
        /// the count of rowSet.j(), or 0 when that is null.
        /// </summary>
        protected internal static int F(TRowSet rowSet) {
            int count;
            bool noColumns = rowSet.u() == null || !(rowSet.u().Count > 0);
            if (!noColumns) {
                TColumn first = rowSet.u()[0];
                if (first.__isset.stringVal) {
                    count = first.j().D().Count;
                } else if (first.__isset.binaryVal) {
                    count = first.e().iU().Count;
                } else if (first.__isset.boolVal) {
                    count = first.F().I().Count;
                } else if (first.__isset.byteVal) {
                    count = first.s().D().Count;
                } else if (first.__isset.doubleVal) {
                    count = first.n().D().Count;
                } else if (first.__isset.i16Val) {
                    count = first.h().T().Count;
                } else if (first.__isset.i32Val) {
                    count = first.w().A().Count;
                } else if (first.__isset.i64Val) {
                    count = first.m().r().Count;
                } else {
                    count = 0;
                }
            } else {
                count = rowSet.j() == null ? 0 : rowSet.j().Count;
            }

            return count;
        }

        /// <summary>
        /// Chooses which of precision and scale reach S.D for each type code. 7 passes both, 6 only
        /// scale, and 1 and 16 pass precision in the second slot. 8, 10, 11, 12, 14 and 15 pass
        /// precision in the third slot, while 3, 5 and any other code pass none.
        /// </summary>
        private OYA CreateTypeInfo(int dataType, object precision, object scale) {
            OYA typeInfo = null;
            switch (dataType) {
                case 8:
                case 10:
                case 11:
                case 12:
                case 14:
                case 15:
                    typeInfo = this.S.D(dataType, null, precision, null);
                    break;
                case 7:
                    typeInfo = this.S.D(dataType, null, precision, scale);
                    break;
                case 6:
                    typeInfo = this.S.D(dataType, null, null, scale);
                    break;
                case 1:
                case 16:
                    typeInfo = this.S.D(dataType, precision, null, null);
                    break;
                case 3:
                case 5:
                    typeInfo = this.S.D(dataType, null, null, null);
                    break;
                default:
                    typeInfo = this.S.D(dataType, null, null, null);
                    break;
            }

            OYA result = typeInfo;
            return result;
        }

        /// <summary>
        /// Masks for bits 0 to 7. -128 is the sbyte with only the top bit set, and after promotion
        /// to int, ANDing it with a byte still tests just bit 7.
        /// </summary>
        private static sbyte[] BitMasks = new sbyte[] {1, 2, 4, 8, 16, 32, 64, -128};
    }
}
