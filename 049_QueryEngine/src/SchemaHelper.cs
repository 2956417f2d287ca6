/*
 * Turns textual schema descriptions into column, parameter and key metadata. The inputs are type
 * names, size strings, pseudo-column options and script specs. GetTypeCode maps a type name to an
 * integer code. ColumnTypeMapper.ParseSizes or ComputeColumnSizes derive size, precision and scale
 * from that code and the raw strings. BuildColumn and ReadColumnInfo then combine these into
 * ColumnMetadata. Other helpers parse the pseudo-column option, choose where a table's schema
 * comes from, recognise system object names, and build primary and foreign key names that stay
 * under 128 characters. The only shared state is the lazily filled typeNames array.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    /// <summary>
    /// A static utility holder; the only instance-independent state is the typeNames cache below,
    /// and every member is static.
    /// </summary>
    internal class SchemaHelper
    {
        /// <summary>
        /// Filled on first use by EnsureTypeNames and then only read by IsKnownTypeName.
        /// </summary>
        private static string[] typeNames;

        /// <summary>
        /// Shortcut over BuildColumn for plain columns: the column is marked not computed, has no
        /// references and carries no extra properties.
        /// </summary>
        public static ColumnMetadata CreateColumn(string catalog, string schema, string table, string columnName, string columnSize, int ordinal, string dataType, bool isKey, bool isReadOnly, string isNullableText, string description, string precision, string scale, bool isAutoIncrement, string isUniqueText, bool isHidden)
        {
            // The precision argument is passed on, but BuildColumn takes sizes from ParseSizes
            // using only columnSize and scale.
            ColumnMetadata column = BuildColumn(catalog, schema, table, columnName, columnSize, ordinal, dataType, isKey, isReadOnly, isNullableText, description, precision, scale, isAutoIncrement, isUniqueText, isHidden, false, null, null);
            return column;
        }

        /// <summary>
        /// Builds one ColumnMetadata. It resolves the type code and binary mode from dataType, gets
        /// size, precision and scale, caps string key or referencing columns, and defaults
        /// nullability and uniqueness from the key and read-only flags when their text is null.
        /// </summary>
        public static ColumnMetadata BuildColumn(string catalog, string schema, string table, string columnName, string columnSize, int ordinal, string dataType, bool isKey, bool isReadOnly, string isNullableText, string description, string precision, string scale, bool isAutoIncrement, string isUniqueText, bool isHidden, bool isComputed, string references, HeaderCollection extraProperties)
        {
            // Aliases such as "integer" and "int32" collapse to the same code here (11), so the
            // rest of the method only sees codes.
            int typeCode = GetTypeCode(dataType);
            // Non-zero only for names longer than "binary" that start with it; a bare "binary"
            // yields type code 1 but binary mode 0.
            int binaryMode = ParseBinaryMode(dataType);
            // ParseSizes returns a three-slot array in the order size, precision, scale, which the
            // next three lines unpack.
            int[] sizes = ColumnTypeMapper.ParseSizes(typeCode, columnSize, scale);
            int size = sizes[0];
            int precisionValue = sizes[1];
            int scaleValue = sizes[2];
            // A column that references another table is capped like a key, since both may take
            // part in key constraints.
            bool hasReferences = !StringUtil.IsNullOrEmpty(references);
            // Code 16 is the string code from GetTypeCode, so only string columns are capped.
            if ((isKey || hasReferences) && typeCode == 16)
            {
                // A positive setting replaces the built-in cap; zero or less falls through to the
                // 255 default.
                int maxKeySize = FeatureSwitches.Current2.GetInt(SettingKey.MaxKeyColumnSize);
                if (maxKeySize > 0)
                {
                    size = Math.Min(maxKeySize, size);
                }
                else
                {
                    // Example: a key string column of size 4000 and precision 4000 with the
                    // setting at 0 becomes size 255 and precision 255. In the setting branch above
                    // only the size is capped.
                    size = Math.Min(255, size);
                    if (precisionValue > size)
                    {
                        precisionValue = size;
                    }
                }
            }
            // With no nullability text, key columns default to not nullable and all others to
            // nullable.
            bool isNullable = isNullableText != null ? NumberParser.ToBoolean(isNullableText) : !isKey;
            bool isUnique;
            // Explicit text wins; a value ParseBool cannot read falls back to false.
            if (isUniqueText != null)
            {
                isUnique = StringUtil.ParseBool(isUniqueText, false);
            }
            else
            {
                // Without explicit text, a column counts as unique only when it is both a key and
                // read-only.
                isUnique = isKey && isReadOnly;
            }
            // The table name and column name are each passed twice, filling two table slots and
            // two name slots of ColumnMetadata.
            return new ColumnMetadata(ordinal, catalog, schema, table, table, columnName, columnName, typeCode, binaryMode, size, precisionValue, scaleValue, isAutoIncrement, isUnique, isHidden, isNullable, isReadOnly, isKey, isComputed, description, references, (Hashtable)extraProperties);
        }

        /// <summary>
        /// Produces a bracketed lookup key: "[catalog][table]" when both are set, else falling back
        /// to the schema name and the display name.
        /// </summary>
        public static string GetColumnKey(ColumnMetadata column)
        {
            // Argument order matters: catalog overrides schema and table name overrides display
            // name. For example, catalog "Sales" with table "Orders" gives "[Sales][Orders]".
            string key = FormatKeyPair(column.GetSchemaName(), column.GetCatalogName(), column.GetDisplayName(), column.GetTableName());
            return key;
        }

        /// <summary>
        /// Each override is used when non-empty, otherwise the plain value. The pair is then
        /// formatted as "[left][right]".
        /// </summary>
        public static string FormatKeyPair(string first, string firstOverride, string second, string secondOverride)
        {
            // An empty override counts the same as null, so "" never appears in place of a usable
            // plain value.
            string left = StringUtil.IsNullOrEmpty(firstOverride) ? first : firstOverride;
            string right = StringUtil.IsNullOrEmpty(secondOverride) ? second : secondOverride;
            string format = "[{0}][{1}]";
            string[] values = new string[2];
            values[0] = left;
            values[1] = right;
            return StringUtil.FormatMessage(format, values);
        }

        /// <summary>
        /// Builds a procedure parameter description with a bracketed unique name, a numeric
        /// direction code, a type code, sizes and a type name.
        /// </summary>
        public static ScanSettings CreateProcedureParameter(string catalog, string schema, string procedure, string parameterName, string direction, bool isRequired, bool isNullable, string dataType, string size, string scale, string description, int ordinal, TypedList<string> extraProperties)
        {
            // Direction mapping, compared ignoring case: IN or INPUT gives 1, INOUT gives 2, OUT
            // or OUTPUT gives 4, RESULT_COLUMN gives 6. Null or any other text stays 0.
            int directionCode = 0;
            if (direction != null)
            {
                if (StringUtil2.EqualsIgnoreCase(direction, "IN") || StringUtil2.EqualsIgnoreCase(direction, "INPUT"))
                {
                    directionCode = 1;
                }
                else if (StringUtil2.EqualsIgnoreCase(direction, "OUT") || StringUtil2.EqualsIgnoreCase(direction, "OUTPUT"))
                {
                    directionCode = 4;
                }
                else if (StringUtil2.EqualsIgnoreCase(direction, "INOUT"))
                {
                    directionCode = 2;
                }
                else if (StringUtil2.EqualsIgnoreCase(direction, "RESULT_COLUMN"))
                {
                    directionCode = 6;
                }
                else
                {
                    directionCode = 0;
                }
            }
            // A parameter with no declared type is treated as a string, so GetTypeCode and
            // ParseSizes always receive a name.
            if (StringUtil.IsNullOrEmpty(dataType))
            {
                dataType = "string";
            }
            // Unlike BuildColumn, no binary mode is computed for parameters.
            int typeCode = GetTypeCode(dataType);
            int[] sizes = ColumnTypeMapper.ParseSizes(typeCode, size, scale);
            // The nine parts join into a name such as "[db][dbo][GetOrders][@id]" for catalog db,
            // schema dbo, procedure GetOrders and parameter id.
            string[] parts = new string[9];
            parts[0] = "[";
            parts[1] = catalog;
            parts[2] = "][";
            parts[3] = schema;
            parts[4] = "][";
            parts[5] = procedure;
            parts[6] = "][@";
            parts[7] = parameterName;
            parts[8] = "]";
            // The type name comes from ColumnTypeMapper.GetTypeName, not from this class's
            // GetTypeName.
            return new ScanSettings(ordinal, string.Concat(parts), catalog, schema, procedure, parameterName, directionCode, typeCode, sizes[0], sizes[1], sizes[2], isRequired, isNullable, ColumnTypeMapper.GetTypeName(typeCode), description, extraProperties);
        }

        /// <summary>
        /// Returns 0 for non-binary names, and 1, 2 or 3 for the "binary" family, depending on an
        /// optional suffix.
        /// </summary>
        public static int ParseBinaryMode(string dataType)
        {
            int length = dataType.Length;
            // The name must start with "binary" and be longer than six characters, so "binary"
            // itself returns 0 here.
            if (length <= 6 || !StringUtil.RegionMatches("binary", 0, dataType, 0, 6))
            {
                return 0;
            }
            // The suffix starts at index 7, so the character right after "binary" acts as a
            // separator and is skipped. For example, "binary:raw" reads "RAW" and returns 2.
            if (length > 7)
            {
                // The suffix is upper-cased, so "stream", "Stream" and "STREAM" all match.
                string suffix = StringUtil2.Substring(dataType, 7).ToUpper();
                if (suffix.Equals("RAW"))
                {
                    return 2;
                }
                if (suffix.Equals("STREAM"))
                {
                    return 3;
                }
                if (suffix.Equals("BASE64"))
                {
                    return 1;
                }
            }
            return 1;
        }

        /// <summary>
        /// Maps a type name to an integer code, accepting "xs:" and "System." prefixes and several
        /// aliases per type. Unrecognised names end up as string (16).
        /// </summary>
        public static int GetTypeCode(string dataType)
        {
            // A null type name returns 13, a code that none of the named branches below produce.
            if (dataType == null)
            {
                return 13;
            }
            // Only one prefix is stripped. For example, "xs:int" becomes "int" and "System.Int32"
            // becomes "int32", and both give 11.
            if (dataType.StartsWith("xs:"))
            {
                dataType = StringUtil2.Substring(dataType, 3);
            }
            else if (dataType.StartsWith("System."))
            {
                dataType = StringUtil2.Substring(dataType, 7).ToLower();
            }
            if (StringUtil2.EqualsIgnoreCase(dataType, "string") || StringUtil2.EqualsIgnoreCase(dataType, "longvarchar"))
            {
                return 16;
            }
            if (StringUtil2.EqualsIgnoreCase(dataType, "int") || StringUtil2.EqualsIgnoreCase(dataType, "integer") || StringUtil2.EqualsIgnoreCase(dataType, "int32"))
            {
                return 11;
            }
            if (StringUtil2.EqualsIgnoreCase(dataType, "long") || StringUtil2.EqualsIgnoreCase(dataType, "int64") || StringUtil2.EqualsIgnoreCase(dataType, "bigint"))
            {
                return 12;
            }
            if (StringUtil2.EqualsIgnoreCase(dataType, "short") || StringUtil2.EqualsIgnoreCase(dataType, "int16") || StringUtil2.EqualsIgnoreCase(dataType, "smallint"))
            {
                return 10;
            }
            if (StringUtil2.EqualsIgnoreCase(dataType, "tinyint"))
            {
                return 2;
            }
            if (StringUtil2.EqualsIgnoreCase(dataType, "bool") || StringUtil2.EqualsIgnoreCase(dataType, "boolean"))
            {
                return 3;
            }
            if (StringUtil2.EqualsIgnoreCase(dataType, "float") || StringUtil2.EqualsIgnoreCase(dataType, "real"))
            {
                return 15;
            }
            if (StringUtil2.EqualsIgnoreCase(dataType, "double"))
            {
                return 8;
            }
            if (StringUtil2.EqualsIgnoreCase(dataType, "decimal") || StringUtil2.EqualsIgnoreCase(dataType, "numeric"))
            {
                return 7;
            }
            if (StringUtil2.EqualsIgnoreCase(dataType, "datetime") || StringUtil2.EqualsIgnoreCase(dataType, "timestamp"))
            {
                return 6;
            }
            if (StringUtil2.EqualsIgnoreCase(dataType, "date"))
            {
                return 5;
            }
            if (StringUtil2.EqualsIgnoreCase(dataType, "time") || StringUtil2.EqualsIgnoreCase(dataType, "timespan"))
            {
                return 17;
            }
            if (StringUtil2.EqualsIgnoreCase(dataType, "binary"))
            {
                return 1;
            }
            if (StringUtil2.EqualsIgnoreCase(dataType, "varbinary"))
            {
                return 1;
            }
            if (StringUtil2.EqualsIgnoreCase(dataType, "longvarbinary"))
            {
                return 1;
            }
            if (StringUtil2.EqualsIgnoreCase(dataType, "uuid"))
            {
                return 9;
            }
            // This marker gets the distinct code -99. GetTypeName has no case for it and reports
            // "string".
            if (StringUtil2.EqualsIgnoreCase(dataType, "DATA_TYPE_NOT_SPECIFIED"))
            {
                return -99;
            }
            // Catches names from the binary family with a suffix, such as "binary:base64", which
            // the exact comparisons above miss.
            int binaryMode = ParseBinaryMode(dataType);
            if (binaryMode > 0)
            {
                return 1;
            }
            // Any other unknown name, for example "xml", is treated as a string.
            return 16;
        }

        /// <summary>
        /// Reverse of GetTypeCode, returning one canonical name per code. Aliases do not
        /// round-trip: "integer" gives 11, which gives back "int". Codes such as 13 and -99 fall to
        /// "string".
        /// </summary>
        public static string GetTypeName(int typeCode)
        {
            string name;
            switch (typeCode)
            {
                case 16:
                    name = "string";
                    break;
                case 11:
                    name = "int";
                    break;
                case 12:
                    name = "long";
                    break;
                case 10:
                    name = "short";
                    break;
                case 2:
                    name = "tinyint";
                    break;
                case 3:
                    name = "bool";
                    break;
                case 15:
                    name = "float";
                    break;
                case 8:
                    name = "double";
                    break;
                case 7:
                    name = "decimal";
                    break;
                case 6:
                    name = "datetime";
                    break;
                case 5:
                    name = "date";
                    break;
                case 17:
                    name = "time";
                    break;
                case 1:
                    name = "binary";
                    break;
                case 9:
                    name = "uuid";
                    break;
                default:
                    name = "string";
                    break;
            }
            return name;
        }

        /// <summary>
        /// Checks a name against the fixed list ignoring prefixes, so "xs:int" is not known here
        /// even though GetTypeCode accepts it. Null or empty names return false.
        /// </summary>
        public static bool IsKnownTypeName(string name)
        {
            if (StringUtil.IsNullOrEmpty(name))
            {
                return false;
            }
            // Must run before the loop, because typeNames is null until the first call.
            EnsureTypeNames();
            foreach (string typeName in typeNames)
            {
                if (StringUtil.SameText(typeName, name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the name list once and publishes it only after every slot is filled. It holds the
        /// names GetTypeCode matches exactly, except "longvarchar" and the not-specified marker.
        /// </summary>
        private static void EnsureTypeNames()
        {
            if (typeNames == null)
            {
                string[] names = new string[26];
                names[0] = "string";
                names[1] = "tinyint";
                names[2] = "int";
                names[3] = "integer";
                names[4] = "int32";
                names[5] = "long";
                names[6] = "int64";
                names[7] = "bigint";
                names[8] = "short";
                names[9] = "int16";
                names[10] = "bool";
                names[11] = "boolean";
                names[12] = "float";
                names[13] = "real";
                names[14] = "double";
                names[15] = "decimal";
                names[16] = "numeric";
                names[17] = "datetime";
                names[18] = "timestamp";
                names[19] = "date";
                names[20] = "time";
                names[21] = "timespan";
                names[22] = "binary";
                names[23] = "varbinary";
                names[24] = "longvarbinary";
                names[25] = "uuid";
                typeNames = names;
            }
        }

        /// <summary>
        /// Returns 6 for codes 7 (decimal) and 8 (double), and 0 for every other code.
        /// </summary>
        public static int GetTimeScale(int typeCode)
        {
            int scale;
            bool other = typeCode != 7 && !(typeCode == 8);
            if (!other)
            {
                scale = 6;
            }
            else
            {
                scale = 0;
            }
            return scale;
        }

        /// <summary>
        /// Removes one trailing "#Cache", "#Deleted" or "#Temp" marker when the matching
        /// DataTypeMapper check accepts the name. For example, "Orders#Cache" becomes "Orders". The
        /// checks run in that order and at most one is removed.
        /// </summary>
        public static string StripObjectSuffix(string name)
        {
            if (DataTypeMapper.IsCacheTable(name))
            {
                return StringUtil2.Substring(name, 0, name.Length - "#Cache".Length);
            }
            if (DataTypeMapper.IsDeletedTable(name))
            {
                return StringUtil2.Substring(name, 0, name.Length - "#Deleted".Length);
            }
            if (DataTypeMapper.IsTempTable(name))
            {
                return StringUtil2.Substring(name, 0, name.Length - "#Temp".Length);
            }
            return name;
        }

        /// <summary>
        /// Parses the pseudo-column option and keeps the records that apply to one table: those
        /// whose Value (the table part) matches tableName, or is the wildcard "*".
        /// </summary>
        public static TypedList<MetaRecord> FilterPseudoColumns(string pseudoColumns, string tableName)
        {
            TypedList<MetaRecord> all = ParsePseudoColumns(pseudoColumns);
            TypedList<MetaRecord> result = new TypedList<MetaRecord>();
            using (Cursor2<MetaRecord> cursor = all.CreateEnumerator())
            {
                while (cursor.MoveNext())
                {
                    MetaRecord record = cursor.Current;
                    // The table comparison uses SameText, but the wildcard test is an exact "*"
                    // match.
                    bool skip = !StringUtil.SameText(tableName, record.Value) && !record.Value.Equals("*");
                    if (!skip)
                    {
                        result.Add(record);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Parses an option of the form "table=col1,col2;table2=col3" into flat records. Each
        /// record has the column in Name, the table in Value, and an Owner of All, Include or
        /// Exclude. Null or empty input gives an empty list.
        /// </summary>
        public static TypedList<MetaRecord> ParsePseudoColumns(string pseudoColumns)
        {
            TypedList<MetaRecord> result = new TypedList<MetaRecord>();
            if (StringUtil.IsNullOrEmpty(pseudoColumns))
            {
                return result;
            }
            // Entries are split on the Separators characters declared at the bottom of the class,
            // which is only ';'.
            string[] entries = StringUtil.SplitTokens(pseudoColumns, true, new string(Separators));
            foreach (string entry in entries)
            {
                string[] pair = StringUtil2.Split(entry, "=");
                // Every entry must contain exactly one '='. Anything else, such as "Orders" or
                // "a=b=c", rejects the whole option with the full text in the message.
                if (pair.Length != 2)
                {
                    object[] args = new object[1];
                    args[0] = pseudoColumns;
                    throw ErrorFactory.Create("ConnectionStringException", "Invalid value for Pseudo Columns connection option [{0}]. Expected 'name=value' pairs.", args);
                }
                // A "*" table ends parsing at once and returns only one all-covering record.
                // Records parsed earlier and entries after it are dropped.
                if (pair[0].Equals("*"))
                {
                    MetaRecord wildcard = new MetaRecord();
                    wildcard.Name = "*";
                    wildcard.Owner = MetaOwner.All;
                    wildcard.Value = "*";
                    result.Add(wildcard);
                    return result;
                }
                // Example: "Orders=Id,-Secret" gives (Id, Include, Orders) and (Secret, Exclude,
                // Orders).
                string[] columns = StringUtil.Split(pair[1], ',');
                foreach (string column in columns)
                {
                    MetaOwner owner;
                    // A column "*" covers every column of that table. A '-' anywhere in the name
                    // marks an exclusion.
                    if (column.Equals("*"))
                    {
                        owner = MetaOwner.All;
                    }
                    else if (column.Contains("-"))
                    {
                        owner = MetaOwner.Exclude;
                    }
                    else
                    {
                        owner = MetaOwner.Include;
                    }
                    MetaRecord record = new MetaRecord();
                    // All hyphens are removed, not only a leading one, so "-my-col" is stored as
                    // "mycol".
                    record.Name = column.IndexOf('-') > -1 ? column.Replace("-", "") : column;
                    record.Owner = owner;
                    record.Value = pair[0];
                    result.Add(record);
                }
            }
            return result;
        }

        /// <summary>
        /// Picks the schema source for a table. Deleted tables are always dynamic, and a
        /// table-specific script makes the table static. Otherwise a table-columns script wins,
        /// then a data script, and if neither exists the result is static.
        /// </summary>
        public static SchemaStatus ResolveSchemaSource(string location, ScriptCatalog scripts, string tableName)
        {
            // The "#Deleted" check comes first, so such tables never look for their own script
            // file.
            if (tableName != null && tableName.Length > 0 && DataTypeMapper.IsDeletedTable(tableName))
            {
                return SchemaStatus.Dynamic;
            }
            string tableColumnsScript = "sys_tablecolumns.rsd";
            string tableColumnsPath = StringUtil.CombinePath(location, tableColumnsScript);
            // The table script is looked up both on disk under location and in the script catalog;
            // either one is enough.
            if (tableName != null && tableName.Length > 0)
            {
                string tableScript = tableName + ".rsd";
                string tablePath = "";
                // If path combining throws, tablePath stays empty and only the script catalog is
                // consulted.
                try
                {
                    tablePath = StringUtil.CombinePath(location, tableScript);
                }
                catch (Exception)
                {
                }
                // The empty-path test keeps FileExists from being called on a path that could not
                // be built.
                if ((tablePath.Length > 0 && StringUtil.FileExists(tablePath)) || scripts.ContainsScript(tableScript))
                {
                    return SchemaStatus.Static;
                }
            }
            // The disk check needs a non-empty location. The catalog check runs even without one.
            if ((!StringUtil.IsNullOrEmpty(location) && StringUtil.FileExists(tableColumnsPath)) || scripts.ContainsScript(tableColumnsScript))
            {
                return SchemaStatus.TableColumns;
            }
            // Reached when no table-specific or table-columns script exists anywhere.
            return HasSysDataFile(location, scripts) ? SchemaStatus.Dynamic : SchemaStatus.Static;
        }

        /// <summary>
        /// True when "sys_data.rsd" exists under a non-empty location or is registered in the
        /// script catalog.
        /// </summary>
        public static bool HasSysDataFile(string location, ScriptCatalog scripts)
        {
            string script = "sys_data.rsd";
            string path = StringUtil.CombinePath(location, script);
            if (!StringUtil.IsNullOrEmpty(location) && StringUtil.FileExists(path))
            {
                return true;
            }
            return scripts.ContainsScript(script);
        }

        /// <summary>
        /// True if any record either names this column without being an exclusion, or covers all
        /// columns. An Exclude record for the column does not cancel a matching Include or All
        /// record elsewhere in the list.
        /// </summary>
        public static bool HasInputPseudoColumn(TypedList<MetaRecord> pseudoColumns, string columnName)
        {
            using (Cursor2<MetaRecord> cursor = pseudoColumns.CreateEnumerator())
            {
                while (cursor.MoveNext())
                {
                    MetaRecord record = cursor.Current;
                    // The record is kept (skip false) when the name matches and it is not Exclude,
                    // or when its Owner is All, whatever its name.
                    bool skip = !(StringUtil.SameText(record.Name, columnName) && record.Owner != MetaOwner.Exclude)
                        && !(record.Owner == MetaOwner.All);
                    if (!skip)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Recognises system objects by a case-insensitive "sys_" prefix, then by family. Some
        /// families match as prefixes and others through MatchesName. Names without the prefix
        /// return false without checking the list.
        /// </summary>
        public static bool IsSystemObject(string name)
        {
            if (!StringUtil.StartsWith(name, "sys_", true))
            {
                return false;
            }
            // Prefix families also accept longer names. For example, "sys_data_orders" is accepted
            // through the "sys_data" entry, unlike in IsSystemTableName. The two license entries
            // here have no counterpart in IsSystemTableName.
            return StringUtil.StartsWith(name, "sys_catalogs", true) || StringUtil.StartsWith(name, "sys_schemas", true) || StringUtil.StartsWith(name, "sys_tables", true) || StringUtil.StartsWith(name, "sys_tablecolumns", true) || StringUtil.StartsWith(name, "sys_procedures", true) || StringUtil.StartsWith(name, "sys_procedureparameters", true) || StringUtil.StartsWith(name, "sys_keycolumns", true) || StringUtil.MatchesName(name, "sys_primarykeys") || StringUtil.MatchesName(name, "sys_foreignkeys") || StringUtil.MatchesName(name, "sys_connection_props") || StringUtil.MatchesName(name, "sys_connection_properties") || StringUtil.MatchesName(name, "sys_sqlinfo") || StringUtil.StartsWith(name, "sys_querystats", true) || StringUtil.StartsWith(name, "sys_syncstatus", true) || StringUtil.MatchesName(name, "sys_options") || StringUtil.MatchesName(name, "sys_identity") || StringUtil.MatchesName(name, "sys_indexes") || StringUtil.MatchesName(name, "sys_schema_files") || StringUtil.MatchesName(name, "sys_connection_hierarchy") || StringUtil.StartsWith(name, "sys_call", true) || StringUtil.StartsWith(name, "sys_sps", true) || StringUtil.StartsWith(name, "sys_spparams", true) || StringUtil.StartsWith(name, "sys_data", true) || StringUtil.StartsWith(name, "sys_transaction", true) || StringUtil.StartsWith(name, "sys_connect", true) || StringUtil.MatchesName(name, "sys_disconnect") || StringUtil.MatchesName(name, "sys_information") || StringUtil.StartsWith(name, "sys_tableTypes", true) || StringUtil.StartsWith(name, "sys_resultset_close", true) || StringUtil.MatchesName(name, "sys_extensionColumns") || StringUtil.MatchesName(name, "sys_installtriallicense") || StringUtil.MatchesName(name, "sys_activatelicense");
        }

        /// <summary>
        /// Exact, SameText-based membership in the fixed system table list, with no prefix
        /// matching.
        /// </summary>
        public static bool IsSystemTableName(string name)
        {
            return StringUtil.SameText("sys_catalogs", name) || StringUtil.SameText("sys_schemas", name) || StringUtil.SameText("sys_tables", name) || StringUtil.SameText("sys_tablecolumns", name) || StringUtil.SameText("sys_procedures", name) || StringUtil.SameText("sys_procedureparameters", name) || StringUtil.SameText("sys_keycolumns", name) || StringUtil.SameText("sys_primarykeys", name) || StringUtil.SameText("sys_foreignkeys", name) || StringUtil.SameText("sys_connection_props", name) || StringUtil.SameText("sys_connection_properties", name) || StringUtil.SameText("sys_sqlinfo", name) || StringUtil.SameText("sys_querystats", name) || StringUtil.SameText("sys_syncstatus", name) || StringUtil.SameText("sys_options", name) || StringUtil.SameText("sys_identity", name) || StringUtil.SameText("sys_indexes", name) || StringUtil.SameText("sys_schema_files", name) || StringUtil.SameText("sys_connection_hierarchy", name) || StringUtil.SameText("sys_call", name) || StringUtil.SameText("sys_sps", name) || StringUtil.SameText("sys_spparams", name) || StringUtil.SameText("sys_data", name) || StringUtil.SameText("sys_transaction", name) || StringUtil.SameText("sys_connect", name) || StringUtil.SameText("sys_disconnect", name) || StringUtil.SameText("sys_information", name) || StringUtil.SameText("sys_tableTypes", name) || StringUtil.SameText("sys_resultset_close", name) || StringUtil.SameText("sys_extensionColumns", name);
        }

        /// <summary>
        /// Derives size, precision and scale for a column of a given type code. It starts from -1
        /// for each, applies connection or option defaults, and parses explicit strings, ignoring
        /// text that does not parse. Each value is normalised through ColumnTypeMapper, and the
        /// result is clamped so that scale is at most precision and precision at most size.
        /// </summary>
        public static int[] ComputeColumnSizes(AdapterOptions options, int typeCode, string columnSize, string precision, string scale, bool isKey)
        {
            int? defaultColumnSize, booleanColumnSize, dateTimeColumnSize, timeColumnSize, dateColumnSize, decimalPrecision, decimalScale, timestampScale, maxPrecision, maxKeyColumnSize;
            // A DataConnection supplies typed size settings. Any other options object is read by
            // name, and missing or unreadable values stay null.
            if ((object)options is DataConnection)
            {
                DataConnection connection = (DataConnection)(object)options;
                defaultColumnSize = connection.GetSizeSettings().DefaultColumnSize;
                booleanColumnSize = connection.GetSizeSettings().BooleanColumnSize;
                dateTimeColumnSize = connection.GetSizeSettings().DateTimeColumnSize;
                dateColumnSize = connection.GetSizeSettings().DateColumnSize;
                timeColumnSize = connection.GetSizeSettings().TimeColumnSize;
                decimalPrecision = connection.GetSizeSettings().DefaultDecimalPrecision;
                decimalScale = connection.GetSizeSettings().DefaultDecimalScale;
                timestampScale = connection.GetSizeSettings().DefaultTimestampScale;
                maxPrecision = connection.GetSizeSettings().MaxPrecision;
                maxKeyColumnSize = connection.GetSizeSettings().MaxKeyColumnSize;
            }
            else
            {
                defaultColumnSize = ReadOptionalInt(options, "defaultcolumnsize");
                booleanColumnSize = ReadOptionalInt(options, "booleancolumnsize");
                dateTimeColumnSize = ReadOptionalInt(options, "datetimecolumnsize");
                dateColumnSize = ReadOptionalInt(options, "datecolumnsize");
                timeColumnSize = ReadOptionalInt(options, "timecolumnsize");
                decimalPrecision = ReadOptionalInt(options, "defaultdecimalprecision");
                decimalScale = ReadOptionalInt(options, "defaultdecimalscale");
                timestampScale = ReadOptionalInt(options, "defaulttimestampscale");
                maxPrecision = ReadOptionalInt(options, "maxprecision");
                maxKeyColumnSize = ReadOptionalInt(options, "MaxKeyColumnSize");
            }
            // -1 marks a value as not given. Later steps test for "<= 0" or "< 0" to decide when
            // to apply defaults.
            int size = -1;
            int precisionValue = -1;
            int scaleValue = -1;
            // An unparsable size string leaves size at -1, so it is treated as missing.
            if (!StringUtil.IsNullOrEmpty(columnSize))
            {
                try
                {
                    size = int.Parse(columnSize);
                }
                catch (Exception)
                {
                }
            }
            switch (typeCode)
            {
                // For strings, an explicit positive size beats the default column size. The
                // default applies only when size is still 0 or less.
                case 16:
                    if (size <= 0 && defaultColumnSize.HasValue)
                    {
                        size = defaultColumnSize.Value;
                    }
                    scaleValue = ColumnTypeMapper.NormalizeScale(typeCode, scaleValue);
                    size = ColumnTypeMapper.NormalizeSize(typeCode, size, scaleValue);
                    precisionValue = ColumnTypeMapper.NormalizePrecision(typeCode, size);
                    // ReadColumnInfo passes key-or-referencing here. Without a MaxKeyColumnSize
                    // setting, the feature switch value is used, defaulting to 255.
                    if (isKey)
                    {
                        int maxKeySize;
                        if (maxKeyColumnSize.HasValue)
                        {
                            maxKeySize = maxKeyColumnSize.Value;
                        }
                        else
                        {
                            maxKeySize = FeatureSwitches.Current2.GetIntOrDefault(SettingKey.MaxKeyColumnSize, 255);
                        }
                        size = Math.Min(maxKeySize, size);
                    }
                    break;
                // A configured boolean size replaces any size given in the column spec.
                case 3:
                    if (booleanColumnSize.HasValue)
                    {
                        size = booleanColumnSize.Value;
                    }
                    scaleValue = ColumnTypeMapper.NormalizeScale(typeCode, scaleValue);
                    size = ColumnTypeMapper.NormalizeSize(typeCode, size, scaleValue);
                    precisionValue = ColumnTypeMapper.NormalizePrecision(typeCode, size);
                    break;
                case 2:
                case 10:
                case 11:
                case 12:
                    scaleValue = ColumnTypeMapper.NormalizeScale(typeCode, scaleValue);
                    size = ColumnTypeMapper.NormalizeSize(typeCode, size, scaleValue);
                    precisionValue = ColumnTypeMapper.NormalizePrecision(typeCode, size);
                    break;
                // Decimal, double and float share this path. Only decimal (7) takes the default
                // precision and scale settings.
                case 7:
                case 8:
                case 15:
                    // The default precision sets precision unconditionally, and sets size only
                    // when no size was given.
                    if (typeCode == 7 && decimalPrecision.HasValue)
                    {
                        precisionValue = decimalPrecision.Value;
                        if (size <= 0)
                        {
                            size = decimalPrecision.Value;
                        }
                    }
                    // An explicit precision string overrides the default set just above.
                    if (!StringUtil.IsNullOrEmpty(precision))
                    {
                        try
                        {
                            precisionValue = int.Parse(precision);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (!StringUtil.IsNullOrEmpty(scale))
                    {
                        try
                        {
                            scaleValue = int.Parse(scale);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // The default decimal scale applies only when no scale parsed, so an explicit
                    // "0" is kept.
                    if (typeCode == 7 && scaleValue < 0 && decimalScale.HasValue)
                    {
                        scaleValue = decimalScale.Value;
                    }
                    scaleValue = ColumnTypeMapper.NormalizeScale(typeCode, scaleValue);
                    size = ColumnTypeMapper.NormalizeSize(typeCode, size, scaleValue);
                    // Precision is derived from the normalised size only when neither a default
                    // nor an explicit value set it.
                    if (precisionValue < 0)
                    {
                        precisionValue = ColumnTypeMapper.NormalizePrecision(typeCode, size);
                    }
                    // Exceeding the maximum precision lowers both size and precision to it. For
                    // example, precision 40 with maximum 38 gives size 38 and precision 38.
                    if (maxPrecision.HasValue && precisionValue > maxPrecision.Value)
                    {
                        size = precisionValue = maxPrecision.Value;
                    }
                    // This keeps scale strictly below size whenever it would exceed it.
                    if (scaleValue > size)
                    {
                        scaleValue = size - 1;
                    }
                    break;
                // Date (5), datetime (6) and time (17) each have their own size setting. Only
                // datetime and time take the default timestamp scale.
                case 5:
                case 6:
                case 17:
                    if (timeColumnSize.HasValue && typeCode == 17)
                    {
                        size = timeColumnSize.Value;
                    }
                    else if (dateTimeColumnSize.HasValue && typeCode == 6)
                    {
                        size = dateTimeColumnSize.Value;
                    }
                    else if (dateColumnSize.HasValue && typeCode == 5)
                    {
                        size = dateColumnSize.Value;
                    }
                    if (!StringUtil.IsNullOrEmpty(scale))
                    {
                        try
                        {
                            scaleValue = int.Parse(scale);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Here a scale of 0 also counts as missing, unlike the decimal path, which
                    // uses "< 0".
                    if ((typeCode == 6 || typeCode == 17) && scaleValue <= 0 && timestampScale.HasValue)
                    {
                        scaleValue = timestampScale.Value;
                    }
                    scaleValue = ColumnTypeMapper.NormalizeScale(typeCode, scaleValue);
                    size = ColumnTypeMapper.NormalizeSize(typeCode, size, scaleValue);
                    precisionValue = ColumnTypeMapper.NormalizePrecision(typeCode, size);
                    if (scaleValue > size)
                    {
                        scaleValue = size - 1;
                    }
                    break;
                case 1:
                    scaleValue = ColumnTypeMapper.NormalizeScale(typeCode, scaleValue);
                    size = ColumnTypeMapper.NormalizeSize(typeCode, size, scaleValue);
                    precisionValue = ColumnTypeMapper.NormalizePrecision(typeCode, size);
                    break;
                default:
                    scaleValue = ColumnTypeMapper.NormalizeScale(typeCode, scaleValue);
                    size = ColumnTypeMapper.NormalizeSize(typeCode, size, scaleValue);
                    precisionValue = ColumnTypeMapper.NormalizePrecision(typeCode, size);
                    break;
            }
            // Final clamps for every type. For example, size 10, precision 12 and scale 15 become
            // precision 10 and scale 10.
            if (precisionValue > size)
            {
                precisionValue = size;
            }
            if (scaleValue > precisionValue)
            {
                scaleValue = precisionValue;
            }
            int[] sizes = new int[3];
            sizes[0] = size;
            sizes[1] = precisionValue;
            sizes[2] = scaleValue;
            return sizes;
        }

        /// <summary>
        /// Converts script column specs into a ColumnCollection2. SUMMARY specs are skipped, OUTPUT
        /// and DATA specs become columns, and INPUT specs become pseudo-columns. Specs of any other
        /// type are dropped. Ordinals count accepted specs only, so skipped ones leave no gaps.
        /// </summary>
        public static ColumnCollection2 ReadColumnInfo(TypedList<ColumnSpec2> specs, DataConnection connection)
        {
            int ordinal = 0;
            ColumnCollection2 columns = new ColumnCollection2();
            for (int index = 0; index < specs.CountItems(); index++)
            {
                ColumnSpec2 spec = specs.GetAt(index);
                bool isPseudoColumn = false;
                // The type is upper-cased so that "output", "Output" and "OUTPUT" are all
                // accepted.
                string type = spec.GetValue("info:type").ToUpper();
                if (type.Equals("SUMMARY"))
                {
                    continue;
                }
                // Anything that is neither OUTPUT, DATA nor INPUT is ignored without error.
                if (!(type.Equals("OUTPUT") || type.Equals("DATA")))
                {
                    if (!type.Equals("INPUT"))
                    {
                        continue;
                    }
                    isPseudoColumn = true;
                }
                string name = spec.GetValue("info:name");
                string dataType = spec.GetValue("info:datatype");
                if (dataType == null || dataType.Equals(""))
                {
                    dataType = "string";
                }
                string references = spec.GetValue("info:references");
                bool hasReferences = !StringUtil.IsNullOrEmpty(references);
                bool isKey = StringUtil.ParseBool(spec.GetValue("info:iskey"), false);
                bool isReadOnly = StringUtil.ParseBool(spec.GetValue("info:isreadonly"), false);
                // A missing or unreadable isnullable value defaults to the opposite of isKey.
                bool isNullable = StringUtil.ParseBool(spec.GetValue("info:isnullable"), !isKey);
                string description = spec.GetValue("info:description");
                if (description == null || description.Length <= 0)
                {
                    description = name;
                }
                int typeCode = GetTypeCode(dataType);
                // Key and referencing columns both get the string key-size cap in
                // ComputeColumnSizes.
                int[] sizes = ComputeColumnSizes(connection, typeCode, spec.GetValue("info:columnsize"), spec.GetValue("info:precision"), spec.GetValue("info:scale"), isKey || hasReferences);
                int size = sizes[0];
                int precision = sizes[1];
                int scale = sizes[2];
                // Upper-casing happens after sizes are computed and affects only the column name.
                // The "info:name" property copied below keeps its original case.
                if (connection.UseUppercaseNames())
                {
                    name = name.ToUpper();
                }
                // Properties form a flat list of alternating key and value entries. The
                // pseudo-column marker pair comes first when present.
                TypedList<string> properties = new TypedList<string>();
                if (isPseudoColumn)
                {
                    properties.Add("IsPseudoColumn");
                    properties.Add("true");
                }
                // Every "info:" attribute is copied, including those already read above, such as
                // "info:type" and "info:datatype".
                string[] infoKeys = spec.GetKeys("info:*");
                for (int keyIndex = 0; keyIndex < infoKeys.Length; keyIndex++)
                {
                    string value;
                    int valueCount = spec.GetValueCount(infoKeys[keyIndex]);
                    // A key with several values is joined with commas. For example, the values a
                    // and b become "a,b".
                    if (valueCount > 1)
                    {
                        TextBuilder builder = new TextBuilder();
                        for (int valueIndex = 0; valueIndex < valueCount; valueIndex++)
                        {
                            if (builder.GetLength() > 0)
                            {
                                builder.Append(",");
                            }
                            builder.Append(spec.GetValueAt(infoKeys[keyIndex], valueIndex));
                        }
                        value = builder.ToString();
                    }
                    else
                    {
                        value = spec.GetValue(infoKeys[keyIndex]);
                    }
                    properties.Add(infoKeys[keyIndex]);
                    properties.Add(value);
                }
                // "other:" attributes are copied as single values. Only the first value is taken
                // even if more exist.
                string[] otherKeys = spec.GetKeys("other:*");
                for (int keyIndex = 0; keyIndex < otherKeys.Length; keyIndex++)
                {
                    properties.Add(otherKeys[keyIndex]);
                    properties.Add(spec.GetValue(otherKeys[keyIndex]));
                }
                // An empty or "*" table name is stored as "", meaning the column is not bound to a
                // specific table.
                string table = spec.GetValue("other:table");
                if (StringUtil.IsNullOrEmpty(table) || StringUtil.SameText("*", table))
                {
                    table = "";
                }
                int binaryMode = ParseBinaryMode(dataType);
                // Uniqueness follows the same rule as BuildColumn's fallback: key and read-only.
                bool isUnique = isKey && isReadOnly;
                // Catalog and schema are always empty here. Auto-increment, hidden and computed
                // are always false.
                columns.Append(new ColumnMetadata(ordinal++, "", "", table, name, typeCode, binaryMode, size, precision, scale, false, isUnique, false, isNullable, isReadOnly, isKey, false, description, references, (IList<string>)properties));
            }
            return columns;
        }

        /// <summary>
        /// Shortens a value to exactly maxLength by keeping a prefix and appending "_" plus the
        /// original length. For example, "CustomerOrderDetails" (20 characters) with maxLength 12
        /// becomes "CustomerO_20".
        /// </summary>
        private static string Abbreviate(string value, int maxLength)
        {
            if (value.Length <= maxLength)
            {
                return value;
            }
            // The suffix length depends on the digit count of the original length, so the kept
            // prefix shrinks as values get longer.
            string suffix = string.Concat((object)"_", (object)value.Length);
            return StringUtil2.Substring(value, 0, maxLength - suffix.Length) + suffix;
        }

        /// <summary>
        /// Computes a 16-bit multiply-by-31 hash of the characters and formats it through
        /// StringUtil.ToHex. It is appended to shortened key names so that different long names
        /// tend to stay different.
        /// </summary>
        private static string HashName(string value)
        {
            short hash = 0;
            for (int index = 0; index < value.Length; index++)
            {
                // The short cast keeps only the low 16 bits in C#'s default unchecked context. For
                // example, "AB" gives 65, then 65*31+66 = 2081.
                hash = (short)(hash * 31 + value[index]);
            }
            return StringUtil.ToHex(hash, 2, true);
        }

        /// <summary>
        /// Derives the foreign key name from the column's own accessors and the referenced catalog,
        /// schema, table and column.
        /// </summary>
        public static string BuildForeignKeyName(ColumnMetadata column, string refCatalog, string refSchema, string refTable, string refColumn)
        {
            string name = ComposeForeignKeyName(column.GetName(), column.GetQualifier(), column.GetSchemaName(), column.GetDisplayName(), refCatalog, refSchema, refTable, refColumn);
            return name;
        }

        /// <summary>
        /// Builds "FK_[catalog_][schema_]table_column_REF_…_refTable_refColumn". Catalog and schema
        /// parts are optional and depend on feature switches and non-empty values. If the result
        /// reaches 128 characters, it is rebuilt with each part abbreviated to 12 characters and a
        /// hash of the full name appended.
        /// </summary>
        public static string ComposeForeignKeyName(string catalog, string schema, string table, string column, string refCatalog, string refSchema, string refTable, string refColumn)
        {
            TextBuilder full = new TextBuilder();
            full.Append("FK");
            if (FeatureSwitches.Current2.GetBool(SettingKey.IncludeCatalogInKeyNames, false) && !StringUtil.IsNullOrEmpty(catalog))
            {
                full.Append("_").Append(catalog);
            }
            if (FeatureSwitches.Current2.GetBool(SettingKey.IncludeSchemaInKeyNames, false) && !StringUtil.IsNullOrEmpty(schema))
            {
                full.Append("_").Append(schema);
            }
            full.Append("_").Append(table);
            full.Append("_").Append(column);
            full.Append("_REF");
            if (FeatureSwitches.Current2.GetBool(SettingKey.IncludeCatalogInKeyNames, false) && !StringUtil.IsNullOrEmpty(refCatalog))
            {
                full.Append("_").Append(refCatalog);
            }
            if (FeatureSwitches.Current2.GetBool(SettingKey.IncludeCatalogInKeyNames, false) && !StringUtil.IsNullOrEmpty(refSchema))
            {
                full.Append("_").Append(refSchema);
            }
            full.Append("_").Append(refTable);
            full.Append("_").Append(refColumn);
            // Names under 128 characters are returned as is. For example, with the switches off,
            // "FK_Orders_CustomerId_REF_Customers_Id".
            if (full.GetLength() < 128)
            {
                return full.ToString();
            }
            // The shortened form uses the same switch decisions as the full form, so the same
            // parts appear in both.
            TextBuilder shortened = new TextBuilder();
            shortened.Append("FK");
            if (FeatureSwitches.Current2.GetBool(SettingKey.IncludeCatalogInKeyNames, false) && !StringUtil.IsNullOrEmpty(catalog))
            {
                shortened.Append("_").Append(Abbreviate(catalog, 12));
            }
            if (FeatureSwitches.Current2.GetBool(SettingKey.IncludeSchemaInKeyNames, false) && !StringUtil.IsNullOrEmpty(schema))
            {
                shortened.Append("_").Append(Abbreviate(schema, 12));
            }
            shortened.Append("_").Append(Abbreviate(table, 12));
            shortened.Append("_").Append(Abbreviate(column, 12));
            shortened.Append("_REF");
            if (FeatureSwitches.Current2.GetBool(SettingKey.IncludeCatalogInKeyNames, false) && !StringUtil.IsNullOrEmpty(refCatalog))
            {
                shortened.Append("_").Append(Abbreviate(refCatalog, 12));
            }
            if (FeatureSwitches.Current2.GetBool(SettingKey.IncludeCatalogInKeyNames, false) && !StringUtil.IsNullOrEmpty(refSchema))
            {
                shortened.Append("_").Append(Abbreviate(refSchema, 12));
            }
            shortened.Append("_").Append(Abbreviate(refTable, 12));
            shortened.Append("_").Append(Abbreviate(refColumn, 12));
            // The hash is taken over the full unabbreviated name, so two long names that
            // abbreviate alike still differ unless their hashes collide.
            shortened.Append("_").Append(HashName(full.ToString()));
            return shortened.ToString();
        }

        /// <summary>
        /// Builds "PK_[catalog_][schema_]table_column". Below 128 characters it is returned as is.
        /// Otherwise every part is abbreviated to 27 characters and a hash of the full name is
        /// appended. There is no "_REF" segment here.
        /// </summary>
        public static string BuildPrimaryKeyName(string catalog, string schema, string table, string column)
        {
            TextBuilder full = new TextBuilder();
            full.Append("PK");
            if (FeatureSwitches.Current2.GetBool(SettingKey.IncludeCatalogInKeyNames, false) && !StringUtil.IsNullOrEmpty(catalog))
            {
                full.Append("_").Append(catalog);
            }
            if (FeatureSwitches.Current2.GetBool(SettingKey.IncludeCatalogInKeyNames, false) && !StringUtil.IsNullOrEmpty(schema))
            {
                full.Append("_").Append(schema);
            }
            full.Append("_").Append(table);
            full.Append("_").Append(column);
            if (full.GetLength() < 128)
            {
                return full.ToString();
            }
            // The abbreviation limit here is 27, against 12 for foreign keys, since a primary key
            // name has fewer parts.
            TextBuilder shortened = new TextBuilder();
            shortened.Append("PK");
            if (FeatureSwitches.Current2.GetBool(SettingKey.IncludeCatalogInKeyNames, false) && !StringUtil.IsNullOrEmpty(catalog))
            {
                shortened.Append("_").Append(Abbreviate(catalog, 27));
            }
            if (FeatureSwitches.Current2.GetBool(SettingKey.IncludeCatalogInKeyNames, false) && !StringUtil.IsNullOrEmpty(schema))
            {
                shortened.Append("_").Append(Abbreviate(schema, 27));
            }
            shortened.Append("_").Append(Abbreviate(table, 27));
            shortened.Append("_").Append(Abbreviate(column, 27));
            shortened.Append("_").Append(HashName(full.ToString()));
            return shortened.ToString();
        }

        /// <summary>
        /// Returns a one-column placeholder: a read-only, non-key, nullable string column named
        /// "DUMMY" of size 255. Null nullable and unique texts let BuildColumn apply its defaults,
        /// which here give nullable true and unique false.
        /// </summary>
        internal static ColumnMetadata[] CreateDummyColumns(string catalog, string schema, string table)
        {
            ColumnMetadata[] columns = new ColumnMetadata[1];
            columns[0] = CreateColumn(catalog, schema, table, "DUMMY", "255", 0, "string", false, true, null, "", "", "", false, null, false);
            return columns;
        }

        /// <summary>
        /// Hides a table only when its name is an exact system table name and both catalog and
        /// schema are empty or equal to fixed literal names. Any other catalog or schema keeps the
        /// table visible.
        /// </summary>
        internal static bool ShouldHideTable(string catalog, string schema, string table)
        {
            if (StringUtil.StartsWith(table, "sys_", true) && IsSystemTableName(table))
            {
                // A catalog counts as other only when it is non-empty and differs from the fixed
                // literal.
                bool otherCatalog = !StringUtil.IsNullOrEmpty(catalog) && !StringUtil.SameText(catalog, "EvdeFen");
                bool otherSchema = !StringUtil.IsNullOrEmpty(schema) && !StringUtil.SameText(schema, "Gmail");
                if (!otherCatalog && !otherSchema)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the table name is checked, with SameText against "dual". Catalog and schema are
        /// ignored.
        /// </summary>
        internal static bool IsDualTable(string catalog, string schema, string table)
        {
            return StringUtil.SameText(table, "dual");
        }

        /// <summary>
        /// Returns null when the option is missing or empty, or when parsing throws. Callers use
        /// that null to mean no setting and fall back to their own defaults.
        /// </summary>
        private static int? ReadOptionalInt(AdapterOptions options, string name)
        {
            string value = options.GetOption(name);
            if (!StringUtil.IsNullOrEmpty(value))
            {
                try
                {
                    return new int?(StringUtil.ParseInt(value, 0));
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        public static long EpochTicks = 621355968000000000L;
        public static FieldDefinition[] EmptyEntries = new FieldDefinition[0];
        /// <summary>
        /// The entry separators that ParsePseudoColumns uses to split the pseudo-column option.
        /// </summary>
        public static char[] Separators = new char[] { ';' };
    }
}
