/*
 * Reads PostgreSQL functions and procedures, with their parameters, from pg_proc, or from
 * pg_proc_info when Olc.K is set. The constructor builds a query whose optional columns depend on
 * the connection's version values and on Olc.K. vG reads those same columns back under the same
 * conditions, so the query and the reader must change together. For each row, vG resolves the
 * argument type names, modes and names. It builds a parameter list holding a return value or
 * result-set entries plus the arguments. It then adds the procedure to the result and passes the
 * procedure with its parameters to the callback.
 */
using System;

namespace frp240r
{
    internal sealed class Ozr : OzV
    {
        /// <summary>
        /// These direction codes are stored in each TOr. ParamInput and ParamInputOutput are the
        /// two that CreateParameter marks as input.
        /// </summary>
        private const int ParamInput = 1;

        private const int ParamInputOutput = 2;

        private const int ResultColumn = 3;

        private const int ParamOutput = 4;

        private const int ReturnValue = 5;

        /// <summary>
        /// Name/value pairs shared by every instance. cursorProperties are added to refcursor
        /// parameters, and recordProperties to procedures whose return type is record.
        /// </summary>
        private static JMJ<string> cursorProperties;

        private static JMJ<string> recordProperties;

        /// <summary>
        /// Kept so that vG can skip the read when only procedures are requested and the server
        /// lacks prokind.
        /// </summary>
        private bool includeProcedures;

        private bool includeFunctions;

        static Ozr()
        {
            cursorProperties = new JMJ<string>();
            cursorProperties.Add("iscursor");
            cursorProperties.Add("yes");
            recordProperties = new JMJ<string>();
            recordProperties.Add("isrecord");
            recordProperties.Add("yes");
        }

        protected internal Ozr(string schemaPattern, string procPattern, OGV connection, bool procedures, bool functions) : base(BuildQuery(schemaPattern, procPattern, connection, procedures, functions), connection)
        {
            includeProcedures = procedures;
            includeFunctions = functions;
        }

        private static string BuildQuery(string schemaPattern, string procPattern, OGV connection, bool procedures, bool functions)
        {
            int majorVersion = connection.eT();
            int minorVersion = connection.eb();
            // Column positions 0 to 8 are fixed. proargnames is at 9, proargmodes at 10,
            // proallargtypes at 11 and prokind at 12, and vG reads them at the same indexes.
            // prokind lands at 12 because every case that adds it also adds the three columns
            // before it.
            OKc query = new OKc("SELECT current_database(), n.nspname, p.proname, pronargs, proretset, p.prorettype, proargtypes, p.prosrc, n.oid");
            if (majorVersion >= 8 || Olc.K)
            {
                query.NH(", proargnames");
                // Modes and the full argument type list are read when majorVersion is above 8,
                // when minorVersion is at least 1, or when Olc.K is set.
                if (majorVersion > 8 || minorVersion >= 1 || Olc.K)
                {
                    query.NH(", proargmodes, proallargtypes");
                }
            }
            if (majorVersion >= 11 || Olc.K)
            {
                query.NH(", prokind");
            }
            query.NH("\nFROM    pg_catalog.pg_namespace n\n").NH(Olc.K ? "JOIN    pg_catalog.pg_proc_info p\n" : "JOIN    pg_catalog.pg_proc p\n").NH("ON      p.pronamespace = n.oid\n");
            bool hasSchemaFilter = false;
            bool hasNameFilter = false;
            // A schema pattern replaces the connection's eo and eS lists; those lists are applied
            // only when no pattern is given.
            if (!cJ.vm(schemaPattern))
            {
                q(query.NH("WHERE "), "nspname", schemaPattern, "n.");
                hasSchemaFilter = true;
            }
            else
            {
                string[] includedSchemas = connection.eo();
                if (includedSchemas != null)
                {
                    B(query.NH("WHERE "), "n.", includedSchemas, true);
                    hasSchemaFilter = true;
                }
                string[] excludedSchemas = connection.eS();
                // If both lists are set, this second branch joins its condition with AND.
                if (excludedSchemas != null)
                {
                    B(query.NH(hasSchemaFilter ? " AND " : "WHERE "), "n.", excludedSchemas, false);
                    hasSchemaFilter = true;
                }
            }
            if (!cJ.vm(procPattern))
            {
                q(query.NH(hasSchemaFilter ? " AND " : "WHERE "), "proname", procPattern, "p.");
                hasNameFilter = true;
            }
            // prokind exists from PostgreSQL 11, where 'f' marks functions and 'p' procedures.
            // With neither flag set, no kind filter is added and rows of every kind are returned.
            if (majorVersion >= 11 || Olc.K)
            {
                if (procedures || functions)
                {
                    query.NH((hasSchemaFilter || hasNameFilter) ? " AND " : "WHERE ");
                    if (procedures && functions)
                    {
                        query.NH("p.prokind IN ('f', 'p')");
                    }
                    else
                    {
                        query.NH("p.prokind = ").NH(functions ? "'f'" : "'p'");
                    }
                }
            }
            string sql = query.ToString();
            return (sql);
        }

