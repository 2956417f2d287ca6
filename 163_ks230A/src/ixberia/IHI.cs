/*
 * Builds column descriptions for one table from resource metadata. wC looks up the table's
 * settings and stores them in fields, then passes this instance into a request. After that it
 * appends any leftover finder pseudo-columns and hands the collected list k to IKP.a. RD walks the
 * metadata level by level: it first gathers finder parameters and parent key columns, then turns
 * each attribute of the last level into a column. Every column goes through the widest s overload,
 * which reads shared fields such as writeOption, finderParameters, attributeIndexes, x and a to
 * set its flags, so those must be filled before any column is added.
 */
namespace ixberia
{
    /// <summary>
    /// Builds the column metadata of a table from the resource description of the service.
    /// </summary>
    internal class IHI : IKK, Rs
    {
        /// <summary>
        /// Session of the current wC call; s reads connection.BZ() for every column, so wC must set
        /// this before any column is built.
        /// </summary>
        private jU connection;
        protected internal WIP n;

        /// <summary>
        /// When true, RD also reads attribute finders on level 0, and BuildColumnPath puts
        /// resourcePath in front of attribute names unless writeOption is set.
        /// </summary>
        private bool hasParentResource;
        /// <summary>
        /// When set, finder parameters are taken at the level whose index equals the resource path
        /// part count instead of level 0, and QualifyRepeatedName and BuildColumnPath leave names
        /// unprefixed.
        /// </summary>
        private bool writeOption;
        /// <summary>
        /// Its '.'-separated parts set pathDepth in RD and supply the segments BuildColumnPath puts
        /// in front of finder key names.
        /// </summary>
        private string resourcePath;

        /// <summary>
        /// The order matters: the fields read by RD, L and s are filled before the request that
        /// receives this instance runs, and the finder pseudo-columns are added only after
        /// request.Z().
        /// </summary>
        public virtual void wC(jU session, GZU command, IKF context)
        {
            IIG output = context.G();
            connection = session;
            string tableName = output.AT("TableName");
            // n is the table entry that every later XJ lookup in this class reads from.
            n = As.G((Pd)session, session.BZ(), OG.Yn(output.AT("SchemaName"), session.ws()), tableName, true, true);

            // initializing Metadata
            string tablePath = n.XJ(IHN.tS);
            string parentTable = OG.Yn(n.XJ(IHN.R), "");
            hasParentResource = !OG.BU(n.XJ(IHN.R));
            resourcePath = OG.Yn(n.XJ(IHN.v), "");
            r = OG.hJ(OG.Yn(n.XJ(IHN.ebi), ""), ",");
            writeOption = OG.YS(n.XJ(IHN.I), false);
            // L runs after the metadata fields are set but before useSimpleNames is read, so an
            // override can use or change those fields.
            L();
            useSimpleNames = session.gZ("usesimplenames", false);

            // get request path
            string requestPath = OG.BU(n.XJ(IHN.a)) ? n.XJ(IHN.m) : n.XJ(IHN.a);
            RN request = IHN.t(output, this, requestPath, true);
            // A top table is resolved through its own path; a child table is resolved through its
            // parent table's path.
            if (OG.BU(parentTable))
            {
                IHN.j(session, request, tablePath + "/" + IHN.K, true);
            }
            else
            {
                IHN.j(session, request, parentTable + "/" + IHN.K, true);
            }

            request.Z();

            // special columns for attribute finders
            if (finderParameters.b() > 0 && hasAttributeFinders)
            {
                // RD removes each entry it merges into a real column, so only finders still held
                // here get a pseudo-column; each one is equality-only and carries its collected
                // finder values.
                foreach (string finderName in OG.hN(finderParameters))
                {
                    IjG finder = (IjG)finderParameters.c(finderName);
                    // create equality pseudo-column for find
                    s(finder.s, false, finder.x, finderName, finderName, finderName, true, "=", false, true, true, false, finder.d.ToString(), false);
                }
            }
            output.Uh().Pw("*");
            output.Uh().PV(new IYF());

            // if the child aggregate is reachable with CU Reference number attribute
            if (IHN.ebl.ContainsKey(OG.Bf(OG.Yn(n.XJ(IHN.R), ""))))
            {
                // create pseudo-column to map child aggregates with parent table
                s("CUReferenceNumber", false, "integer", "CUReferenceNumber", "CUReferenceNumber", "Maps the child aggregates with Parent tables.", false, "", false, false, false, false, "", true);
            }
            // Builds the metadata
            IKP.a(k, output);
        }

