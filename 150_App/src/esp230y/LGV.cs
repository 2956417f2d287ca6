/*
 * Forward-reading base for result sets built on Thrift row sets. The constructor builds column
 * descriptions from the table schema and the statement's select list, then asks an LGG fetcher for
 * the operation's rows at once; If walks the rows of the current row set P and pulls the next row
 * set from that fetcher when P is used up. Subclasses supply Og to read a value from the current
 * row and may convert it with T and F. Iq drops the row data and stops the fetch.
 */
namespace esp230y
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Linq;
    using System.Runtime;

    internal abstract class LGV : hZ
    {
        protected internal TTableSchema doi;
        protected internal MWW d;
        protected internal fDN[] f;
        /// <summary>
        /// doj is the current row within P, -1 before its first row; c is P's row count and dok the
        /// schema's column count.
        /// </summary>
        protected internal int doj;
        protected internal int c;
        protected internal int dok;
        protected internal ZG G;
        protected internal LZf E;
        protected internal TOperationHandle n;
        /// <summary>
        /// Cache mapping lower-cased column names to indexes, built on first use by j.
        /// </summary>
        protected internal LLW X;
        protected internal qG r;
        protected internal bool K;
        protected internal LGG v;
        protected internal TRowSet P = null;
        protected internal object q = new object();

        public abstract object Og(int index, int type);

        protected internal LGV(MWW statement, TTableSchema schema, TOperationHandle operation, LZf connection, int fetchSize, int queueSize, LZs nameMapper, WG settings)
        {
            this.doi = schema;
            this.d = statement;
            this.E = connection;
            this.n = operation;
            if (settings != null)
            {
                // r and K must be set before BuildColumns runs, because each column's type details
                // and name stripping read them.
                this.r = settings.cc();
            }

            if (settings != null)
            {
                this.K = settings.XU();
            }

            this.f = this.BuildColumns(this.d, this.doi, nameMapper);
            this.dok = this.doi.h().Count;
            this.doj = -1;
            this.G = ZG.D((kR)settings);
            if (settings != null)
            {
                this.G.a(settings.YS((fDh)118, true));
            }

            // Either test-file setting forces a queue of one row set, as LGG also does for itself.
            if (co.hG(settings.II("HTTPTestFile")) == false || co.hG(settings.II("GenerateHTTPTestFile")) == false)
            {
                queueSize = 1;
            }

            this.v = new LGG(fetchSize, queueSize, settings, connection);
            // Fetching for the operation is requested here, before the first If call.
            this.v.W(this.n);
        }

        public bool IJ()
        {
            bool moved;
            // Steps back only within P: at row 0 or before the first row it returns false, and
            // earlier row sets cannot be reached.
            if (this.doj <= 0)
            {
                moved = false;
            }
            else
            {
                this.doj--;
                moved = true;
            }

            return moved;
        }

        public virtual bool If()
        {
            bool moved = false;
            while (true)
            {
                // Example: with c = 3 and doj = 1 the call moves to row 2; the next call fetches a
                // new row set, sets doj to -1 and loops once more to land on its row 0.
                if (this.doj < this.c - 1)
                {
                    this.doj++;
                    moved = true;
                    break;
                }

                if (this.v == null)
                {
                    break;
                }

                // D waits in the fetch job until a row set or the end is available.
                TRowSet rows = this.v.D(this.n);
                // A null row set, meaning the job ended or the handle is unknown, or an empty one
                // ends the walk with false.
                if (rows == null || R(rows) == 0)
                {
                    break;
                }

                this.P = rows;
                this.c = R(this.P);
                this.doj = -1;
            }

            bool result;
            result = moved;
            return result;
        }

        /// <summary>
        /// The guard checks the requested position, so only a row inside the current row set is
        /// accepted.
        /// </summary>
        public bool Im(int position)
        {
            bool moved;
            if (position < 0 || position >= this.c)
            {
                moved = false;
            }
            else
            {
                this.doj = position;
                moved = true;
            }

            return moved;
        }

        public virtual void Iq()
        {
            this.doi.h().Clear();
            this.doj = -1;
            if (this.P != null)
            {
                this.P = null;
            }

            // The fetch job is stopped only when E.uA() is true and a handle exists; otherwise it
            // is left running.
            if (this.E != null && this.E.uA() && this.n != null)
            {
                this.v.C(this.n);
            }
        }

        public fDs[] IH()
        {
            fDs[] columns = this.f;
            return columns;
        }

        public object IS(int index)
        {
            // -99 asks Og to use the column's own type code; see T.
            object value = Og(index, -99);
            return value;
        }

        public int Iw()
        {
            int count = this.dok;
            return count;
        }

        public int Il()
        {
            int result = this.f.Length > 0 ? -1 : 0;
            return result;
        }

        public void IO(MDM value)
        {
        }

        /// <summary>
        /// Case-insensitive column lookup that returns the index in f, or -1 when f is null or the
        /// name is unknown.
        /// </summary>
        public int j(string name)
        {
            int index;
            fDN column;
            string key;
            int result;
            if (this.f == null)
            {
                result = -1;
            }
            else
            {
                if (this.X == null)
                {
                    this.X = new LLW();
                    index = 0;
                    while (index < this.f.Length)
                    {
                        column = this.f[index];
                        key = column.Q().ToLower();
                        // When two columns share a lower-cased name, the first one keeps the slot.
                        if (!this.X.ContainsKey(key))
                        {
                            // The value stored is the column index in f.
                            this.X.F(key, index);
                        }

                        index++;
                    }
                }

                if (this.X.ContainsKey(name.ToLower()))
                {
                    result = (int)this.X.s(name.ToLower());
                }
                else
                {
                    result = -1;
                }
            }

            return result;
        }

        protected internal int T(int type, int index)
        {
            int result;
            // Example: T(-99, 2) returns f[2].s(), while T(12, 2) returns 12.
            if (type == -99)
            {
                result = this.f[index].s();
            }
            else
            {
                result = type;
            }

            return result;
        }

        /// <summary>
        /// Null stays null. Type 16 passes the value itself to G.uh, each other listed code passes
        /// the value's text to G.U with that code and 0, and any unlisted code returns the value
        /// untouched.
        /// </summary>
        protected internal object F(object value, int type)
        {
            object result;
            if (value == null)
            {
                result = null;
            }
            else
            {
                int target = type;
                switch (target)
                {
                    case 16:
                        result = this.G.uh(value);
                        break;
                    case 11:
                        result = this.G.U(value.ToString(), 11, 0);
                        break;
                    case 12:
                        result = this.G.U(value.ToString(), 12, 0);
                        break;
                    case 3:
                        result = this.G.U(value.ToString(), 3, 0);
                        break;
                    case 1:
                        result = this.G.U(value.ToString(), 1, 0);
                        break;
                    case 5:
                        result = this.G.U(value.ToString(), 5, 0);
                        break;
                    case 7:
                        result = this.G.U(value.ToString(), 7, 0);
                        break;
                    case 8:
                        result = this.G.U(value.ToString(), 8, 0);
                        break;
                    case 15:
                        result = this.G.U(value.ToString(), 15, 0);
                        break;
                    case 10:
                        result = this.G.U(value.ToString(), 10, 0);
                        break;
                    case 17:
                        result = this.G.U(value.ToString(), 17, 0);
                        break;
                    case 6:
                        result = this.G.U(value.ToString(), 6, 0);
                        break;
                    case 2:
                        result = this.G.U(value.ToString(), 2, 0);
                        break;
                    default:
                        result = value;
                        break;
                }
            }

            return result;
        }

        private fDN[] BuildColumns(MWW statement, TTableSchema schema, LZs nameMapper)
        {
            // One column per schema entry, in schema order, so column i describes position i.
            MIh<fDN> columns = new MIh<fDN>();
            MIh<TColumnDesc> descriptions = (MIh<TColumnDesc>)schema.h();
            int index = 0;
            while (index < descriptions.qv())
            {
                TColumnDesc description = descriptions.Jx(index);
                columns.Add(BuildColumn(index, this.K, description, statement, nameMapper));
                index++;
            }

            fDN[] result;
            result = columns.y();
            return result;
        }

        /// <summary>
        /// A dotted name is replaced by LsL.N applied at the position just after its first dot;
        /// names without a dot are returned unchanged.
        /// </summary>
        private string StripPrefix(string name)
        {
            string result;
            if (name.Contains("."))
            {
                result = LsL.N(name, name.IndexOf(".") + 1);
            }
            else
            {
                result = name;
            }

            return result;
        }

        private fDN BuildColumn(int index, bool stripPrefix, TColumnDesc description, MWW statement, LZs nameMapper)
        {
            string catalog = null;
            string schemaName = null;
            string table = null;
            string baseTable = null;
            string name;
            if (nameMapper != null)
            {
                name = nameMapper.C(description.X());
            }
            else
            {
                name = description.X();
            }

            // 16 stays as the type unless the column has exactly one type entry and that entry is
            // primitive.
            int type = 16;
            string displayType = null;
            object size = null;
            object scale = null;
            MIh<TTypeEntry> entries = (MIh<TTypeEntry>)description.L().N();
            if (entries.qv() == 1)
            {
                TTypeEntry entry = entries.Jx(0);
                if (entry.__isset.primitiveEntry)
                {
                    TPrimitiveTypeEntry primitive = entry.o();
                    type = LZk.ru(primitive.C());
                    displayType = LZk.rK(primitive.C());
                    TTypeQualifiers qualifiers = primitive.G();
                    if (qualifiers != null)
                    {
                        System.Collections.Generic.IDictionary<string, TTypeQualifierValue> values = qualifiers.G();
                        System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, TTypeQualifierValue>> enumerator = values.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            System.Collections.Generic.KeyValuePair<string, TTypeQualifierValue> pair = enumerator.Current;
                            // Type 7 reads precision and scale qualifiers; every other type reads
                            // only characterMaximumLength into size.
                            if (type == 7)
                            {
                                if (co.aH(pair.Key, "precision"))
                                {
                                    size = pair.Value;
                                }

                                if (co.aH(pair.Key, "scale"))
                                {
                                    scale = pair.Value;
                                }
                            }
                            else
                            {
                                if (co.aH(pair.Key, "characterMaximumLength"))
                                {
                                    size = pair.Value;
                                }
                            }
                        }
                    }
                }
            }

            // Table details come from the statement's select list: the item index matches the
            // column index, and an item that is not MXJ takes its source from HY(), falling back
            // to statement.i().qp().
            if (statement != null && statement.i() != null)
            {
                MRP<MRR> selected = statement.i().qr();
                MRR item = null;
                MXY source = null;
                if (index < selected.o())
                {
                    item = statement.i().qr().Q(index);
                    if (item is MXJ == false)
                    {
                        source = item.HY();
                        if (item.HY() == null)
                        {
                            source = statement.i().qp();
                        }
                    }
                }

                if (source != null)
                {
                    catalog = source.B();
                    schemaName = source.L();
                    if (nameMapper != null)
                    {
                        table = nameMapper.X(source.N());
                        baseTable = nameMapper.X(source.k());
                    }
                    else
                    {
                        table = source.N();
                        baseTable = source.k();
                    }
                }
                else
                {
                    // Without a source, any text before the first dot of the name becomes the
                    // table; a name that starts with a dot gets none.
                    int dot = name.IndexOf('.');
                    if (dot > 0)
                    {
                        table = LsL.N(name, 0, dot);
                        baseTable = table;
                    }
                }

                // For MXJ items or columns past the select list, a known prefix and its dot are
                // cut from the name: the first matching prefix from nameMapper, or else the table
                // found above.
                if (item == null || item is MXJ)
                {
                    if (nameMapper != null)
                    {
                        LLk prefixes = nameMapper.c.X();
                        while (prefixes.AJ())
                        {
                            string prefix = (string)prefixes.An();
                            if (name.ToLower().StartsWith(prefix.ToLower() + "."))
                            {
                                name = LsL.N(name, prefix.Length + 1);
                                table = nameMapper.X(prefix);
                                baseTable = nameMapper.X(prefix);
                                break;
                            }
                        }
                    }
                    else if (table != null && name.ToLower().StartsWith(table.ToLower() + "."))
                    {
                        name = LsL.N(name, table.Length + 1);
                    }
                }
            }

            // K removes one more dotted prefix, after the table-prefix handling above.
            if (stripPrefix)
            {
                name = this.StripPrefix(name);
            }

            string comment = description.B();
            if (this.r != null)
            {
                MRD info = null;
                // Qualifier values are unwrapped with P() before DescribeType; any failure is
                // reported as a Th that carries only the original message.
                try
                {
                    if (size != null && size is TTypeQualifierValue)
                    {
                        size = ((TTypeQualifierValue)size).P();
                    }

                    if (scale != null && scale is TTypeQualifierValue)
                    {
                        scale = ((TTypeQualifierValue)scale).P();
                    }

                    info = this.DescribeType(type, size, scale);
                }
                catch (System.Exception ex)
                {
                    throw new Th("RSBException", ex.Message);
                }

                MIh<string> extra = null;
                // The displayDataType pair is added only when co.hG is false for the display type.
                if (co.hG(displayType) == false)
                {
                    extra = new MIh<string>();
                    extra.M(0, "displayDataType");
                    extra.M(1, displayType);
                }

                // info.K, info.n and info.p fill the argument positions that the Wa values fill in
                // the other branch.
                fDN column = new fDN(index, catalog, schemaName, table, baseTable, name, name, type, 0, info.K, info.n, info.p, false, false, false, true, false, false, false, comment, null, extra);
                return column;
            }
            else
            {
                // Without r, size, length and decimals come from Wa by type code alone, and no
                // extra entries are attached.
                int columnSize = Wa.F(type);
                int length = Wa.G(type, columnSize);
                int decimals = Wa.C(type);
                fDN column = new fDN(index, catalog, schemaName, table, baseTable, name, name, type, 0, columnSize, length, decimals, false, false, false, true, false, false, false, comment, null, null);
                return column;
            }
        }

        /// <summary>
        /// Tests one bit, least significant first within each byte: bit 10 checks bits[1] against
        /// mask 4. Positions past the array give false rather than an exception.
        /// </summary>
        protected internal static bool y(int bit, byte[] bits)
        {
            int total = bits.Length * 8;
            bool isSet;
            if (bit >= total)
            {
                isSet = false;
            }
            else
            {
                if ((bits[bit / 8] & g[bit % 8]) != 0)
                {
                    isSet = true;
                }
                else
                {
                    isSet = false;
                }
            }

            return isSet;
        }

        /// <summary>
        /// Row count read from the first column's value list for whichever typed field is set (0
        /// when none is), and otherwise the size of W(); unlike LGG's count it does not look at F()
        /// or k(). Example: a first column with i64Val holding 1000 values gives 1000.
        /// </summary>
        protected internal static int R(TRowSet rows)
        {
            TColumn first;
            if (rows.j() != null && rows.j().Count > 0)
            {
                first = rows.j()[0];
                if (first.__isset.stringVal)
                {
                    return first.E().L().Count;
                }

                if (first.__isset.binaryVal)
                {
                    return first.D().y().Count;
                }

                if (first.__isset.boolVal)
                {
                    return first.y().Q().Count;
                }

                if (first.__isset.byteVal)
                {
                    return first.B().E().Count;
                }

                if (first.__isset.doubleVal)
                {
                    return first.W().y().Count;
                }

                if (first.__isset.i16Val)
                {
                    return first.V().a().Count;
                }

                if (first.__isset.i32Val)
                {
                    return first.G().E().Count;
                }

                if (first.__isset.i64Val)
                {
                    return first.T().h().Count;
                }

                return 0;
            }

            return rows.W() == null ? 0 : rows.W().Count;
        }

        /// <summary>
        /// Chooses which of size and scale reach r.i by type: size alone as the third argument for
        /// 2, 8, 10, 11, 12 and 15, size and scale for 7, scale alone for 6, size as the second
        /// argument for 1 and 16, and nothing for 3, 5 or any other code.
        /// </summary>
        private MRD DescribeType(int type, object size, object scale)
        {
            MRD info = null;
            MRD result;
            switch (type)
            {
                case 2:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                    info = this.r.i(type, null, size, null);
                    break;

                case 7:
                    info = this.r.i(type, null, size, scale);
                    break;

                case 6:
                    info = this.r.i(type, null, null, scale);
                    break;

                case 1:
                case 16:
                    info = this.r.i(type, size, null, null);
                    break;

                case 3:
                case 5:
                    info = this.r.i(type, null, null, null);
                    break;

                default: 
                    info = this.r.i(type, null, null, null);
                    break;
            }

            result = info;
            return result;
        }

        /// <summary>
        /// Bit masks for y, from 1 up to the sign bit (-128 as sbyte) for position 7.
        /// </summary>
        private static sbyte[] g = new sbyte[] { 1, 2, 4, 8, 16, 32, 64, -128 };
    }
}
