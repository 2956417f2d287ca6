/*
 * Binds the columns of a parsed query to field descriptions and supplies the static helpers those
 * bindings use. CEA receives the query schema through @is(CoC) first. It then receives each column
 * through @is(Con), which resolves the column's table to a lowercased key into the preloaded
 * schemas and dispatches on the column's kind to a Bind method that attaches a CoT. MapColumnName
 * then sets the name under which the column is exposed. CEp builds CAI and CAQ descriptions,
 * converts between type names and numeric type codes, strips table suffixes, parses the
 * pseudo-column option and picks where table schemas come from.
 */
namespace eo160m
{
    using amb;
    using ap;
    using System;

    internal class CEA : WZ
    {
        /// <summary>
        /// Table schemas keyed by lowercased table name; the lookups in this class lowercase the
        /// key first.
        /// </summary>
        private ClW<string, ZW> preloadedSchemas;
        private Xo conxImpl;
        private CyF clientInfo;
        /// <summary>
        /// These three strings are passed as the database, schema and table names of generated
        /// fields. serverHostName also stands in for a column's table when the column names none.
        /// </summary>
        private string channelId;
        private string serverConnId;
        private string serverHostName;
        /// <summary>
        /// Maps a lowercased column alias to a replacement exposed name; it is consulted in
        /// MapColumnName only when it has entries.
        /// </summary>
        private ClW<string, string> columnNameMap = new ClW<string, string>();
        private CoC querySchema;

        /// <summary>
        /// Uses the caller's schema map as given, so its keys must already be lowercased to be
        /// found by the lookups here.
        /// </summary>
        public CEA(Xo conxImpl, CyF clientInfo, string channelId, string serverConnId, string serverHostName, ClW<string, ZW> preloadedTableSchema)
        {
            this.conxImpl = conxImpl;
            this.clientInfo = clientInfo;
            this.channelId = channelId;
            this.serverConnId = serverConnId;
            this.serverHostName = serverHostName;
            this.preloadedSchemas = preloadedTableSchema;
        }

        /// <summary>
        /// Builds a one-entry schema map from a single schema, keyed by the schema's q(0) value
        /// when that value is non-empty and readable.
        /// </summary>
        public CEA(Xo conxImpl, CyF clientInfo, ZW preloadedTableSchema)
        {
            this.conxImpl = conxImpl;
            this.clientInfo = clientInfo;
            this.channelId = null;
            this.serverConnId = null;
            // Fallback key when the schema has no columns, q(0) is empty, or reading it throws HK.
            // For example, q(0) returning "Orders" gives the key "orders".
            this.serverHostName = "dummy";
            if (preloadedTableSchema.oE() > 0)
            {
                try
                {
                    string str = preloadedTableSchema.q(0);
                    if (!WI.pm(str))
                    {
                        this.serverHostName = str;
                    }
                }
                catch (HK)
                {
                }
            }
            this.preloadedSchemas = new ClW<string, ZW>();
            this.preloadedSchemas.m(this.serverHostName.ToLower(), preloadedTableSchema);
        }