        public virtual void L()
        {
        }

        // extract columns definitions from metadata
        public virtual void RD(IIG c)
        {
            IRT metadata = c.Uh();

            // pathDepth starts at the resource path part count and is post-decremented each time a
            // UniqId column is made. With three parts the calls are K(3), then K(2), then K(1). It
            // stays 0 when r is null or when OG.BU holds for the first part.
            int pathDepth = 0;
            string[] pathParts = new string[0];
            if (r != null)
            {
                pathParts = OG.hJ(resourcePath, ".");
                pathDepth = !OG.BU(pathParts[0]) ? pathParts.Length : 0;
            }

            // Each level is one metadata prefix produced by ToMetadataPath, outermost first; the
            // last level is the table's own resource.
            string[] levels = OG.hJ(ToMetadataPath(n.XJ("other:metadataxpath")), ";");
            // Write finders parameters
            bool finderAdded = false;
            for (int level = 0; level < levels.Length; level++)
            {
                // complete path for finders and attributes resources
                string prefix = levels[level];
                if (!OG.YI(prefix, ""))
                {
                    prefix += ".";
                }
                // Get all finders
                string[] finders = metadata.PB(prefix + "collection.finders.*.name");
                for (int index = 0; index < finders.Length; index++)
                {
                    bool isAttributeFinder = OG.i(finders[index], "attribute", false);
                    // attribute finders are only read on the last level or on the top level of a child resource
                    if (isAttributeFinder && level != levels.Length - 1 && !(hasParentResource && level == 0))
                    {
                        continue;
                    }

                    // primary key finders
                    if (!isAttributeFinder && OG.YI(metadata.Pg(finders[index]), "PrimaryKey") && level != levels.Length - 1)
                    {
                        string[] finderParts = OG.hJ(finders[index], ".");
                        string finderPath = prefix + "collection.finders." + finderParts[finderParts.Length - 2] + ".";
                        string[] keyNames = metadata.PB(finderPath + "attributes.*.name");
                        for (int key = 0; key < keyNames.Length; key++)
                        {
                            string attributePath = finderPath + "attributes." + key;
                            // get Description of attribute to use in pseudo-column
                            string description = OG.Yn(metadata.Pg(attributePath + ".annotations.description"), "");
                            string[] prefixParts = OG.hJ(prefix, ".");
                            // On the top level the parent name comes from IHN.R; on deeper levels
                            // it is the second-to-last part of prefix.
                            string parentName = OG.YI(prefix, "") ? n.XJ(IHN.R) : prefixParts[prefixParts.Length - 2];
                            string keyName = metadata.Pg(attributePath + ".name");
                            // The parent key is queryable with the full operator list and is named
                            // parent plus key; for example, Order and Id give OrderId.
                            G(parentName + keyName, true, ResolveDataType(metadata, key, finderPath), keyName, BuildColumnPath(keyName, true, prefixParts), description, true, "=,!=,<,>,<=,>=,Like,IS,IS_NOT,IN", true, writeOption, false);
                            // A UniqId companion column is added only when the combined name is
                            // listed in r.
                            if (OG.YG(r, parentName + keyName) > -1)
                            {
                                G(parentName + "UniqId", true, "String", K(pathDepth--, pathParts), BuildColumnPath(keyName, true, prefixParts), description + " Use this column's value for insert, update and delete operations, wherever applicable, instead of " + parentName + keyName + ".", true, "=", true, writeOption, false);
                            }
                        }
                    }

                    // Without writeOption, finder parameters come from level 0; with it, they come
                    // from the level whose index equals pathParts.Length.
                    if ((level == 0 && !writeOption) || (writeOption && level == pathParts.Length))
                    {
                        // Add special Finder parameter, only once for the top table.
                        if (!finderAdded)
                        {
                            IjG finderParameter = new IjG();
                            finderParameter.x = "String";
                            finderParameter.s = "Finder";
                            finderParameters.i("finder", finderParameter);
                            finderAdded = true;
                        }

                        // collect the attribute finders
                        if (isAttributeFinder)
                        {
                            hasAttributeFinders = true;
                            string parameterName = OG.Bf(metadata.Pg(finders[index]));
                            IjG parameter;
                            // Several finders can share one attribute, so an existing entry is
                            // reused and their values accumulate.
                            if (finderParameters.ContainsKey(parameterName))
                            {
                                parameter = (IjG)finderParameters.c(parameterName);
                            }
                            else
                            {
                                parameter = new IjG();
                                parameter.x = OG.Yn(metadata.Pg(OG.QS(finders[index], "name", "format")), metadata.Pg(OG.QS(finders[index], "name", "type")));
                                parameter.s = OG.BP(metadata.Pg(finders[index]));
                            }
                            // Appends finderName=attribute and adds a ';' separator only when
                            // values are already held; for example, two finders on Name yield
                            // ByName=Name;ByCode=Name.
                            parameter.F((parameter.d.H() == 0 ? "" : ";") + metadata.Pg(finders[index].Substring(0, finders[index].IndexOf(".attributes")) + ".name") + "=" + metadata.Pg(finders[index]));
                            finderParameters.i(parameterName, parameter);
                        }
                    }
                }
            }

            // key attributes of the primary key finder of the last level
            string lastPrefix = levels[levels.Length - 1];
            if (!OG.YI(lastPrefix, ""))
            {
                lastPrefix += ".";
            }
            // Keeps a single blank entry when the last level has no PrimaryKey finder; if several
            // exist, the last one processed wins.
            string[] keyAttributes = new string[] { "" };
            foreach (string finderName in metadata.PB(lastPrefix + "collection.finders.*.name"))
            {
                if (OG.YI(metadata.Pg(finderName), "PrimaryKey"))
                {
                    string[] finderParts = OG.hJ(finderName, ".");
                    string[] keyNames = metadata.PB(lastPrefix + "collection.finders." + finderParts[finderParts.Length - 2] + ".attributes.*.name");
                    keyAttributes = new string[keyNames.Length];
                    for (int index = 0; index < keyNames.Length; index++)
                    {
                        keyAttributes[index] = metadata.Pg(keyNames[index]);
                    }
                }
            }

            // count the attributes of the other levels that share a name
            string[] attributeNames = OG.kg(metadata.PB(lastPrefix + "attributes.*.name"));
            // Counts how often each name appears on levels other than the last;
            // QualifyRepeatedName uses this count to decide how many parent names to prefix.
            WNL<string, int> nameCounts = new WNL<string, int>();
            for (int level = 0; level < levels.Length; level++)
            {
                string levelPath = levels[level];
                // Skips the last level itself, and skips every level when OG.BU holds for
                // lastPrefix.
                if (OG.YI(levelPath + ".", lastPrefix) || OG.BU(lastPrefix))
                {
                    continue;
                }
                foreach (string attributeName in metadata.PB((OG.BU(levelPath) ? levelPath : levelPath + ".") + "attributes.*.name"))
                {
                    string name = OG.Bf(metadata.Pg(attributeName));
                    if (nameCounts.ContainsKey(name))
                    {
                        nameCounts.v(name, nameCounts.u(name) + 1);
                    }
                    else
                    {
                        nameCounts.v(name, 1);
                    }

                    // Records the level indexes for each name; s writes them into the IHN.ta
                    // property.
                    if (attributeIndexes.ContainsKey(name))
                    {
                        attributeIndexes.u(name).Add(level);
                    }
                    else
                    {
                        GqI<int> indexes = new GqI<int>();
                        indexes.Add(level);
                        attributeIndexes.v(name, indexes);
                    }
                }
            }

            // columns of the last level
            for (int index = 0; index < attributeNames.Length; index++)
            {
                string attributePath = lastPrefix + "attributes." + index;
                string description = OG.Yn(metadata.Pg(attributePath + ".annotations.description"), "");
                bool queryable = OG.YS(metadata.Pg(attributePath + ".queryable"), false);
                bool updatable = OG.YS(metadata.Pg(attributePath + ".updatable"), false);
                string columnName = metadata.Pg(attributePath + ".name");
                if (OG.BU(columnName))
                {
                    continue;
                }

                // A column is a key when it matches an attribute of the last level's PrimaryKey
                // finder.
                bool isKey = OG.QG(keyAttributes, columnName, true);
                string parameterName = OG.Bf(columnName);
                string operators = queryable ? "=,!=,<,>,<=,>=,Like,IS,IS_NOT,IN" : "";
                if (finderParameters.ContainsKey(parameterName))
                {
                    // the attribute finder becomes part of the column
                    string finderValues = ((IjG)finderParameters.c(parameterName)).d.ToString();
                    // Removing the entry stops wC from emitting a second pseudo-column for this
                    // finder.
                    finderParameters.Remove(parameterName);
                    s(columnName, isKey, ResolveDataType(metadata, index, lastPrefix), QualifyRepeatedName(nameCounts, columnName, lastPrefix), BuildColumnPath(columnName, false, null), description, queryable, operators, false, false, true, false, finderValues, updatable);
                }
                else
                {
                    s(columnName, isKey, ResolveDataType(metadata, index, lastPrefix), QualifyRepeatedName(nameCounts, columnName, lastPrefix), BuildColumnPath(columnName, false, null), description, queryable, operators, false, false, false, updatable);
                }

                // Key columns listed in r also get an equality-only String UniqId column, whose
                // source is the context key path built by K.
                if (isKey && OG.YG(r, columnName) > -1)
                {
                    s(OG.i(columnName, "Id", true) ? OG.QS(columnName, "Id", "UniqId") : columnName + "UniqId", true, "String", K(pathDepth--, pathParts), BuildColumnPath(columnName, false, null), description + " Use this column's value in insert, update and delete operations, wherever applicable, instead of " + columnName, queryable, "=", false, false, false, false);
                }
            }

            // An explicit IHN.U column list takes precedence over discovered child pseudo-columns;
            // each listed name becomes a String column tied to a child table of the same name.
            if (!OG.BU(n.XJ(IHN.U)))
            {
                foreach (string columnName in OG.hJ(OG.Yn(n.XJ(IHN.U), ""), ","))
                {
                    s(columnName, false, "String", columnName, columnName, columnName, false, "", false, false, false, false, "", true, columnName);
                }
            }
            else if (IHN.ebl.ContainsKey(OG.Bf(OG.Yn(n.XJ(IHN.R), ""))) || IHN.ebl.ContainsKey(OG.Bf(n.n())))
            {
                // create pseudo-columns for the child tables
                foreach (string childPath in metadata.PB(lastPrefix + "children.*.discrColumntype"))
                {
                    string[] childParts = OG.hJ(childPath, ".");
                    string[] tableParts = OG.hJ(OG.Yn(n.XJ(IHN.tS), ""), ".");
                    // Only children whose part count is two or three above that of the table path
                    // are used.
                    if (childParts.Length == tableParts.Length + 3 || childParts.Length == tableParts.Length + 2)
                    {
                        string[] linkParts = OG.hJ(metadata.Pg(OG.QS(childPath, "discrcolumntype", "links.0.href")), "/");
                        // The child name is the second-to-last part of the first link's href;
                        // children named attachments are skipped.
                        string childName = linkParts[linkParts.Length - 2];
                        if (!OG.i(childName, "attachments", true))
                        {
                            s(childName, false, "String", childName, childName, "This column can only be used for Insert. For update and delete, use child table's operations, if applicable.", false, "", false, false, false, false, "", true, childName);
                        }
                    }
                }
            }
        }

