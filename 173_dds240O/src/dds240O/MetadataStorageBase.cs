/*
 * Holds the state shared by the storage classes: the target table, column definitions, version and
 * edition strings, cache duration, and create and clear statements. A subclass constructor calls
 * Initialize, fills Columns, and then builds its templates with BuildSelect, BuildDelete and
 * BuildInsert, all of which read Table. Row readers use the Get helpers for cells that may be
 * empty and CheckExpiration for stale rows. CollectParameters narrows a parameter list to the
 * placeholders a statement uses.
 */
namespace dds240O {
    internal abstract class MetadataStorageBase {
        /// <summary>
        /// Version and Edition are read from B.t in the constructor, which runs before any subclass
        /// constructor body, so BuildInsert calls there already see them.
        /// </summary>
        protected internal readonly string Version;

        protected internal readonly string Edition;

        protected internal gtt Table;

        protected internal Lyk<LyH> Columns;

        protected internal LPg ClearStatement;

        protected internal Lyz CreateStatement;

        /// <summary>
        /// Zero by default, which turns CheckExpiration off. It is added to the values PE()
        /// returns, so it uses their units.
        /// </summary>
        protected internal long CacheDuration;
        protected internal MetadataStorageBase() {
            Version = B.t("Version");
            Edition = B.t("Edition");
        }
        public void SetCacheDuration(long duration) {
            this.CacheDuration = duration;
        }
        public gtt GetTable() {
            return Table;
        }
        public MetadataQuery GetCreateQuery() {
            return new MetadataQuery(new LzX((LAn)CreateStatement), new gOC());
        }
        public MetadataQuery GetClearQuery() {
            return new MetadataQuery(new LzX((LAn)ClearStatement), new gOC());
        }
        /// <summary>
        /// filterColumns and filterValues are parallel arrays. A string value becomes a literal, an
        /// LAy is used as it is, and any other value, null included, adds no condition. Null or
        /// empty filterColumns or orderColumns add no condition or ordering.
        /// </summary>
        protected internal Lzs BuildSelect(string[] columns, string[] filterColumns, object[] filterValues, string[] orderColumns) {
            Lzs select = new Lzs((XC)null);
            select.ut(Table);
            Lyk<LAP> fields = new Lyk<LAP>(columns.Length);
            for (int i = 0; i < columns.Length; i++) {
                fields.Add(new LPF(columns[i]));
            }
            select.jI(fields);
            if (filterColumns != null && filterColumns.Length > 0) {
                LCd<Lym> conditions = new LCd<Lym>();
                for (int i = 0; i < filterColumns.Length; i++) {
                    object value = filterValues[i];
                    if (value is string) {
                        conditions.Add(new Lye((LAy)new LPF(filterColumns[i]), (Lsy)1, (LAy)new gtV((gtB)2, (string)value)));
                    } else if (value is LAy) {
                        conditions.Add(new Lye((LAy)new LPF(filterColumns[i]), (Lsy)1, (LAy)value));
                    }
                }
                select.jz(gtF.F((System.Collections.Generic.IList<Lym>)conditions, (LPn)1));
            }
            if (orderColumns != null && orderColumns.Length > 0) {
                Lyk<LzC> order = new Lyk<LzC>();
                for (int i = 0; i < orderColumns.Length; i++) {
                    order.Add(new LzC(new LPF(orderColumns[i]), (LAq)0, false, false));
                }
                select.uL(order);
            }
            return select;
        }
        protected internal LPg BuildDelete(string[] filterColumns, object[] filterValues) {
            LPg delete = new LPg((XC)null);
            delete.ut(Table);
            if (filterColumns != null && filterColumns.Length > 0) {
                LCd<Lym> conditions = new LCd<Lym>();
                for (int i = 0; i < filterColumns.Length; i++) {
                    object value = filterValues[i];
                    if (value is string) {
                        conditions.Add(new Lye((LAy)new LPF(filterColumns[i]), (Lsy)1, (LAy)new gtV((gtB)2, (string)value)));
                    } else if (value is LAy) {
                        conditions.Add(new Lye((LAy)new LPF(filterColumns[i]), (Lsy)1, (LAy)value));
                    }
                }
                delete.jz(gtF.F((System.Collections.Generic.IList<Lym>)conditions, (LPn)1));
            }
            return delete;
        }
        /// <summary>
        /// values runs parallel to columns. A null becomes gtV(gtX.w()), a string becomes a
        /// literal, and a gtV such as a placeholder is used as it is. A value of any other type
        /// leaves its column out of the insert.
        /// </summary>
        protected internal LPH BuildInsert(string[] columns, object[] values) {
            LPH insert = new LPH((XC)null);
            insert.ut(Table);
            Lyk<LAP> fields = new Lyk<LAP>(columns.Length);
            for (int i = 0; i < columns.Length; i++) {
                object value = values[i];
                if (value == null) {
                    fields.Add(new LPF(columns[i], (LAy)new gtV(gtX.w())));
                } else if (value is string) {
                    fields.Add(new LPF(columns[i], (LAy)new gtV((gtB)2, (string)value)));
                } else if (value is gtV) {
                    fields.Add(new LPF(columns[i], (LAy)(gtV)value));
                }
            }
            insert.jI(fields);
            return insert;
        }
        protected internal LyH CreateColumn(string name, string type, string size) {
            LyH column = new LyH();
            column.ccw = name;
            column.r = type;
            column.L = size;
            return column;
        }
        /// <summary>
        /// Null and DBNull fall back to the default here, as in the boolean and integer readers.
        /// </summary>
        protected internal string GetString(Xy reader, int index, string defaultValue) {
            object cell = reader.tf(index, 16);
            string value = (cell == (object)System.DBNull.Value) ? null : (string)cell;
            if (value == null) {
                return defaultValue;
            }
            return value;
        }
        /// <summary>
        /// Null or DBNull gives defaultValue. Any other cell is unboxed to bool, which throws if
        /// the cell holds another type.
        /// </summary>
        protected internal bool GetBoolean(Xy reader, int index, bool defaultValue) {
            object value = reader.tf(index, 3);
            if (value == null || value == (object)System.DBNull.Value) {
                return defaultValue;
            }
            return (bool)value;
        }
        protected internal int GetInt32(Xy reader, int index, int defaultValue) {
            object value = reader.tf(index, 11);
            if (value == null || value == (object)System.DBNull.Value) {
                return defaultValue;
            }
            return (int)value;
        }
        /// <summary>
        /// Does nothing when CacheDuration is zero or less, or when createTime is not a kU.
        /// Otherwise it throws LXn once creation time plus duration is strictly below now. With
        /// creation 1000 and duration 500, a now of 1500 passes and 1501 throws.
        /// </summary>
        protected internal void CheckExpiration(object createTime) {
            if (this.CacheDuration > 0L && createTime is kU) {
                long now = kU.P().PE();
                if (((kU)createTime).PE() + this.CacheDuration < now) {
                    throw new LXn("DbMetadataStorage", "Cache is expired.");
                }
            }
        }
        /// <summary>
        /// Returns a new collection with the parameters that placeholders in the statement's Su()
        /// tree refer to. With no statement or no tree, it returns an empty one.
        /// </summary>
        protected internal gOC CollectParameters(LAn statement, gOC parameters) {
            if (statement == null || statement.Su() == null) {
                return new gOC(0);
            }
            gOC used = new gOC();
            CollectParameters((LAy)statement.Su(), parameters, used);
            return used;
        }
        /// <summary>
        /// Recurses into n() before i() on LyU nodes. A Lye contributes its C() when that is a gtV,
        /// or the gtV items of an LPI; other nodes are ignored. Only the first parameter matching a
        /// name is added, and a name used twice is added twice.
        /// </summary>
        protected internal void CollectParameters(LAy node, gOC parameters, gOC used) {
            LyU binary = node as LyU;
            if (binary != null) {
                CollectParameters(binary.n(), parameters, used);
                CollectParameters(binary.i(), parameters, used);
                return;
            }
            Lye comparison = node as Lye;
            if (comparison == null) {
                return;
            }
            gtV value = comparison.C() as gtV;
            if (value != null) {
                string name = value.k();
                // When jd.tP(name) is true the name is kept as is, so name[0] is read only
                // otherwise. A name starting with '@' goes through OFI.B(name, 1) before the jd.We
                // comparison.
                name = jd.tP(name) ? name : name[0] == '@' ? OFI.B(name, 1) : name;
                for (int i = 0; i < parameters.a(); i++) {
                    if (jd.We(name, parameters.d(i).P())) {
                        used.Add(parameters.d(i));
                        break;
                    }
                }
                return;
            }
            LPI list = comparison.C() as LPI;
            if (list != null) {
                LAy[] items = list.T();
                for (int i = 0; i < items.Length; i++) {
                    gtV item = items[i] as gtV;
                    if (item == null) {
                        continue;
                    }
                    string name = item.k();
                    name = jd.tP(name) ? name : name[0] == '@' ? OFI.B(name, 1) : name;
                    for (int j = 0; j < parameters.a(); j++) {
                        if (jd.We(name, parameters.d(j).P())) {
                            used.Add(parameters.d(j));
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Table must be set before the two builders below run, because both pass it to ut. Columns
        /// is created here, so subclasses call this before adding columns.
        /// </summary>
        protected void Initialize(gtt table, int columnCount) {
            Table = table;
            this.Columns = new Lyk<LyH>(columnCount);
            CreateStatement = CreateTableStatement();
            ClearStatement = CreateClearStatement();
        }
        /// <summary>
        /// Receives the Columns list as it stands when Initialize runs, before any subclass has
        /// added to it.
        /// </summary>
        private Lyz CreateTableStatement() {
            Lyz create = new Lyz((XC)null);
            create.ut(Table);
            create.d(this.Columns);
            return create;
        }
        private LPg CreateClearStatement() {
            LPg clear = new LPg((XC)null);
            clear.ut(Table);
            return clear;
        }
    }
}