        /// <summary>
        /// Builds a SELECT that lists every name from metaData.dM() in brackets; for example, names
        /// a and b with table T give SELECT [a], [b] FROM [T].
        /// </summary>
        public static CJH D(CFH metaData, string sTableName)
        {
            if (metaData == null)
            {
                throw CyE.I("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
            }
            ECv v = new ECv();
            foreach (string str in metaData.dM())
            {
                // The separator goes before every name except the first, since the buffer is still
                // empty at that point.
                if (v.j() > 0)
                {
                    v.da(", ");
                }
                v.da("[").da(str).da("]");
            }
            return CJH.j("SELECT " + v.ToString() + " FROM [" + sTableName + "]");
        }

        public static CJH b(ZW schema, string tn, bool alwaysSelectStar)
        {
            return g(schema, tn, alwaysSelectStar, null);
        }

        /// <summary>
        /// Builds the same SELECT shape from a schema. Each column is bracketed and prefixed by its
        /// catalog alias when query resolves the schema's q(i) to a catalog. It is followed by AS
        /// [alias] when D(i) differs from j(i). For example, column Id with alias Key and catalog
        /// alias o gives [o].[Id] AS [Key].
        /// </summary>
        public static CJH g(ZW schema, string tn, bool alwaysSelectStar, CoC query)
        {
            if (schema.oM())
            {
                throw CyE.I("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
            }
            ECv v = new ECv();
            for (int i = 0; i < schema.oE(); i++)
            {
                // With alwaysSelectStar set, only columns for which no(i) is true are listed.
                if (alwaysSelectStar && !schema.no(i))
                {
                    continue;
                }
                if (v.j() > 0)
                {
                    v.da(", ");
                }
                if ((query != null) && !WI.pm(schema.q(i)))
                {
                    CmI catalog = query.pr(schema.q(i));
                    if (catalog != null)
                    {
                        v.da("[").da(catalog.Y()).da("].");
                    }
                }
                string columnName = schema.j(i);
                string alias = schema.D(i);
                v.da("[").da(columnName).da("]");
                if (!columnName.Equals(alias))
                {
                    v.da(" AS [").da(alias).da("]");
                }
            }
            return CJH.j("SELECT " + v.ToString() + " FROM [" + tn + "]");
        }

        public static CJH D(ZW schema)
        {
            // Lists every column against the table name DUMMY.
            return b(schema, "DUMMY", false);
        }

        /// <summary>
        /// Works out the exposed name cot.L in stages, each later stage overriding the earlier
        /// ones: the field's own name, the columnNameMap entry for the lowercased alias, the
        /// schema's internalcolumnname property, the alias when client info knows the column, and
        /// the alias again under setting Of. It also records the client-info source column (H and
        /// M) and property (c and E).
        /// </summary>
        private void MapColumnName(Con column, ZW schema)
        {
            string mappedToColumnName;
            CoT cot = column.U();
            cot.L = cot.m().S();
            string str = column.t();
            // Null or empty names are normalized to "" so the later steps can use them as keys.
            if (WI.pm(cot.L))
            {
                cot.L = "";
            }
            if (WI.pm(str))
            {
                str = "";
            }
            // The alias is lowercased so that map and client-info lookups match regardless of
            // case.
            str = str.ToLower();
            if ((this.columnNameMap.l() > 0) && this.columnNameMap.ContainsKey(str))
            {
                cot.L = this.columnNameMap.K(str);
            }
            string tn = cot.m().g();
            if (WI.pm(tn))
            {
                // A field with no table of its own takes the query's table name, which requires
                // querySchema to be set.
                tn = this.querySchema.Y();
            }
            // The internal name applies only when there is a connection, setting Ql is enabled,
            // and the table name is non-empty and does not start with sys_. The schema must also
            // have the column with a non-empty internalcolumnname property.
            if ((this.conxImpl != null) && ((!WI.pm(tn) && EBQ.j.N(CAm.Ql)) && (!tn.ToLower().StartsWith("sys_") && (schema != null && schema.S(cot.L) && !WI.pm((mappedToColumnName = schema.Cn(cot.L, "internalcolumnname")))))))
            {
                cot.L = mappedToColumnName;
            }
            if (this.clientInfo != null)
            {
                cot.H = this.clientInfo.oy(str);
                if (cot.H != null)
                {
                    // M marks a client-info column; it is cleared again when its native type's
                    // iM() is true.
                    cot.M = true;
                    XQ nativeType = cot.H.@in();
                    if ((nativeType != null) && nativeType.iM())
                    {
                        cot.M = false;
                    }
                }
                else
                {
                    cot.M = false;
                }
                cot.c = this.clientInfo.ou(str);
                if (cot.c != null)
                {
                    cot.E = true;
                }
                else
                {
                    cot.E = false;
                }
                if (cot.H != null)
                {
                    // Any column known to client info is exposed under its lowercased alias,
                    // overriding the earlier stages.
                    cot.L = str;
                }
            }
            // Under setting Of, a column whose EC() is true is also exposed under its alias,
            // provided the query's table is not a system table per CEp.pw.
            if (EBQ.j.v(CAm.Of, false) && (((this.querySchema != null) && !CEp.pw(this.querySchema.Y())) && column.EC()))
            {
                cot.L = str;
            }
        }

        /// <summary>
        /// Catalog notifications need no work here; catalogs are resolved through querySchema
        /// instead.
        /// </summary>
        public void @is(CmI catalog)
        {
        }

        public void @is(CoC schema)
        {
            this.querySchema = schema;
        }

        /// <summary>
        /// Binds one column. It resolves the table name from the column's own K(), falling back to
        /// serverHostName, and then through a catalog alias to that catalog's c() name. It finds
        /// the preloaded schema under the lowercased name and dispatches on the column's kind.
        /// Every path must leave column.U() set or an error is raised; for example, a formula
        /// column unknown to client info stays unbound and fails that check.
        /// </summary>
        public void @is(Con column)
        {
            string str = (column == null) ? null : column.K();
            if (WI.pm(str))
            {
                str = this.serverHostName;
            }
            // Position of the column within the query's column list, passed on as the field
            // position.
            int num = this.querySchema.pf().IndexOf(column);
            ZW schema = null;
            if (!WI.pm(str))
            {
                CmI catalog = this.querySchema.pr(str);
                if (catalog != null)
                {
                    str = catalog.c();
                }
                string key = str.ToLower();
                if ((this.preloadedSchemas != null) && this.preloadedSchemas.ContainsKey(key))
                {
                    schema = this.preloadedSchemas.K(key);
                }
            }
            if (column is CJJ)
            {
                if (schema == null)
                {
                    // Table columns need a schema; an unknown table fails here rather than falling
                    // back.
                    throw CyE.I("MetadataSchemaMgr", "Unable to retrieve columns for table [{0}].", new object[] { str });
                }
                // Non-CJZ queries, and CJZ queries whose Eo() holds at least one item, bind
                // through the preloaded map. Only a CJZ with a null or empty Eo() binds directly
                // against the schema found above.
                if (!(this.querySchema is CJZ) || ((((CJZ) this.querySchema).Eo() != null) && (((CJZ) this.querySchema).Eo().e() >= 1)))
                {
                    this.BindPreloadedColumn(num, column, this.preloadedSchemas);
                }
                else
                {
                    this.BindTableColumn(num, column, schema);
                }
            }
            else if (column is CJo)
            {
                this.BindFormulaColumn(num, column, schema);
            }
            else if (column is CoZ)
            {
                this.BindConstantColumn(num, column);
            }
            else if (column is CJG)
            {
                this.BindOperationColumn(num, column);
            }
            else if (column is CmE)
            {
                CmU query = (CmU) ((CmE) column).EL();
                if (query != null)
                {
                    try
                    {
                        // Binds the subquery's own columns with this same instance before the
                        // outer column is bound.
                        query.R().pX(this);
                    }
                    catch (Exception exception)
                    {
                        throw new HK("", EUJ.c(exception));
                    }
                }
                // The subquery column itself gets a plain field built from its name and alias.
                column.N(new CoT(new CAI(column.D(), column.t(), -1, 0x7d0)));
            }
            if (column.U() == null)
            {
                throw CyE.I("MetadataSchemaMgr", "Unrecognized column [{0}] in query for table [{1}].", new object[] { column.D(), str });
            }
            // Name mapping runs last so that it sees the field just attached.
            this.MapColumnName(column, schema);
        }

        public void @is(Cor join)
        {
        }

        /// <summary>
        /// Copies the schema's field for the column, using the query position and the column's
        /// catalog alias. A column the schema lacks gets a bare field built from its name and
        /// alias.
        /// </summary>
        private void BindTableColumn(int position, Con column, ZW schema)
        {
            string name = column.D();
            string alias = null;
            CmI catalog = column.pV();
            if (catalog != null)
            {
                alias = catalog.Y();
            }
            if ((schema != null) && schema.S(name))
            {
                CAI onlyField = schema.A(name);
                column.N(new CoT(new CAI(position, onlyField.g(), alias, onlyField.S(), column.t(), onlyField)));
            }
            else
            {
                column.N(new CoT(new CAI(name, column.t())));
            }
        }

        private void BindPreloadedColumn(int position, Con column, ClW<string, ZW> preloadedTableSchema)
        {
            string name = column.K();
            if (WI.pm(name))
            {
                name = this.serverHostName;
            }
            CmI catalog = this.querySchema.pr(name);
            if (catalog != null)
            {
                name = catalog.c();
            }
            string key = name.ToLower();
            string str3 = null;
            CmI alias = column.pV();
            if (alias != null)
            {
                str3 = alias.Y();
            }
            if (preloadedTableSchema.ContainsKey(key))
            {
                ZW zw = preloadedTableSchema.K(key);
                string str4 = column.D();
                if ((zw != null) && zw.S(str4))
                {
                    CAI zi2 = zw.A(str4);
                    CAI onlyField = null;
                    // When querySchema.e() is true, the field is rebuilt member by member with one
                    // flag forced true, the catalog alias and the column alias; otherwise it is a
                    // positional copy.
                    if ((this.querySchema != null) && this.querySchema.e())
                    {
                        onlyField = new CAI(zi2.F(), zi2.c(), zi2.e(), zi2.v(), zi2.g(), str3, zi2.S(), column.t(), zi2.O(), zi2.P(), zi2.j(), zi2.R(), zi2.Z(), zi2.Fn(), zi2.FF(), zi2.Fc(), true, zi2.Fh(), zi2.Fv(), zi2.Fk(), zi2.FM(), zi2.Fg(), zi2.Fd());
                    }
                    else
                    {
                        onlyField = new CAI(position, zi2.g(), str3, zi2.S(), column.t(), zi2);
                    }
                    column.N(new CoT(onlyField));
                }
                else
                {
                    column.N(new CoT(new CAI(str4, column.t())));
                }
            }
        }

        /// <summary>
        /// Describes a formula column from the client-info data source column named by the column's
        /// alias; without such a column nothing is bound. The size starts from the connection
        /// default, the scale from 6 and the type from the native type's iE(), and each is refined
        /// according to the native type's kind.
        /// </summary>
        private void BindFormulaColumn(int position, Con column, ZW preloadedTableSchema)
        {
            string str3;
            Sp dataSourceColumn = (this.clientInfo == null) ? null : this.clientInfo.oy(column.t());
            if (dataSourceColumn != null)
            {
                XQ nativeType = dataSourceColumn.@in();
                string defaultSize = "" + this.GetDefaultColumnSize();
                CAI zi = null;
                ECU properties = new ECU();
                // A preloaded column with the same alias supplies the size and carries its
                // InternalTableName property into the field.
                if ((preloadedTableSchema != null) && preloadedTableSchema.m(null, column.t()))
                {
                    zi = preloadedTableSchema.R(null, column.t());
                    defaultSize = "" + zi.P();
                    string str = zi.c("InternalTableName");
                    if (!WI.pm(str))
                    {
                        properties.c("InternalTableName", str);
                    }
                }
                string scale = "" + 6;
                bool isReadOnly = false;
                int dataType = nativeType.iE();
                if (nativeType is XW)
                {
                    CJo resultColumn = (CJo) column;
                    Cod<Cov> functionArgs = resultColumn.j();
                    // Arguments 1 to 3 are evaluated into the matching slots, and slot 0 is left
                    // null.
                    Object[] objArray = new Object[functionArgs.e()];
                    try
                    {
                        if (functionArgs.e() >= 2)
                        {
                            objArray[1] = functionArgs.j(1).pB().m(null);
                        }
                        if (functionArgs.e() >= 3)
                        {
                            objArray[2] = functionArgs.j(2).pB().D(-1);
                        }
                        if (functionArgs.e() >= 4)
                        {
                            objArray[3] = functionArgs.j(3).pB().D(-1);
                        }
                        dataType = XW.t(objArray);
                        int precision = XW.b(objArray);
                        // A result of -1 from XW means no value, so the default is kept; for
                        // example, a precision of 10 makes the size "10".
                        if (precision > -1)
                        {
                            defaultSize = "" + precision;
                        }
                        int num5 = XW.W(objArray);
                        if (num5 > -1)
                        {
                            scale = "" + num5;
                        }
                    }
                    catch (Exception exception)
                    {
                        throw new HK("", EUJ.c(exception));
                    }
                    // The read-only flag comes from the preloaded schema's entry for the first
                    // column that the data source column refers to.
                    Con sourceColumn = (Con) dataSourceColumn.kz().j().j(0);
                    if ((preloadedTableSchema != null) && preloadedTableSchema.S(sourceColumn.D()))
                    {
                        isReadOnly = preloadedTableSchema.nX(sourceColumn.D());
                    }
                }
                else if (nativeType is CpT)
                {
                    Cod<Cov> odo2 = ((CJo) column).j();
                    if ((odo2 != null) && ((odo2.e() > 0) && (odo2.j(0) is CJT)))
                    {
                        CJT functionName = (CJT) odo2.j(0);
                        // An Ek() of 0 gives code 0x10 (string in pa), and any other value gives 8
                        // (double).
                        dataType = (functionName.Ek() == ((CJl) 0)) ? 0x10 : 8;
                    }
                }
                else if (nativeType is XH)
                {
                    try
                    {
                        dataType = XH.r((CJo) column, this.preloadedSchemas, preloadedTableSchema);
                    }
                    catch (Exception)
                    {
                        // If the derivation throws, the type falls back to code 0x10, a string.
                        dataType = 0x10;
                    }
                }
                else if ((dataType == -1) && ((nativeType is XS) || (nativeType is CTn)))
                {
                    Cod<Cov> args = ((CJo) column).j();
                    if (args.e() > 0)
                    {
                        Cov firstArg = args.j(0);
                        if (firstArg is Cmp)
                        {
                            CmA typeInfo = ((Cmp) firstArg).pB();
                            dataType = typeInfo.I();
                        }
                        else if (firstArg is CJJ)
                        {
                            CJJ oFColumn = (CJJ) firstArg;
                            if ((preloadedTableSchema != null) && preloadedTableSchema.S(oFColumn.D()))
                            {
                                dataType = preloadedTableSchema.Y(oFColumn.D());
                            }
                        }
                    }
                }
                // An unknown type uses the preloaded column's O() code when it has one; otherwise
                // it uses the marker that ph maps back to -1.
                if (dataType == -1)
                {
                    if ((zi != null) && (zi.O() != -1))
                    {
                        str3 = "" + CEp.pa(zi.O());
                    }
                    else
                    {
                        str3 = "DATA_TYPE_NOT_SPECIFIED";
                    }
                }
                else
                {
                    str3 = "" + CEp.pa(dataType);
                }
                // The field is built with position -1 and nullable true, then rewrapped with the
                // query position and the alias, then given the collected properties.
                CAI field = CEp.G(this.channelId, this.serverConnId, this.serverHostName, column.D(), defaultSize, -1, str3, isReadOnly, true, null, "This column is automatically generated and maps to the formula " + nativeType.ip(), null, scale, false, null, false);
                String t = column.t();
                field = new CAI(position, null, null, field.S(), t, field);
                field = new CAI(field, properties);
                column.N(new CoT(field));
            }
        }

        /// <summary>
        /// Describes a constant column from the client-info property named by its alias. Kind 4
        /// becomes int when Fp.P accepts its value and double when Fp.P throws, kind 3 becomes
        /// bool, and other kinds become string.
        /// </summary>
        private void BindConstantColumn(int position, Con column)
        {
            CmA dataSourceProperty = (this.clientInfo == null) ? null : this.clientInfo.ou(column.t());
            if (dataSourceProperty != null)
            {
                string str;
                if (dataSourceProperty.O() == ((Cmd) 4))
                {
                    str = "string";
                    try
                    {
                        Fp.P(dataSourceProperty.m(null));
                        str = "int";
                    }
                    catch (Exception)
                    {
                        str = "double";
                    }
                }
                else if (dataSourceProperty.O() == ((Cmd) 3))
                {
                    str = "bool";
                }
                else
                {
                    str = "string";
                }
                // The field is built with position -1 and nullable true.
                CAI field = CEp.G(this.channelId, this.serverConnId, this.serverHostName, column.t(), -1, str, false, true, "This column ia automatically generated and maps to a constant.");
                column.N(new CoT(field));
            }
        }

        /// <summary>
        /// Uses the same Ek() rule as CpT formulas, where 0 gives string and any other value gives
        /// double; the field is not nullable.
        /// </summary>
        private void BindOperationColumn(int position, Con column)
        {
            CJT operation = (CJT) ((CJG) column).EL();
            string str = CEp.pa((operation.Ek() == ((CJl) 0)) ? 0x10 : 8);
            CAI field = CEp.G(this.channelId, this.serverConnId, this.serverHostName, column.t(), -1, str, false, false, "This column ia automatically generated and maps to a operation column.");
            column.N(new CoT(field));
        }

        /// <summary>
        /// Reads the connection's defaultcolumnsize setting, uses "2000" when it is missing or
        /// empty, and parses the value with Fp.P.
        /// </summary>
        private int GetDefaultColumnSize()
        {
            string s = this.conxImpl.iw("defaultcolumnsize");
            if ((s == null) || (s.Length <= 0))
            {
                s = "2000";
            }
            return Fp.P(s);
        }
    }

    /// <summary>
    /// Static helpers for building field and parameter descriptions, converting type codes,
    /// handling table-name suffixes, parsing pseudo columns and selecting the schema source.
    /// </summary>
    internal class CEp
    {
        /// <summary>
        /// Separator between the pairs of the pseudo-column option.
        /// </summary>
        public static char[] R = new char[] { ';' };

        /// <summary>
        /// Short form with size "2000", empty radix and scale, no base or source column, and the
        /// key flag off.
        /// </summary>
        public static CAI G(string sDatabaseName, string sSchemaName, string sTableName, string sColumnName, int position, string sQueryDataType, bool isReadOnly, bool isNullable, string description)
        {
            return d(sDatabaseName, sSchemaName, sTableName, sColumnName, "2000", position, sQueryDataType, isReadOnly, isNullable, null, description, "", "", false, null, false, false, null, null);
        }

        public static CAI G(string sDatabaseName, string sSchemaName, string sTableName, string sColumnName, string defaultSize, int position, string sQueryDataType, bool isReadOnly, bool isNullable, string sBaseColumnName, string description, string radix, string scale, bool isKeyColumn, string sourceColumnName, bool autoIncrement)
        {
            return d(sDatabaseName, sSchemaName, sTableName, sColumnName, defaultSize, position, sQueryDataType, isReadOnly, isNullable, sBaseColumnName, description, radix, scale, isKeyColumn, sourceColumnName, autoIncrement, false, null, null);
        }

        /// <summary>
        /// Resolves the type name to a code with ph, and SA.r turns the code, size and scale into
        /// three numbers, the first being the precision. It then caps read-only strings and derives
        /// the key flags. For example, a read-only string of size 2000 with setting Ref at 0 gets
        /// precision 255, and a second number above 255 is lowered to 255 as well.
        /// </summary>
        public static CAI d(string sDatabaseName, string sSchemaName, string sTableName, string sColumnName, string defaultSize, int position, string sQueryDataType, bool isReadOnly, bool isNullable, string sBaseColumnName, string description, string radix, string scale, bool isKeyColumn, string sourceColumnName, bool autoIncrement, bool forceScalarArgs, string sInternalColumnName, ECU properties)
        {
            CXE cxe = new CXE();
            CFW cfw = new CFW(cxe);
            cfw.N(true);
            int dataType = ph(sQueryDataType);
            int[] numArray = SA.r(dataType, defaultSize, scale);
            int precisionToUse = numArray[0];
            int num3 = numArray[1];
            int num4 = numArray[2];
            if (isReadOnly && WI.FF("string", sQueryDataType))
            {
                int num5 = EBQ.j.v(CAm.Ref);
                if (num5 > 0)
                {
                    precisionToUse = Math.Min(num5, precisionToUse);
                }
                else
                {
                    precisionToUse = Math.Min(0xff, precisionToUse);
                    if (num3 > precisionToUse)
                    {
                        num3 = precisionToUse;
                    }
                }
            }
            // When a base column name is given, its EBl.W result decides the key flag; otherwise
            // writable non-nullable columns count as keys.
            bool isKey = (sBaseColumnName != null) ? EBl.W(sBaseColumnName) : (!isReadOnly && !isNullable);
            // A source column name is parsed with WI.K using default false; otherwise the flag is
            // set only for read-only nullable columns.
            bool flag2 = (sourceColumnName != null) ? WI.K(sourceColumnName, false) : (isReadOnly ? isNullable : false);
            // The field identifier is [table][column], for example [Orders][Id].
            return new CAI(position, WI.FK("[{0}][{1}]", new string[] { sTableName, sColumnName }), sDatabaseName, sSchemaName, sTableName, sColumnName, dataType, precisionToUse, num3, num4, SA.A(dataType, sQueryDataType), isKeyColumn, flag2, autoIncrement, isKey, isNullable, isReadOnly, forceScalarArgs, description, sInternalColumnName, properties);
        }

        /// <summary>
        /// Builds a bracketed pair, preferring cText and sText over the catalog and schema when
        /// they are non-empty.
        /// </summary>
        public static string r(string sCatalog, string cText, string sSchema, string sText)
        {
            string str = WI.pm(cText) ? sCatalog : cText;
            string str2 = WI.pm(sText) ? sSchema : sText;
            return WI.FK("[{0}][{1}]", new string[] { str, str2 });
        }

        public static CAQ N(string sDatabaseName, string sSchemaName, string sTableName, string sColumnName, string schemaType, string sQueryDataType, string defaultSize, string scale, string description, int position, ECU properties)
        {
            int caparamtype = 0;
            if (schemaType != null)
            {
                if (ECB.U(schemaType, "IN") || ECB.U(schemaType, "INPUT"))
                {
                    caparamtype = 1;
                }
                else if (ECB.U(schemaType, "OUT") || ECB.U(schemaType, "OUTPUT"))
                {
                    caparamtype = 4;
                }
                else if (ECB.U(schemaType, "INOUT"))
                {
                    caparamtype = 2;
                }
                else
                {
                    caparamtype = 0;
                }
            }
            if (WI.pm(sQueryDataType))
            {
                sQueryDataType = "string";
            }
            int dataType = ph(sQueryDataType);
            int[] numArray = SA.r(dataType, defaultSize, scale);
            int precision = numArray[0];
            int num4 = numArray[1];
            int num5 = numArray[2];
            return new CAQ(position, "[" + sDatabaseName + "][" + sSchemaName + "][" + sTableName + "][@" + sColumnName + "]", sDatabaseName, sSchemaName, sTableName, sColumnName, caparamtype, dataType, precision, num4, num5, true, SA.A(dataType, sQueryDataType), description, properties);
        }

        /// <summary>
        /// Converts a type name to a code. Null gives 13. An xs: prefix is dropped, and a System.
        /// prefix is dropped with the rest lowercased, so System.Int32 becomes int32 and gives 11.
        /// Unrecognized names give 0x10, the string code, and DATA_TYPE_NOT_SPECIFIED gives -1.
        /// </summary>
        public static int ph(string asqltype)
        {
            if (asqltype == null)
            {
                return 13;
            }
            if (asqltype.StartsWith("xs:"))
            {
                asqltype = ECB.S(asqltype, 3);
            }
            else if (asqltype.StartsWith("System."))
            {
                asqltype = ECB.S(asqltype, 7).ToLower();
            }
            if (ECB.U(asqltype, "string"))
            {
                return 0x10;
            }
            if (ECB.U(asqltype, "int") || (ECB.U(asqltype, "integer") || ECB.U(asqltype, "int32")))
            {
                return 11;
            }
            if (ECB.U(asqltype, "long") || ECB.U(asqltype, "int64"))
            {
                return 12;
            }
            if (ECB.U(asqltype, "short") || ECB.U(asqltype, "int16"))
            {
                return 10;
            }
            if (ECB.U(asqltype, "bool") || ECB.U(asqltype, "boolean"))
            {
                return 3;
            }
            if (ECB.U(asqltype, "float") || ECB.U(asqltype, "real"))
            {
                return 15;
            }
            if (ECB.U(asqltype, "double"))
            {
                return 8;
            }
            if (ECB.U(asqltype, "decimal"))
            {
                return 7;
            }
            if (ECB.U(asqltype, "datetime") || ECB.U(asqltype, "timestamp"))
            {
                return 6;
            }
            if (ECB.U(asqltype, "date"))
            {
                return 5;
            }
            if (ECB.U(asqltype, "time") || ECB.U(asqltype, "timespan"))
            {
                return 0x11;
            }
            if (ECB.U(asqltype, "DATA_TYPE_NOT_SPECIFIED"))
            {
                return -1;
            }
            return 0x10;
        }

        /// <summary>
        /// Inverse of ph for the codes listed. Any other code, including -1 and 13, yields string;
        /// for example, pa(ph("integer")) is "int".
        /// </summary>
        public static string pa(int iqlType)
        {
            string str;
            switch (iqlType)
            {
                case 16:
                    return "string";

                case 11:
                    return "int";

                case 12:
                    return "long";

                case 10:
                    return "short";

                case 3:
                    return "bool";

                case 15:
                    return "float";

                case 8:
                    return "double";

                case 7:
                    return "decimal";

                case 6:
                    return "datetime";

                case 5:
                    return "date";

                case 0x11:
                    return "time";
            }
            str = "string";
            return str;
        }

        /// <summary>
        /// Returns scale 6 for decimal and double, and 0 otherwise.
        /// </summary>
        public static int pM(string type)
        {
            if (WI.FF("decimal", type) || WI.FF("double", type))
            {
                return 6;
            }
            return 0;
        }

        public static bool pd(string sTableName)
        {
            // Both sides are lowercased, so a suffix such as #CACHE matches too.
            return sTableName.ToLower().EndsWith("#Cache".ToLower());
        }

        public static bool pG(string sTableName)
        {
            return sTableName.ToLower().EndsWith("#Temp".ToLower());
        }

        public static bool ps(string sTableName)
        {
            return sTableName.ToLower().EndsWith("#Deleted".ToLower());
        }

        /// <summary>
        /// Removes the first matching suffix in the order #Cache, #Deleted, #Temp, so Orders#Cache
        /// gives Orders. Otherwise it cuts the name at the first occurrence of the IY setting when
        /// that setting is non-empty.
        /// </summary>
        public static string pf(string sTableName)
        {
            if (pd(sTableName))
            {
                return ECB.v(sTableName, 0, sTableName.Length - "#Cache".Length);
            }
            if (ps(sTableName))
            {
                return ECB.v(sTableName, 0, sTableName.Length - "#Deleted".Length);
            }
            if (pG(sTableName))
            {
                return ECB.v(sTableName, 0, sTableName.Length - "#Temp".Length);
            }
            string str = EBQ.j.Y(CAm.IY, "");
            if (!str.Equals(""))
            {
                int index = sTableName.IndexOf(str);
                if (index > -1)
                {
                    return ECB.v(sTableName, 0, index);
                }
            }
            return sTableName;
        }

        /// <summary>
        /// Parses the option and keeps the entries for the given table or for table *.
        /// </summary>
        public static CGr<CEd> l(string scanPseudo, string tableName)
        {
            CGr<CEd> gr = pX(scanPseudo);
            CGr<CEd> gr2 = new CGr<CEd>();
            ECI<CEd> enumerator = gr.j();
            try
            {
                while (enumerator.MoveNext())
                {
                    CEd p = enumerator.Current;
                    if (WI.FF(tableName, p.u) || p.u.Equals("*"))
                    {
                        gr2.Add(p);
                    }
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            return gr2;
        }

        /// <summary>
        /// Parses table=column,column pairs separated by ';'; empty input gives an empty list.
        /// </summary>
        public static CGr<CEd> pX(string scanPseudo)
        {
            CGr<CEd> gr = new CGr<CEd>();
            if (WI.pm(scanPseudo))
            {
                return gr;
            }
            foreach (string str in WI.F(scanPseudo, true, new string(R)))
            {
                string[] strArray = ECB.m(str, "=");
                // Each pair must split on = into exactly two parts, otherwise the option is
                // rejected.
                if (strArray.Length != 2)
                {
                    throw CyE.I("ConnectionStringException", "Invalid value for Pseudo Columns connection option [{0}]. Expected 'name=value' pairs.", new object[] { scanPseudo });
                }
                // A * table name adds one kind-2 entry that covers every table and column, and
                // stops parsing the remaining pairs.
                if (strArray[0].Equals("*"))
                {
                    CEd ed = new CEd();
                    ed.w = "*";
                    ed.i = (CEB) 2;
                    ed.u = "*";
                    gr.Add(ed);
                    break;
                }
                string[] strArray2 = WI.FI(strArray[1], ',');
                int index = 0;
                while (index < strArray2.Length)
                {
                    CEd ed2;
                    // Column * is kind 2, a column containing a dash is kind 1 with its dashes
                    // removed, and others are kind 0. For example, Orders=Id,-Total,* gives
                    // (Orders,Id,0), (Orders,Total,1) and (Orders,*,2).
                    CEB ceb = strArray2[index].Equals("*") ? (CEB) 2 : (strArray2[index].Contains("-") ? (CEB) 1 : (CEB) 0);
                    if (ceb != (CEB) 0)
                    {
                        ed2 = new CEd();
                        ed2.w = (strArray2[index].IndexOf('-') > -1) ? strArray2[index].Replace("-", "") : strArray2[index];
                        ed2.i = ceb;
                        ed2.u = strArray[0];
                    }
                    else
                    {
                        ed2 = new CEd();
                        ed2.w = strArray2[index];
                        ed2.i = ceb;
                        ed2.u = strArray[0];
                    }
                    gr.Add(ed2);
                    index++;
                }
            }
            return gr;
        }

        public static CEQ U(string sSchemaLocation, lG fileUtilities, string sTableName)
        {
            if (((sTableName != null) && (sTableName.Length > 0)) && ps(sTableName))
            {
                return CEQ.D;
            }
            string str = "sys_tablecolumns.rsd";
            string path = WI.b(sSchemaLocation, str);
            if ((sTableName != null) && (sTableName.Length > 0))
            {
                string str3 = sTableName + ".rsd";
                string str4 = "";
                try
                {
                    // If WI.b throws, str4 stays empty and only fileUtilities is checked for the
                    // table file.
                    str4 = WI.b(sSchemaLocation, str3);
                }
                catch (Exception)
                {
                }
                if (((str4.Length > 0) && WI.I(str4)) || fileUtilities.t(str3))
                {
                    return CEQ.F;
                }
            }
            if (!WI.pm(sSchemaLocation))
            {
                return (WI.I(path) || fileUtilities.t(str)) ? CEQ.@is : (b(sSchemaLocation, fileUtilities) ? CEQ.D : CEQ.F);
            }
            // Without a schema location, only fileUtilities is consulted for sys_tablecolumns.rsd.
            return fileUtilities.t(str) ? CEQ.@is : (b(sSchemaLocation, fileUtilities) ? CEQ.D : CEQ.F);
        }

        public static bool b(string sSchemaLocation, lG fileUtilities)
        {
            string str = "sys_data.rsd";
            string path = WI.b(sSchemaLocation, str);
            // True when sys_data.rsd exists under a non-empty schema location, or when
            // fileUtilities reports it.
            return (!WI.pm(sSchemaLocation) && WI.I(path)) ? true : fileUtilities.t(str);
        }

        /// <summary>
        /// True for a matching column name whose entry is not dash-marked (kind 1), and for any
        /// entry of kind 2, which covers every column.
        /// </summary>
        public static bool e(CGr<CEd> scanFailureColumns, string columnName)
        {
            // Returns at the first matching entry.
            ECI<CEd> enumerator = scanFailureColumns.j();
            try
            {
                while (enumerator.MoveNext())
                {
                    CEd p = enumerator.Current;
                    if ((WI.FF(p.w, columnName) && (p.i != (CEB) 1)) || (p.i == (CEB) 2))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            return false;
        }

        public static bool pw(string sName)
        {
            // Matches the name with WI.FF against a fixed set of system table names; MapColumnName
            // uses this to keep system-table queries out of the Of alias stage.
            return WI.FF("sys_catalogs", sName) || WI.FF("sys_schemas", sName) || WI.FF("sys_tables", sName) || WI.FF("sys_views", sName) || WI.FF("sys_tablesviews", sName) || WI.FF("sys_tablecolumns", sName) || WI.FF("sys_viewcolumns", sName) || WI.FF("sys_procedures", sName) || WI.FF("sys_procedureparameters", sName) || WI.FF("sys_keycolumns", sName) || WI.FF("sys_connection_props", sName) || WI.FF("sys_sqlinfo", sName) || WI.FF("sys_querystats", sName) || WI.FF("sys_call", sName) || WI.FF("sys_sps", sName) || WI.FF("sys_spparams", sName) || WI.FF("sys_data", sName) || WI.FF("sys_transaction", sName) || WI.FF("sys_connect", sName) || WI.FF("sys_disconnect", sName);
        }

        /// <summary>
        /// Returns a new array of the same length holding Fu() of each field.
        /// </summary>
        internal static CAI[] py(CAI[] iFields)
        {
            CAI[] ziArray = new CAI[iFields.Length];
            for (int i = 0; i < iFields.Length; i++)
            {
                ziArray[i] = iFields[i].Fu();
            }
            return ziArray;
        }
    }
}