        /*
         * Prefixes a repeated attribute name with the names of its parent resources.
         */
        private string QualifyRepeatedName(WNL<string, int> nameCounts, string name, string path)
        {
            string key = OG.Bf(name);
            // The name is returned unchanged for writes, when nameCounts.G() is 0, when the name
            // is not counted, or when the path is blank.
            if (nameCounts.G() == 0 || !nameCounts.ContainsKey(key) || OG.BU(path) || writeOption)
            {
                return name;
            }

            int count = nameCounts.u(key);
            IVq builder = new IVq();
            string[] paths = OG.hJ(n.XJ(IHN.ebf), ";");
            string[] segments = OG.hJ(paths[paths.Length - 1], "/");
            // Starting at the second-to-last segment of the last IHN.ebf path and moving left, one
            // segment per count is inserted at position 0. With segments ending Order, Line, Item
            // and a count of 2, the result is Order.Line.name.
            for (int position = segments.Length - 2; count > 0; count--, position--)
            {
                builder.eR(0, segments[position] + ".");
            }
            return builder.ToString() + name;
        }

        /*
         * Builds the path of a column in the response.
         */
        private string BuildColumnPath(string name, bool fromFinder, string[] pathParts)
        {
            // Attribute columns of a child table are read under resourcePath, except when writing.
            if (!fromFinder)
            {
                return hasParentResource && !writeOption ? resourcePath + "." + name : name;
            }
            // Finder keys whose first prefix part is empty use the bare name.
            if (pathParts[0].Equals(""))
            {
                return name;
            }

            IVq builder = new IVq();
            string[] segments = OG.hJ(resourcePath, ".");
            // count runs 1, 3, 5 and so on, so three prefix parts add one resourcePath segment and
            // five add two.
            for (int count = 1, position = 0; count < pathParts.Length; count += 2, position++)
            {
                builder.PD(segments[position]).PD(".");
            }
            builder.PD(name);
            return builder.ToString();
        }

