/*
 * Reads functions and procedures from pg_proc, together with a parameter list for each one.
 * BuildSql chooses the selected columns from the version numbers passed in, and ReadProcedures
 * repeats the same version tests so the column indices it reads match what was selected. For each
 * row it resolves argument type oids to names and parses argument names and modes from their array
 * text. It then builds a return or result-set parameter plus one parameter per argument, and
 * records the procedure and its parameters in the supplied map. Missing or malformed array text
 * falls back to default names and modes.
 */
namespace frp200W
{
    internal sealed class ProceduresQuery : JlM
    {
        /// <summary>
        /// These are shared key/value lists. CursorProperties goes to every parameter whose native
        /// type is refcursor, and the same instance is handed to each one. RecordProperties is
        /// copied into a procedure's properties when its return type is record.
        /// </summary>
        private static Uxx<string> CursorProperties;
        private static Uxx<string> RecordProperties;

        static ProceduresQuery()
        {
            CursorProperties = new Uxx<string>();
            CursorProperties.Add("iscursor");
            CursorProperties.Add("yes");
            RecordProperties = new Uxx<string>();
            RecordProperties.Add("isrecord");
            RecordProperties.Add("yes");
        }

        protected internal ProceduresQuery(string schema, string procedureName, JxR connection) : base(BuildSql(schema, procedureName, connection.br(), connection.bD()), connection)
        {
        }

        private static string BuildSql(string schema, string procedureName, int majorVersion, int minorVersion)
        {
            PHR sql = new PHR("SELECT current_database(), n.nspname, p.proname, pronargs, proretset, p.prorettype, proargtypes, p.prosrc, n.oid");
            // Columns 0 to 8 are always selected. proargnames is added at index 9 from major
            // version 8; proargmodes and proallargtypes are added at 10 and 11 from 8.1 on, and
            // for any minor version from 9. prokind is added at 12 from 11. For 8.0 only index 9
            // is added.
            if (majorVersion >= 8)
            {
                sql.vR(", proargnames");
                if (!(majorVersion <= 8 && minorVersion < 1))
                {
                    sql.vR(", proargmodes, proallargtypes");
                }
            }
            if (majorVersion >= 11)
            {
                sql.vR(", prokind");
            }
            sql.vR("\nFROM    pg_catalog.pg_namespace n\n").vR("JOIN    pg_catalog.pg_proc p\n").vR("ON      p.pronamespace = n.oid\n");
            bool hasSchema = false;
            bool hasName = false;
            if (!bV.yb(schema))
            {
                JlM.V(sql.vR("WHERE "), "nspname", schema, "n.");
                hasSchema = true;
            }
            if (!bV.yb(procedureName))
            {
                JlM.V(sql.vR(hasSchema ? " AND " : "WHERE "), "proname", procedureName, "p.");
                hasName = true;
            }
            // From version 11, prokind limits the rows to normal functions ('f') and procedures
            // ('p'), which leaves out aggregates and window functions.
            if (majorVersion >= 11)
            {
                // The connective depends on whether an earlier filter has already opened the WHERE
                // clause.
                sql.vR(hasSchema || hasName ? " AND " : "WHERE ");
                sql.vR("p.prokind IN ('f', 'p')");
            }
            return sql.ToString();
        }