        public TOc[] vG(TNV<TOc, TOr[]> callback)
        {
            int serverVersion = V().eT();
            // Without prokind, procedures cannot be told apart from functions. A request for
            // procedures alone therefore returns an empty array before any row is read.
            if (includeProcedures && !includeFunctions && serverVersion < 11 && !Olc.K)
            {
                return (new TOc[0]);
            }
            FJ(-1);
            JMJ<TOc> procedures = new JMJ<TOc>();
            try
            {
                while (Jv())
                {
                    string catalog = (string)(d(0));
                    string schema = (string)(d(1));
                    string procName = (string)(d(2));
                    int argCount = (int)Ge(3, 11);
                    bool returnsSet = (bool)Ge(4, 3);
                    string returnType = (string)Ge(5, 16);
                    bool isProcedure = false;
                    string argTypes = (string)FF(6);
                    string source = (string)FF(7);
                    string namespaceOid = (string)Ge(8, 16);
                    string[] argNames = null;
                    int[] argModes = null;
                    string[] argTypeNames = null;
                    // proargtypes holds only the input argument OIDs, separated by spaces. The
                    // all-types list read below replaces it when usable and then sets argCount, so
                    // output arguments are counted too.
                    argTypeNames = ResolveTypeNames(argTypes, new string[argCount], true);
                    if (serverVersion >= 8 || Olc.K)
                    {
                        if (serverVersion > 8 || V().eb() >= 1 || Olc.K)
                        {
                            string modes = (string)FF(10);
                            string allArgTypes = (string)FF(11);
                            argTypeNames = ResolveTypeNames(allArgTypes, argTypeNames, false);
                            argCount = argTypeNames.Length;
                            // Modes are parsed against the new argCount; a modes value that is not
                            // in { } form yields ParamInput for every argument.
                            argModes = this.ParseArgumentModes(argCount, modes);
                        }
                        else
                        {
                            argModes = DefaultArgumentModes(argCount);
                        }
                        string names = (string)FF(9);
                        // ParseArgumentNames can return more names than argCount; the loop below
                        // uses only the first argCount of them.
                        argNames = this.ParseArgumentNames(argCount, names);
                    }
                    if (serverVersion >= 11 || Olc.K)
                    {
                        string kind = (string)FF(12);
                        isProcedure = cJ.DE(kind, "p");
                    }
                    // Below the version checks, names and modes are never read, so defaults fill
                    // them: $1, $2 and so on, with ParamInput for each argument.
                    if (object.ReferenceEquals(argNames, null))
                    {
                        argNames = DefaultArgumentNames(argCount);
                    }
                    if (object.ReferenceEquals(argModes, null))
                    {
                        argModes = DefaultArgumentModes(argCount);
                    }
                    string returnTypeName = V().P(returnType, true);
                    // -99 is used when cJ.vm flags the return type name. Combined with proretset,
                    // it selects the result-column path below.
                    int returnDataType = (cJ.vm(returnTypeName)) ? -99 : OzH.d(returnTypeName, V().pX(), V().pT());
                    JMJ<TOr> parameters = new JMJ<TOr>();
                    JMJ<TOr> resultColumns = null;
                    int position = 1;
                    TJz[] columns = null;
                    string procType = (isProcedure) ? "PROCEDURE" : "FUNCTION";
                    JMJ<string> properties = new JMJ<string>();
                    // Record-returning procedures carry the recordProperties pair ahead of their
                    // own pairs.
                    if (cJ.DE(returnTypeName, "record"))
                    {
                        foreach (string property in recordProperties)
                        {
                            properties.Add(property);
                        }
                    }
                    // The list is built as name, value pairs, and CreateParameter relies on that
                    // order when it prefixes the names.
                    properties.Add("nsOid");
                    properties.Add(namespaceOid);
                    properties.Add("procType");
                    properties.Add(procType);
                    properties.Add("procSource");
                    properties.Add(source);
                    properties.Add("procId");
                    properties.Add(cJ.c());
                    // Errors from V().dG are swallowed, so a failed lookup falls back to a single
                    // returnSet result column at position 1.
                    if (returnsSet && returnDataType == -99)
                    {
                        try
                        {
                            try
                            {
                                columns = V().dG(schema, System.Convert.ToString(returnType));
                            }
                            catch (Exception)
                            {
                            }
                            if (columns != null && columns.Length > 0)
                            {
                                resultColumns = new JMJ<TOr>();
                                // Result columns are numbered after the arguments. Nothing has
                                // been added yet, so position is 1: with two arguments, the
                                // arguments take 1 and 2 and the columns take 3, 4 and so on.
                                int columnPosition = position + argCount;
                                foreach (TJz column in columns)
                                {
                                    string typeName = column.bb("native type");
                                    TOr parameter = CreateParameter(columnPosition++, catalog, schema, procName, column.R(), column.W(), ResultColumn, typeName, properties, false);
                                    resultColumns.Add(parameter);
                                }
                            }
                            else
                            {
                                TOr parameter = CreateParameter(position++, catalog, schema, procName, "returnSet", returnDataType, ResultColumn, returnTypeName, properties, false);
                                parameters.Add(parameter);
                            }
                        }
                        finally
                        {
                            // V().ey() runs after this lookup whether it succeeded or not, and
                            // runs again for the whole read in the outer finally.
                            V().ey();
                        }
                    }
                    else if (!cJ.vm(returnTypeName) && !cJ.DE(returnTypeName, "void"))
                    {
                        // Procedures get no return entry. A function returning setof integer, for
                        // example, gets 'return setof integer' at position 1 with direction
                        // ReturnValue.
                        if (!isProcedure)
                        {
                            TOr parameter = CreateParameter(position++, catalog, schema, procName, (returnsSet) ? "return setof " + returnTypeName : "return " + returnTypeName, returnDataType, ReturnValue, returnTypeName, properties, false);
                            parameters.Add(parameter);
                        }
                    }
                    // Argument entries follow any return entry, so their positions start at 2 when
                    // one was added and at 1 otherwise. Type names that cJ.vm flags get data type
                    // -99.
                    for (int i = 0; i < argCount; i++)
                    {
                        string typeName = argTypeNames[i];
                        int dataType = (cJ.vm(typeName)) ? -99 : OzH.d(typeName, V().pX(), V().pT());
                        TOr parameter = CreateParameter(position++, catalog, schema, procName, argNames[i], dataType, argModes[i], typeName, properties, argModes[i] == ParamInput || argModes[i] == ParamInputOutput);
                        parameters.Add(parameter);
                    }
                    // Result columns are appended last, which matches the positions they were
                    // given.
                    if (!object.ReferenceEquals(resultColumns, null))
                    {
                        foreach (TOr parameter in resultColumns)
                        {
                            parameters.Add(parameter);
                        }
                    }
                    TOc procedure = new TOc(catalog, schema, procName, procType, source, properties);
                    procedures.Add(procedure);
                    // Each procedure reaches the callback as soon as its row is read, before the
                    // full array is returned.
                    callback.u(procedure, parameters.W());
                };
            }
            finally
            {
                V().ey();
            }
            TOc[] result = procedures.W();
            return (result);
        }