        protected internal string K(int depth, string[] pathParts)
        {
            IVq builder = new IVq();
            if (depth == 1)
            {
                // JSON document is collection itself; just use items.<attr_name> path.
                builder.PD("items.");
            }
            else if (depth == 2)
            {
                if (r.Length == 3)
                {
                    builder.PD("json.items.");
                }
                else
                {
                    builder.PD(pathParts[0]).PD(".items.");
                }
            }
            else if (depth == 3)
            {
                builder.PD("json.items.");
            }
            builder.PD("@context.key");
            return builder.ToString();
        }

        /// <summary>
        /// Forwards to the twelve-argument s with isFinderParameter set to false.
        /// </summary>
        protected internal void G(string name, bool isKey, string dataType, string source, string path, string description, bool queryable, string operators, bool isFinderKey, bool forWrites, bool updatable)
        {
            s(name, isKey, dataType, source, path, description, queryable, operators, isFinderKey, forWrites, false, updatable);
        }

        /// <summary>
        /// Forwards with option set to false and finderValues set to null.
        /// </summary>
        protected internal void s(string name, bool isKey, string dataType, string source, string path, string description, bool queryable, string operators, bool isFinderKey, bool forWrites, bool isFinderParameter, bool updatable)
        {
            s(name, isKey, dataType, source, path, description, queryable, operators, isFinderKey, forWrites, isFinderParameter, false, null, updatable);
        }