        public UdS[] ReadProcedures(PUT<UdS, UdH[]> parameters)
        {
            this.yE(-1);
            Uxx<UdS> procedures = new Uxx<UdS>();
            try
            {
                while (this.JP())
                {
                    string catalog = (string) K(0);
                    string schema = (string) K(1);
                    string name = (string) K(2);
                    int argCount = (int) this.TT(3, 11);
                    bool returnsSet = (bool) this.TT(4, 3);
                    string returnTypeOid = (string) this.TT(5, 16);
                    bool isProcedure = false;
                    string argTypes = (string) yC(6);
                    string source = (string) yC(7);
                    string namespaceOid = (string) this.TT(8, 16);
                    string[] argNames = null;
                    int[] argModes = null;
                    // proargtypes is a space-separated list that covers input arguments only, so
                    // its names set the first pass. When that text is empty, the fallback array of
                    // argCount nulls is returned.
                    string[] argTypeNames = ResolveTypeNames(argTypes, new string[argCount], true);
                    int majorVersion = u().br();
                    if (majorVersion >= 8)
                    {
                        // On 8.1 and later, a non-empty proallargtypes replaces the input-only
                        // list, and argCount grows to include the output arguments. When
                        // proallargtypes is empty, the earlier names and count stay. On 8.0 every
                        // argument gets the default mode.
                        if (!(majorVersion <= 8 && u().bD() < 1))
                        {
                            string modes = (string) yC(10);
                            string allTypes = (string) yC(11);
                            argTypeNames = ResolveTypeNames(allTypes, argTypeNames, false);
                            argCount = argTypeNames.Length;
                            argModes = ParseArgumentModes(argCount, modes);
                        }
                        else
                        {
                            argModes = DefaultArgumentModes(argCount);
                        }
                        string names = (string) yC(9);
                        argNames = ParseArgumentNames(argCount, names);
                    }
                    // Only version 11 and later rows carry prokind, so on older servers every row
                    // is reported as a FUNCTION.
                    if (majorVersion >= 11)
                    {
                        string kind = (string) yC(12);
                        isProcedure = bV.KL(kind, "p");
                    }
                    // Servers before 8 have no name or mode columns, so both fall back to defaults
                    // sized by argCount.
                    if (argNames == null)
                    {
                        argNames = DefaultArgumentNames(argCount);
                    }
                    if (argModes == null)
                    {
                        argModes = DefaultArgumentModes(argCount);
                    }
                    string returnType = u().Io(returnTypeOid);
                    // An empty type name becomes -99, and that code together with returnsSet
                    // selects the result-set branch below.
                    int returnTypeCode = bV.yb(returnType) ? -99 : JlI.w(returnType, -1);
                    Uxx<UdH> columns = new Uxx<UdH>();
                    Uxx<UdH> resultColumns = null;
                    int position = 1;
                    UHS[] resultSetColumns = null;
                    // A set-returning function with an empty return type name tries to expand its
                    // result into columns. Any exception from that lookup is swallowed, which
                    // leaves resultSetColumns null and produces one "returnSet" parameter instead.
                    if (returnsSet && returnTypeCode == -99)
                    {
                        try
                        {
                            try
                            {
                                resultSetColumns = u().x(schema, System.Convert.ToString(returnTypeOid));
                            }
                            catch (System.Exception)
                            {
                            }
                            if (resultSetColumns != null && resultSetColumns.Length > 0)
                            {
                                resultColumns = new Uxx<UdH>();
                                // position is still 1 at this point, so result columns are
                                // numbered after the arguments. With 2 arguments and 3 result
                                // columns, the arguments get 1 and 2 and the result columns get 3,
                                // 4 and 5.
                                int resultPosition = position + argCount;
                                foreach (UHS resultColumn in resultSetColumns)
                                {
                                    string nativeType = resultColumn.OG("native type");
                                    UdH column = CreateParameter(resultPosition++, catalog, schema, name, resultColumn.u(), resultColumn.F(), 3, nativeType);
                                    resultColumns.Add(column);
                                }
                            }
                            else
                            {
                                UdH column = CreateParameter(position++, catalog, schema, name, "returnSet", returnTypeCode, 3, returnType);
                                columns.Add(column);
                            }
                        }
                        finally
                        {
                            // Placed in a finally block so it runs whether the lookup above
                            // succeeds or throws.
                            u().bP();
                        }
                    }
                    else if (!bV.KL(returnType, "void") && !bV.KL(returnType, "record"))
                    {
                        UdH column = CreateParameter(position++, catalog, schema, name, "returnValue", returnTypeCode, 5, returnType);
                        columns.Add(column);
                    }
                    string procedureType = isProcedure ? "PROCEDURE" : "FUNCTION";
                    // argTypeNames, argNames and argModes are all indexed up to argCount, so each
                    // must hold at least that many entries.
                    for (int index = 0; index < argCount; index++)
                    {
                        string typeName = argTypeNames[index];
                        int typeCode = bV.yb(typeName) ? -99 : JlI.w(typeName, -1);
                        UdH column = CreateParameter(position++, catalog, schema, name, argNames[index], typeCode, argModes[index], typeName);
                        columns.Add(column);
                    }
                    // Result-set columns are appended after the arguments, which matches the
                    // positions given to them above.
                    if (resultColumns != null)
                    {
                        PHT<UdH> columnEnumerator = resultColumns.n();
                        try
                        {
                            while (columnEnumerator.MoveNext())
                            {
                                columns.Add(columnEnumerator.Current);
                            }
                        }
                        finally
                        {
                            if (columnEnumerator != null)
                            {
                                ((System.IDisposable) columnEnumerator).Dispose();
                            }
                        }
                    }
                    Uxx<string> properties = new Uxx<string>();
                    if (bV.KL(returnType, "record"))
                    {
                        PHT<string> propertyEnumerator = RecordProperties.n();
                        try
                        {
                            while (propertyEnumerator.MoveNext())
                            {
                                properties.Add(propertyEnumerator.Current);
                            }
                        }
                        finally
                        {
                            if (propertyEnumerator != null)
                            {
                                ((System.IDisposable) propertyEnumerator).Dispose();
                            }
                        }
                    }
                    // properties is a flat key/value list. The namespace oid is always added under
                    // nsOid, after the record pair when that pair is present.
                    properties.Add("nsOid");
                    properties.Add(namespaceOid);
                    UdS procedure = new UdS(catalog, schema, name, procedureType, source, (System.Collections.Generic.IList<string>) properties);
                    procedures.Add(procedure);
                    parameters.Y(procedure, columns.x());
                }
            }
            finally
            {
                // Runs once after all rows, even when reading a row throws.
                u().bP();
            }
            return procedures.x();
        }