        private TOr CreateParameter(int ordinal, string catalog, string schema, string procName, string paramName, int dataType, int direction, string typeName, JMJ<string> properties, bool isInput)
        {
            // The key joins the catalog, schema, procedure and parameter name, with @ before the
            // parameter name.
            string format = "[{0}].[{1}].[{2}].[@{3}]";
            string key = cJ.WX(format, new string[] { catalog, schema, procName, paramName });
            int precision = WP.QT(dataType);
            int scale = WP.Qb(dataType);
            // The precision from WP.QT is passed through OzH.R together with the type name, and
            // the length is then derived from the returned precision.
            precision = OzH.R(V().pX(), V().pT(), typeName, precision, scale);
            int length = WP.L(WP.Y(dataType, precision), precision);
            string typeLabel = WP.QC(dataType);
            bool isCursor = cJ.DE(typeName, "refcursor");
            JMJ<string> parameterProperties = new JMJ<string>();
            if (!object.ReferenceEquals(properties, null))
            {
                // Even indexes get the sp:: prefix and odd ones are copied as they are. Because vG
                // fills the list as name, value pairs, nsOid and its value become sp::nsOid and
                // the unchanged value.
                for (int index = 0; index < properties.Ty(); index++)
                {
                    string item = properties.XC(index);
                    parameterProperties.Add((index % 2 == 0) ? "sp::" + item : item);
                }
            }
            if (isCursor)
            {
                foreach (string item in cursorProperties)
                {
                    parameterProperties.Add(item);
                }
            }
            TOr parameter = new TOr(ordinal, key, catalog, schema, procName, paramName, direction, dataType, precision, length, scale, true, isInput, typeLabel, "", parameterProperties);
            TOr result = parameter;
            return (result);
        }