        /// <summary>
        /// Forwards with childTable set to null.
        /// </summary>
        protected internal void s(string name, bool isKey, string dataType, string source, string path, string description, bool queryable, string operators, bool isFinderKey, bool forWrites, bool isFinderParameter, bool option, string finderValues, bool updatable)
        {
            s(name, isKey, dataType, source, path, description, queryable, operators, isFinderKey, forWrites, isFinderParameter, option, finderValues, updatable, null);
        }

        protected internal virtual void s(string name, bool isKey, string dataType, string source, string path, string description, bool queryable, string operators, bool isFinderKey, bool forWrites, bool isFinderParameter, bool option, string finderValues, bool updatable, string childTable)
        {
            IKq.vj column = new IKq.vj();
            column.K(connection.BZ());
            column.E(n.t());
            column.H(n.n());
            // Updatable columns store their own name under IHN.J.
            if (updatable)
            {
                column.G(IHN.J, name);
            }

            // Only the first character can change: it goes through OG.Be when OG.BU holds for
            // childTable, or when IHN.Y is blank and IHN.ebl.G() is 0. The rest of the name is
            // kept as is.
            string columnName = string.Concat(OG.BU(childTable) || OG.BU(n.XJ(IHN.Y)) && IHN.ebl.G() == 0 ? OG.Be(IVR.G(name, 0, 1)) : IVR.G(name, 0, 1), IVR.K(name, 1));
            // W receives true unless the table is in IHN.ebl and the column is updatable.
            column.W(!IHN.ebl.ContainsKey(OG.Bf(n.n())) || !updatable);
            // list of columns for SELECT *
            eav.Add(OG.Bf(columnName));

            // Switch to simple column names, if connection option is set.
            if (useSimpleNames)
            {
                columnName = OG.BY(columnName);
            }

            column.j(columnName);

            // Mark attribute as the unique key if in the given list of attributes.
            if (!isKey && x.ContainsKey(OG.Bf(n.n())) && OG.QG((string[])x.c(OG.Bf(n.n())), name, true))
            {
                // Names listed in x for this table are flagged the same way as keys, even when
                // isKey is false.
                column.G(true);
            }
            else
            {
                column.G(isKey);
            }

            // When there is no description, the name, with its first character passed through
            // OG.Be, is used in its place.
            if (OG.YI(description, ""))
            {
                column.Gd(string.Concat(OG.Be(IVR.G(name, 0, 1)), IVR.K(name, 1)));
            }
            else
            {
                column.Gd(description);
            }
            column.F(dataType);
            column.Gs(source);

            // Tables listed in a never receive IHN.ebj; other tables receive it for queryable
            // columns and for finder parameters.
            if (!OG.QG(a, n.n(), true) && (queryable || isFinderParameter))
            {
                column.G(IHN.ebj, "true");
            }

            string key = OG.Bf(name);
            // Operators are set when any are given or when a finder parameter exists under this
            // name. The Finder column, write-only columns and non-queryable finder parameters are
            // limited to '='.
            if (!OG.BU(operators) || finderParameters.ContainsKey(key))
            {
                if (OG.YI(name, "Finder") || forWrites || (isFinderParameter && !queryable))
                {
                    column.G(IHN.X, "=");
                }
                else
                {
                    column.G(IHN.X, operators);
                }
            }
            column.G(IHN.Z, option.ToString());
            column.G(IHN.tK, isFinderKey.ToString());
            column.G(IHN.P, forWrites.ToString());
            if (!OG.BU(path))
            {
                column.G(IHN.tt, path);
            }
            column.G(IHN.H, isFinderParameter.ToString());
            // IHN.to is true only for a finder parameter that is still held in finderParameters.
            column.G(IHN.to, (isFinderParameter && finderParameters.ContainsKey(key)).ToString());
            if (!OG.BU(finderValues))
            {
                column.G(IHN.B, finderValues);
            }

            if (!OG.BU(childTable))
            {
                column.G(IHN.Y, childTable);
            }

            // Each level index is added followed by a comma, so levels 0 and 2 give '0,2,'.
            if (attributeIndexes != null)
            {
                GqI<int> indexes = attributeIndexes.u(OG.Bf(name));
                if (indexes != null && indexes.ek() != 0)
                {
                    // comma-delimited list of the levels that hold the attribute
                    IVq indexList = new IVq();
                    using (IYX<int> enumerator = indexes.a())
                    {
                        while (enumerator.MoveNext())
                        {
                            indexList.PD((object)enumerator.Current).PD(",");
                        }
                    }

                    column.G(IHN.ta, indexList.ToString());
                }
            }

            // Collected in k, which wC hands to IKP.a after all columns have been added.
            k.Add(column.Q());
        }