        private UdH CreateParameter(int position, string catalog, string schema, string procedure, string parameterName, int typeCode, int direction, string nativeType)
        {
            string id = bV.vx("[{0}].[{1}].[{2}].[@{3}]", new string[] { catalog, schema, procedure, parameterName });
            int size = Qb.e(typeCode);
            int scale = Qb.K(typeCode);
            int precision = Qb.o(Qb.c(typeCode, size), size);
            string typeName = Qb.o(typeCode);
            // Only refcursor parameters receive the cursor properties; all other parameters get
            // null.
            bool isCursor = bV.KL(nativeType, "refcursor");
            return new UdH(position, id, catalog, schema, procedure, parameterName, direction, typeCode, size, precision, scale, true, false, typeName, "", isCursor ? CursorProperties : null);
        }

        /// <summary>
        /// Reads proargnames text such as {a,b}. Empty, unbraced or empty-bodied text gives the
        /// default names $1 to $n. The result is at least count long, and blank entries are
        /// numbered only among the unnamed ones. So if the split gives the single part a and count
        /// is 3, the names are a, $1, $2, unlike the positional defaults $1, $2, $3.
        /// </summary>
        private string[] ParseArgumentNames(int count, string names)
        {
            if (bV.yb(names))
            {
                return DefaultArgumentNames(count);
            }
            if (!(names.StartsWith("{") && names.EndsWith("}")))
            {
                return DefaultArgumentNames(count);
            }
            names = PHE.Y(names, 1, names.Length - 1);
            if (bV.yb(names))
            {
                return DefaultArgumentNames(count);
            }
            string[] parts = bV.Ku(names, ",");
            if (parts == null)
            {
                return DefaultArgumentNames(count);
            }
            string[] result = new string[System.Math.Max(count, parts.Length)];
            int unnamed = 1;
            for (int index = 0; index < result.Length; index++)
            {
                string part = index < parts.Length ? parts[index] : "";
                if (bV.yb(part))
                {
                    part = "$" + unnamed++;
                }
                result[index] = part;
            }
            return result;
        }

        /// <summary>
        /// Positional names $1 to $count; a count of 0 gives an empty array.
        /// </summary>
        private string[] DefaultArgumentNames(int count)
        {
            string[] result = new string[count];
            for (int number = 1; number <= count; number++)
            {
                result[number - 1] = "$" + number;
            }
            return result;
        }

        /// <summary>
        /// spaceSeparated selects the oidvector form "a b c"; otherwise the text must be a braced
        /// array such as {23,25}. Each oid is turned into a type name through the connection, and a
        /// lookup that throws leaves that entry null. Unusable text returns fallback unchanged, so
        /// the caller's array and count are kept.
        /// </summary>
        private string[] ResolveTypeNames(string typeOids, string[] fallback, bool spaceSeparated)
        {
            if (bV.yb(typeOids))
            {
                return fallback;
            }
            string[] oids;
            if (spaceSeparated)
            {
                oids = bV.Ku(typeOids, " ");
            }
            else
            {
                if (!(typeOids.StartsWith("{") && typeOids.EndsWith("}")))
                {
                    return fallback;
                }
                typeOids = PHE.Y(typeOids, 1, typeOids.Length - 1);
                if (bV.yb(typeOids))
                {
                    return fallback;
                }
                oids = bV.Ku(typeOids, ",");
            }
            if (oids == null)
            {
                return fallback;
            }
            string[] result = new string[oids.Length];
            for (int index = 0; index < oids.Length; index++)
            {
                try
                {
                    string oid = oids[index];
                    string typeName = u().Io(oid);
                    result[index] = typeName;
                }
                catch (System.Exception)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Maps each entry of a braced proargmodes array: i to 1, o to 4, b to 2 and t to 5, while
        /// any other letter, such as v, gives 0. The result has as many entries as the array, not
        /// count. count only sizes the default used when the text is empty or unbraced.
        /// </summary>
        private int[] ParseArgumentModes(int count, string modes)
        {
            if (bV.yb(modes))
            {
                return DefaultArgumentModes(count);
            }
            if (!(modes.StartsWith("{") && modes.EndsWith("}")))
            {
                return DefaultArgumentModes(count);
            }
            modes = PHE.Y(modes, 1, modes.Length - 1);
            if (bV.yb(modes))
            {
                return DefaultArgumentModes(count);
            }
            string[] parts = bV.Ku(modes, ",");
            if (parts == null)
            {
                return DefaultArgumentModes(count);
            }
            int[] result = new int[parts.Length];
            for (int index = 0; index < parts.Length; index++)
            {
                int mode = 0;
                if (bV.KL(parts[index], "i"))
                {
                    mode = 1;
                }
                else if (bV.KL(parts[index], "o"))
                {
                    mode = 4;
                }
                else if (bV.KL(parts[index], "b"))
                {
                    mode = 2;
                }
                if (bV.KL(parts[index], "t"))
                {
                    mode = 5;
                }
                result[index] = mode;
            }
            return result;
        }

        /// <summary>
        /// Every argument gets mode 1, the same value that is parsed for 'i'.
        /// </summary>
        private int[] DefaultArgumentModes(int count)
        {
            int[] result = new int[count];
            for (int index = 0; index < count; index++)
            {
                result[index] = 1;
            }
            return result;
        }
    }
}