        private string[] ParseArgumentNames(int count, string names)
        {
            string[] parts, result;
            int unnamed, index;
            string name;
            string[] argNames;
            // A value that cJ.vm flags, or one not wrapped in { }, gives the $n defaults.
            if (cJ.vm(names))
            {
                argNames = DefaultArgumentNames(count);
            }
            else if (!(names.StartsWith("{") && names.EndsWith("}")))
            {
                argNames = DefaultArgumentNames(count);
            }
            else
            {
                names = OKV.Y(names, 1, names.Length - 1);
                if (cJ.vm(names))
                {
                    argNames = DefaultArgumentNames(count);
                }
                else
                {
                    parts = cJ.vN(names, ",");
                    if (object.ReferenceEquals(parts, null))
                    {
                        argNames = DefaultArgumentNames(count);
                    }
                    else
                    {
                        // The result has at least count entries and grows to the number of parts.
                        // Unnamed entries are numbered by their own counter, not by position: for
                        // count 3 with part x followed by two parts that cJ.vm flags, the names
                        // are x, $1, $2; with x, a flagged part and y, they are x, $1, y.
                        count = Math.Max(count, parts.Length);
                        result = new string[count];
                        unnamed = 1;
                        index = 0;
                        while (index < count)
                        {
                            name = (index < parts.Length) ? parts[index] : "";
                            if (cJ.vm(name))
                            {
                                name = "$" + unnamed++;
                            }
                            result[index] = name;
                            index++;
                        };
                        argNames = result;
                    }
                }
            }
            return (argNames);
        }

        private string[] DefaultArgumentNames(int count)
        {
            // A count of 3 gives $1, $2, $3; a count of 0 gives an empty array.
            string[] names = new string[count];
            int index = 1;
            while (index <= count)
            {
                names[index - 1] = "$" + index;
                index++;
            };
            string[] result = names;
            return (result);
        }

        private string[] ResolveTypeNames(string typeOids, string[] fallback, bool spaceSeparated)
        {
            // Any value that cannot be split falls back to the given array. The input-only list is
            // separated by spaces, while the full list arrives in { } form with commas.
            if (cJ.vm(typeOids))
            {
                return (fallback);
            }
            string[] parts = null;
            if (spaceSeparated)
            {
                parts = cJ.vN(typeOids, " ");
            }
            else
            {
                if (!(typeOids.StartsWith("{") && typeOids.EndsWith("}")))
                {
                    return (fallback);
                }
                typeOids = OKV.Y(typeOids, 1, typeOids.Length - 1);
                if (cJ.vm(typeOids))
                {
                    return (fallback);
                }
                parts = cJ.vN(typeOids, ",");
            }
            if (object.ReferenceEquals(parts, null))
            {
                return (fallback);
            }
            // The result length follows the parts, not the fallback, which is how argCount grows
            // to include output arguments.
            int count = parts.Length;
            string[] typeNames = new string[count];
            int index = 0;
            while (index < count)
            {
                // A lookup that throws leaves its slot null instead of stopping the read.
                try
                {
                    string typeOid = parts[index];
                    string typeName = V().P(typeOid, true);
                    typeNames[index] = typeName;
                }
                catch (Exception)
                {
                }
                index++;
            };
            return (typeNames);
        }

        private int[] ParseArgumentModes(int count, string modes)
        {
            string[] parts;
            int[] result;
            int index, mode;
            if (cJ.vm(modes))
            {
                return (DefaultArgumentModes(count));
            }
            else if (!(modes.StartsWith("{") && modes.EndsWith("}")))
            {
                return (DefaultArgumentModes(count));
            }
            else
            {
                modes = OKV.Y(modes, 1, modes.Length - 1);
                if (cJ.vm(modes))
                {
                    return (DefaultArgumentModes(count));
                }
                else
                {
                    parts = cJ.vN(modes, ",");
                    if (object.ReferenceEquals(parts, null))
                    {
                        return (DefaultArgumentModes(count));
                    }
                    else
                    {
                        // The returned length is the number of parts, not count. The letters map
                        // as i to ParamInput, o to ParamOutput, b to ParamInputOutput and t to
                        // ReturnValue; any other letter gives 0.
                        count = parts.Length;
                        result = new int[count];
                        index = 0;
                        while (index < count)
                        {
                            mode = 0;
                            if (cJ.DE(parts[index], "i"))
                            {
                                mode = ParamInput;
                            }
                            else if (cJ.DE(parts[index], "o"))
                            {
                                mode = ParamOutput;
                            }
                            else if (cJ.DE(parts[index], "b"))
                            {
                                mode = ParamInputOutput;
                            }
                            if (cJ.DE(parts[index], "t"))
                            {
                                mode = ReturnValue;
                            }
                            result[index] = mode;
                            index++;
                        };
                        return (result);
                    }
                }
            }
        }

        private int[] DefaultArgumentModes(int count)
        {
            // Used whenever the modes are unknown, so every argument is treated as input.
            int[] modes = new int[count];
            int index = 0;
            while (index < count)
            {
                modes[index] = ParamInput;
                index++;
            };
            int[] result = modes;
            return (result);
        }
    }
}