        /// <summary>
        /// The format takes precedence: BigInt gives long, BigDecimal gives decimal, and any other
        /// format returns the raw type. Only when there is no format does a number type become
        /// double.
        /// </summary>
        private string ResolveDataType(IRT metadata, int index, string prefix)
        {
            string type = metadata.Pg(prefix + "attributes." + index + ".type");
            string format = metadata.Pg(prefix + "attributes." + index + ".format");

            // only translate number types - else return original value
            if (!OG.BU(format))
            {
                if (OG.YI(format, "BigInt"))
                {
                    return "long";
                }
                if (OG.YI(format, "BigDecimal"))
                {
                    return "decimal";
                }
            }
            else if (OG.YI(type, "number"))
            {
                return "double";
            }

            return type;
        }

        /// <summary>
        /// Segments before index 4 are skipped. Each segment matching children ends one level made
        /// of the segments before it, followed by ';'. The final level is every segment from index
        /// 4 except the last. With segments from index 4 being A, children, B and x, the levels
        /// come out as A and A.children.B.
        /// </summary>
        private string ToMetadataPath(string xpath)
        {
            string[] segments = OG.hJ(xpath, "/");
            IVq builder = new IVq();
            for (int end = 4; end < segments.Length; end++)
            {
                if (OG.YI(segments[end], "children"))
                {
                    for (int position = 4; position < end; position++)
                    {
                        builder.PD(segments[position]);
                        if (position != end - 1)
                        {
                            builder.PD(".");
                        }
                    }
                    builder.PD(";");
                }
            }
            for (int position = 4; position < segments.Length - 1; position++)
            {
                builder.PD(segments[position]);
                if (position != segments.Length - 1)
                {
                    builder.PD(".");
                }
            }
            if (builder.H() > 0)
            {
                builder.d(builder.H() - 1);
            }
            return OG.Bf(builder.ToString());
        }

        /*
         * Column metadata result set.
         */
        protected internal GqI<IKq> k = new GqI<IKq>();

        /*
         * list of columns for the select *
         */
        protected internal GqI<string> eav = new GqI<string>();

        /// <summary>
        /// Tables named here are never marked with IHN.ebj in s.
        /// </summary>
        protected internal string[] a = new string[0];

        /// <summary>
        /// Stays null unless wC sets it. RD sizes pathDepth only when r is set, and its entries
        /// select which keys get a UniqId column.
        /// </summary>
        protected internal string[] r = null;

        /*
         * For attributes that exist more than once.
         *
         * key = bare attribute name.
         * value = list of the levels that hold the attribute.
         */
        private WNL<string, GqI<int>> attributeIndexes = new WNL<string, GqI<int>>();

        /// <summary>
        /// Set from the usesimplenames session option after L runs; s then passes every column name
        /// through OG.BY.
        /// </summary>
        private bool useSimpleNames = false;

        /*
         * Finder parameters by name.
         */
        private IYF finderParameters = new IYF();

        /*
         * Unique columns per resource.
         */
        protected internal IYF x = new IYF();

        /// <summary>
        /// Set by RD when it collects an attribute finder; wC adds finder pseudo-columns only when
        /// this is true.
        /// </summary>
        private bool hasAttributeFinders = false;
    }
}
