/*
 * Wraps catalog metadata in typed lists built on NamedItemList. The items are columns, tables,
 * schemas, procedures, parameters and connection option records. Each list supplies its comparer,
 * the name used for by-name lookup, the mapping from property names to item fields, any extra
 * search rules and the exceptions raised for a bad index or name. ColumnList2 adds a multi-part
 * column search and a filter that copies the visible and matching columns into a new list.
 * CacheableQuery is a query command that passes messages to a name holder and accepts only results
 * within a row limit. LogMessages maps message keys to display text, and EntryCache shares
 * reference-counted readers by name.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace QueryRewriting
{
    /// <summary>
    /// List of ColumnInfo2 items that exposes per-ordinal and per-name accessors for column
    /// metadata. It also offers a layered search over table and column fields and a filtered copy
    /// that drops hidden and unmatched pseudo columns.
    /// </summary>
    internal class ColumnList2 : NamedItemList<ColumnInfo2>
    {
        public ColumnList2(ColumnInfo2[] catalogs) : base(catalogs) { }
        /// <summary>
        /// Starts from an empty array, so the list has no columns until items are added through the
        /// base list.
        /// </summary>
        public ColumnList2() : base(new ColumnInfo2[] { }) { }
        
        /// <summary>
        /// Returns the ColumnInfo2 object itself, unlike the string-returning GetItemAt below,
        /// which hides the inherited one.
        /// </summary>
        public ColumnInfo2 ColumnAt(int ordinal)
        {
            ColumnInfo2 catalog = base.GetItemAt(ordinal);
            return catalog;
        }
        public ColumnInfo2 ColumnByName(string name)
        {
            ColumnInfo2 catalog = this.GetItemByName(name);
            return catalog;
        }
        public int GetScale(int ordinal) 
        {
            int value = base.GetItemAt(ordinal).GetScale();
            return value;
        }
        /// <summary>
        /// Returns the catalog name of the column at the ordinal and does not change the list. The
        /// FilterColumns call that passes a ColumnInfo2 resolves to a different, inherited
        /// overload.
        /// </summary>
        public string AddItem(int ordinal)
        {
            string value = base.GetItemAt(ordinal).GetCatalogName();
            return value;
        }
        /// <summary>
        /// Returns the schema name of the column at the ordinal and leaves the list unchanged.
        /// </summary>
        public string RemoveItem(int ordinal)
        {
            string value = base.GetItemAt(ordinal).GetSchemaName();
            return value;
        }
        public string GetTableName(int ordinal)
        {
            string value = base.GetItemAt(ordinal).GetTableName();
            return value;
        }
        /// <summary>
        /// Hides the inherited GetItemAt(int) with a version that returns the column name, so code
        /// in this class reaches the ColumnInfo2 through base.GetItemAt.
        /// </summary>
        public string GetItemAt(int ordinal)
        {
            string value = base.GetItemAt(ordinal).GetColumnName();
            return value;
        }
        /// <summary>
        /// Looks the column up by name and returns its column name, not a position.
        /// </summary>
        public string IndexOfItem(string id)
        {
            string value = this.GetItemByName(id).GetColumnName();
            return value;
        }
        /// <summary>
        /// Returns the display name of the column at the ordinal.
        /// </summary>
        public string GetDataType(int ordinal)
        {
            string value = base.GetItemAt(ordinal).GetDisplayName();
            return value;
        }
        /// <summary>
        /// Returns the ordinal stored on the column at the given list position, which need not
        /// equal that position.
        /// </summary>
        public int GetOrdinal(int ordinal)
        {
            int value = base.GetItemAt(ordinal).GetOrdinal();
            return value;
        }
        public int GetOrdinalByName(string id)
        {
            int value = this.GetItemByName(id).GetOrdinal();
            return value;
        }
        public bool IsNullable(int ordinal)
        {
            bool value = base.GetItemAt(ordinal).IsNullable();
            return value;
        }
        public bool IsIdentity(int ordinal)
        {
            bool value = base.GetItemAt(ordinal).IsIdentity();
            return value;
        }
        public bool IsKey(int ordinal)
        {
            bool value = base.GetItemAt(ordinal).IsKey();
            return value;
        }
        public bool IsKeyByName(string id)
        {
            bool value = this.GetItemByName(id).IsKey();
            return value;
        }
        public bool IsComputed(int ordinal)
        {
            bool value = base.GetItemAt(ordinal).IsComputed();
            return value;
        }
        public bool IsComputedByName(string id)
        {
            bool value = this.GetItemByName(id).IsComputed();
            return value;
        }
        public bool IsReadOnly(int ordinal)
        {
            bool value = base.GetItemAt(ordinal).IsReadOnly();
            return value;
        }
        public bool IsReadOnlyByName(string id)
        {
            bool value = this.GetItemByName(id).IsReadOnly();
            return value;
        }
        /// <summary>
        /// True when FindColumn finds a column for the same two arguments. Any failure inside the
        /// search shows up here as false.
        /// </summary>
        public bool ContainsColumn(string catalogName, string schemaName)
        {
            bool found = (this.FindColumn(catalogName, schemaName) != null);
            return found;
        }

        
        /// <summary>
        /// Maps a property name, compared case-insensitively, to one of the four name fields of the
        /// column. Any other property name falls back to the table name.
        /// </summary>
        protected internal override string GetItemField(ColumnInfo2 value, string propertyName)
        {
            string propertyValue;
            if (StringUtil2.EqualsIgnoreCase("CatalogName", propertyName))
            {
                propertyValue = value.GetCatalogName();
            }
            else if (StringUtil2.EqualsIgnoreCase("SchemaName", propertyName))
            {
                propertyValue = value.GetSchemaName();
            }
            else if (StringUtil2.EqualsIgnoreCase("TableName", propertyName))
            {
                propertyValue = value.GetTableName();
            }
            else if (StringUtil2.EqualsIgnoreCase("ColumnName", propertyName))
            {
                propertyValue = value.GetColumnName();
            }
            else
            {
                propertyValue = value.GetTableName();
            }
            return propertyValue;
        }

        /// <summary>
        /// Turns the index search into an object. A result of -1 gives null, and a LogException
        /// raised while fetching the item also gives null.
        /// </summary>
        public ColumnInfo2 FindColumn(string catalogName, string schemaName) 
        {
            // FindColumnIndex passes catalogName as the column-name probe and schemaName as the
            // display-name probe, as traced through the chain below.
            int c = this.FindColumnIndex(catalogName, schemaName);
            try
            {
                return (c > -1) ? base.GetItemAt(c) : null;
            }
            catch (LogException)
            {
                return null;
            }
        }
        /// <summary>
        /// Delegates with a null namespace. FindColumnIndex("Id", null) reaches
        /// FindColumnIndexFull(null, null, "Id", null). The table test then passes for every column
        /// because serverName is null, and "Id" is matched against each column name.
        /// </summary>
        public int FindColumnIndex(string catalogName, string schemaName) 
        {
            int r = this.FindColumnIndexByTable(null, catalogName, schemaName);
            return r;
        }
        /// <summary>
        /// Delegates with a null server name, so the table-name test passes for every column unless
        /// the namespace test applies.
        /// </summary>
        public int FindColumnIndexByTable(string namespaceName, string catalogName, string schemaName)
        {
            int r = this.FindColumnIndexFull(null, namespaceName, catalogName, schemaName);
            return r;
        }
        /// <summary>
        /// Returns the first position whose column passes two tests in turn, or -1. Any exception
        /// during the scan also yields -1.
        /// </summary>
        public int FindColumnIndexFull(string serverName, string namespaceName, string catalogName, string schemaName)
        {
            try
            {
                // The namespace test applies only when namespaceName is non-empty and does not
                // match serverName. Otherwise serverName is compared with the table name.
                bool matchCatalog = (!StringUtil2.IsNullOrEmpty(namespaceName) && !StringHelper.Matches(namespaceName, serverName));
                // Likewise, schemaName is used only when it is non-empty and does not match
                // catalogName. Otherwise catalogName is compared with the column name.
                bool matchSchema = (!StringUtil2.IsNullOrEmpty(schemaName) && !StringHelper.Matches(schemaName, catalogName));
                
                for (int i = 0; i < this.Count(); i++) 
                {
                    ColumnInfo2 binding = base.GetItemAt(i);

                    // With the namespace test, namespaceName must match the column's type name.
                    // Without it, a null serverName accepts every column, and a non-null one must
                    // match the table name.
                    bool matchCatalogName = (matchCatalog) ? StringHelper.Matches(namespaceName, binding.GetTypeName()) : (serverName == null || StringHelper.Matches(serverName, binding.GetTableName()));
                    if (!matchCatalogName) 
                    {
                        continue;
                    }

                    // With the schema test, schemaName must match the display name. Without it,
                    // catalogName must be non-null and match the column name, so a null
                    // catalogName with no schemaName finds nothing.
                    bool matchSchemaName = (matchSchema) ? StringHelper.Matches(schemaName, binding.GetDisplayName()) : (catalogName != null && StringHelper.Matches(catalogName, binding.GetColumnName()));
                    if (!matchSchemaName)
                    {
                        continue;
                    }

                    // Stops at the first match, so on duplicates the earliest position wins.
                    return i;
                }
            }
            catch (Exception)
            {
                // Does no matter, continue and return -1
            }
            return -1;
        }
        public ColumnInfo2[] ToArray()
        {
            ColumnInfo2[] bindings = this.Items.ToArray();
            return bindings;
        }
        /// <summary>
        /// Builds a new list and leaves this one unchanged. Columns keep their original relative
        /// order.
        /// </summary>
        public ColumnList2 FilterColumns(string serverName, bool skipBuiltinSCM, PseudoColumnMap cols)
        {
            ColumnList2 rsBindings = new ColumnList2();
            for (int i = 0; i < this.Items.Size(); i++)
            {
                ColumnInfo2 binding = this.Items.GetAt(i);
                // When skipBuiltinSCM is false, hidden columns are dropped. When it is true, they
                // are kept.
                if (!skipBuiltinSCM && binding.IsHidden()) continue;
                // The column counts as a pseudo column only if its IsPseudoColumn extra text
                // converts to true. A missing or unconvertible value is read as false, so cols is
                // consulted only for pseudo columns.
                if (StringUtil2.ToBoolean(binding.ResolveText("IsPseudoColumn"), false))
                {
                    /* skip pseudo columns that the given column map does not match */
                    string schemeName = binding.GetTableName();
                    // A pseudo column with no table name is checked against the caller's
                    // serverName instead.
                    if (schemeName == null)
                        schemeName = serverName;
                    // A pseudo column is kept only if the column map matches its table (or server)
                    // name and column name.
                    if (cols.Matches(schemeName, binding.GetColumnName() ) == false)
                        continue;
                }
                // Passing a ColumnInfo2 selects an add overload inherited from the base list, not
                // the int overload declared above.
                rsBindings.AddItem(binding);
            }
            ColumnList2 ret = rsBindings;
            return ret;
        }

        #region Overridden Properties
        /// <summary>
        /// Reads a named extra text value from the column's ResolveText.
        /// </summary>
        public override String GetExtraInfoAt(int ordinal, string name) { String value = base.GetItemAt(ordinal).ResolveText(name); return value; }
        public override String GetExtraInfoByName(string id, string name) { String value = this.GetItemByName(id).ResolveText(name); return value; }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Returns all the names resolved on the column. The name argument plays no part in the
        /// result.
        /// </summary>
        public override String[] GetExtraInfoArrayAt(int ordinal, string name) { String[] value = base.GetItemAt(ordinal).ResolveNames(); return value; }
        public override String[] GetExtraInfoArrayByName(string id) { String[] value = this.GetItemByName(id).ResolveNames(); return value; }
        /// <summary>
        /// Orders null before any non-null item, with two nulls equal. Non-null items are ordered
        /// by catalog, then schema, then table, then column name, each through CompareNames. For
        /// example, with equal catalogs and schemas, the first differing table name decides, and
        /// column names are not looked at.
        /// </summary>
        public override int CompareItems(ColumnInfo2 left, ColumnInfo2 right)
        {
            int c;
            if (left != null)
            {
                if (right != null)
                {
                    c = this.CompareNames(left.GetCatalogName(), right.GetCatalogName());
                    if (c != 0) { return (c); }
                    c = this.CompareNames(left.GetSchemaName(), right.GetSchemaName());
                    if (c != 0) { return (c); }
                    c = this.CompareNames(left.GetTableName(), right.GetTableName());
                    if (c != 0) { return (c); }
                    c = this.CompareNames(left.GetColumnName(), right.GetColumnName());
                    return c;
                }
                else { return 1; }
            }
            else
            {
                if (right != null) { return -1; } else { return 0; }
            }
        }
        /// <summary>
        /// Uses the column name as the item's name for this list.
        /// </summary>
        protected internal override string GetItemName(ColumnInfo2 value) { String s = value.GetColumnName(); return s; }

        /// <summary>
        /// Always throws. For a non-empty list the message also names the table of the first
        /// column, taken from position 0.
        /// </summary>
        protected internal override void ThrowIndexOutOfRange(int ordinal)
        {
            // An empty list has no first column to name, so the shorter message is used.
            if (this.Count() <= 0)
            { throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Invalid column index [{0}]", new Object[] { ordinal }); }
            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Invalid column index [{0}] for table '{1}'.", new Object[] { ordinal, this.GetTableName(0) });
        }
        /// <summary>
        /// Same pattern as the index error. The table of the first column is added when one exists.
        /// </summary>
        protected internal override void ThrowKeyNotFound(string id)
        {
            if (this.Count() <= 0)
            { throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Invalid column name '{0}'.", new Object[] { id }); }
            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Invalid column name '{0}' for table '{1}'.", new Object[] { id, this.GetTableName(0) });
        }
        /// <summary>
        /// Adds two search codes on top of the base rules. 1001 keeps columns that are not hidden,
        /// and 1002 keeps columns that are not pseudo columns. All other codes go to the base rule.
        /// </summary>
        protected internal override bool MatchesRule(ColumnInfo2 value, int ordinalSearch, string id, string propertyName)
        {
            bool match;
            if (ordinalSearch == 1001) { match = !value.IsHidden(); }
            else if (ordinalSearch == 1002)
            {
                // If reading or converting IsPseudoColumn throws, the column is treated as not
                // matching.
                try { match = (!StringUtil2.ToBoolean(value.ResolveText("IsPseudoColumn"), false)); }
                catch { match = false; }
            }
            else { match = base.MatchesRule(value, ordinalSearch, id, propertyName); }
            return match;
        }
        #endregion
    }

    /// <summary>
    /// ColumnList2 that can only be built from an array of columns, with all behavior inherited.
    /// </summary>
    internal class ColumnSubset : ColumnList2
    {
        public ColumnSubset(ColumnInfo2[] tables) : base(tables) { }
    }

    /// <summary>
    /// List of ConnectionOptions2 items with no ordering and no names.
    /// </summary>
    internal class ItemList2 : NamedItemList<ConnectionOptions2>
    {
        public ItemList2() : base(new ConnectionOptions2[] { }) { }
        public ConnectionOptions2[] ToArray()
        {
            ConnectionOptions2[] schemas = this.Items.ToArray();
            return schemas;
        }
        /// <summary>
        /// Every pair compares as equal, so this comparer never separates two items.
        /// </summary>
        public override int CompareItems(ConnectionOptions2 left, ConnectionOptions2 right)
        {
            int c = 0;
            return c;
        }
        /// <summary>
        /// Items have a null name here, so a by-name match has no name field to compare against.
        /// </summary>
        protected internal override string GetItemName(ConnectionOptions2 value)
        {
            String s = null;
            return s;
        }
    }

    /// <summary>
    /// List of ExtendedConnectionOptions ordered by alias, host, path and fragment. The
    /// catalog-style property names are mapped onto those four fields.
    /// </summary>
    internal class KeyColumnList : NamedItemList<ExtendedConnectionOptions>
    {
        public KeyColumnList() : base(new ExtendedConnectionOptions[] { }) { }
        public ExtendedConnectionOptions[] ToArray()
        {
            ExtendedConnectionOptions[] bindings = this.Items.ToArray();
            return bindings;
        }
        /// <summary>
        /// Null sorts before non-null. Otherwise the first differing field among alias, host, path
        /// and fragment decides.
        /// </summary>
        public override int CompareItems(ExtendedConnectionOptions left, ExtendedConnectionOptions right)
        {
            int c;
            if (left != null)
            {
                if (right != null)
                {
                    c = this.CompareNames(left.GetAlias(), right.GetAlias());
                    if (c != 0) { return (c); }
                    c = this.CompareNames(left.GetHost(), right.GetHost());
                    if (c != 0) { return (c); }
                    c = this.CompareNames(left.GetPath(), right.GetPath());
                    if (c != 0) { return (c); }
                    c = this.CompareNames(left.GetFragment(), right.GetFragment());
                    return c;
                }
                else { return 1; }
            }
            else
            {
                if (right != null) { return -1; } else { return 0; }
            }
        }
        /// <summary>
        /// Maps CatalogName to alias, SchemaName to host, TableName to path and ColumnName to
        /// fragment, all case-insensitively. Any other name falls back to path.
        /// </summary>
        protected internal override string GetItemField(ExtendedConnectionOptions value, string propertyName)
        {
            String propertyValue;
            if (StringUtil2.EqualsIgnoreCase("CatalogName", propertyName))
            {
                propertyValue = value.GetAlias();
            }
            else if (StringUtil2.EqualsIgnoreCase("SchemaName", propertyName))
            {
                propertyValue = value.GetHost();
            }
            else if (StringUtil2.EqualsIgnoreCase("TableName", propertyName))
            {
                propertyValue = value.GetPath();
            }
            else if (StringUtil2.EqualsIgnoreCase("ColumnName", propertyName))
            {
                propertyValue = value.GetFragment();
            }
            else
            {
                propertyValue = value.GetPath();
            }
            return propertyValue;
        }
        /// <summary>
        /// Items have a null name here.
        /// </summary>
        protected internal override string GetItemName(ExtendedConnectionOptions value)
        {
            String s = null;
            return s;
        }
    }

    /// <summary>
    /// List of ConnectionDescriptor2 items with no ordering and no names. All pairs compare as
    /// equal and every name is null.
    /// </summary>
    internal class ConstraintList : NamedItemList<ConnectionDescriptor2>
    {
        public ConstraintList() : base(new ConnectionDescriptor2[] { }) { }
        public ConnectionDescriptor2[] ToArray()
        {
            ConnectionDescriptor2[] columns = this.Items.ToArray();
            return columns;
        }
        public override int CompareItems(ConnectionDescriptor2 left, ConnectionDescriptor2 right)
        {
            int c = 0;
            return c;
        }
        protected internal override string GetItemName(ConnectionDescriptor2 value)
        {
            String s = null;
            return s;
        }
    }

    /// <summary>
    /// List of SessionInfo items. Each item's GetName is used as the catalog field and its GetValue
    /// as the schema field, which is also the item's lookup name.
    /// </summary>
    internal class SchemaList : NamedItemList<SessionInfo>
    {
        public SchemaList(SessionInfo[] tables) : base(tables) { }
        public SchemaList() : base(new SessionInfo[] { }) { }
        
        public SessionInfo ItemAt(int ordinal)
        {
            SessionInfo table = this.GetItemAt(ordinal);
            return table;
        }
        public SessionInfo[] ToArray()
        {
            SessionInfo[] tables = this.Items.ToArray();
            return tables;
        }
        /// <summary>
        /// Returns the first position whose GetName equals catalogName and whose GetValue equals
        /// schemaName, both compared with StringUtil2.EqualsIgnoreCase, or -1.
        /// </summary>
        public int FindIndex(string catalogName, string schemaName)
        {
            int count = this.Count();
            for (int i = 0; i < count; i++)
            {
                // An exception for one item skips that item only, and the scan goes on with the
                // next position.
                try
                {
                    SessionInfo schema = this.ItemAt(i);
                    if (StringUtil2.EqualsIgnoreCase(catalogName, schema.GetName()))
                    {
                        if (StringUtil2.EqualsIgnoreCase(schemaName, schema.GetValue()))
                        {
                            return i;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return -1;
        }

        
        /// <summary>
        /// Null sorts first. Otherwise items are ordered by GetName, then GetValue.
        /// </summary>
        public override int CompareItems(SessionInfo left, SessionInfo right)
        {
            int c;
            if (left != null)
            {
                if (right != null)
                {
                    c = this.CompareNames(left.GetName(), right.GetName());
                    if (c != 0) { return (c); }
                    c = this.CompareNames(left.GetValue(), right.GetValue());
                    return c;
                }
                else { return 1; }
            }
            else
            {
                if (right != null) { return -1; } else { return 0; }
            }
        }
        /// <summary>
        /// The item's lookup name is its GetValue, not its GetName.
        /// </summary>
        protected internal override string GetItemName(SessionInfo value) { String s = value.GetValue(); return s; }
        
        protected internal override string GetItemField(SessionInfo value, string propertyName)
        {
            String propertyValue;
            if (StringUtil2.EqualsIgnoreCase("CatalogName", propertyName))
            {
                propertyValue = value.GetName();
            }
            else if (StringUtil2.EqualsIgnoreCase("SchemaName", propertyName))
            {
                propertyValue = value.GetValue();
            }
            else
            {
                // Any property other than the two catalog names yields an empty string rather than
                // falling back to another field.
                propertyValue = "";
            }
            return propertyValue;
        }
    }

    /// <summary>
    /// List of ProcedureInfo items ordered by catalog, schema and procedure name, with
    /// procedure-specific field mapping and error messages.
    /// </summary>
    internal class ProcedureList : NamedItemList<ProcedureInfo>
    {
        public ProcedureList(ProcedureInfo[] procedures) : base(procedures) { }
        public ProcedureList() : base(new ProcedureInfo[] { }) { }

        public string GetCatalogName(int ordinal)
        {
            string value = this.GetItemAt(ordinal).GetCatalogName();
            return value;
        }
        public string GetSchemaName(int ordinal)
        {
            string value = this.GetItemAt(ordinal).GetSchemaName();
            return value;
        }
        public string GetProcedureName(int ordinal)
        {
            string value = this.GetItemAt(ordinal).GetProcedureName();
            return value;
        }

        public ProcedureInfo[] ToArray()
        {
            ProcedureInfo[] procedures = this.Items.ToArray();
            return procedures;
        }

        public override String GetExtraInfoAt(int ordinal, string name) { String value = this.GetItemAt(ordinal).ResolveText(name); return value; }
        public override String GetExtraInfoByName(string id, string name) { String value = this.GetItemByName(id).ResolveText(name); return value; }
        public override String[] GetExtraInfoArrayAt(int ordinal, string name) { String[] value = this.GetItemAt(ordinal).ResolveNames(); return value; }
        public override String[] GetExtraInfoArrayByName(string id) { String[] value = this.GetItemByName(id).ResolveNames(); return value; }
        /// <summary>
        /// Maps CatalogName, SchemaName, ProcedureName and ProcedureType case-insensitively. Any
        /// other property name falls back to the procedure name.
        /// </summary>
        protected internal override string GetItemField(ProcedureInfo value, string propertyName)
        {
            String propertyValue;
            if (StringUtil2.EqualsIgnoreCase("CatalogName", propertyName)) {
                propertyValue = value.GetCatalogName();
            } else if (StringUtil2.EqualsIgnoreCase("SchemaName", propertyName))
            {
                propertyValue = value.GetSchemaName();
            }
            else if (StringUtil2.EqualsIgnoreCase("ProcedureName", propertyName))
            {
                propertyValue = value.GetProcedureName();
            }
            else if (StringUtil2.EqualsIgnoreCase("ProcedureType", propertyName))
            {
                propertyValue = value.GetProcedureType();
            } else
            {
                propertyValue = value.GetProcedureName();
            }
            return propertyValue;
        }

        /// <summary>
        /// Null sorts before non-null. Otherwise the first differing name among catalog, schema and
        /// procedure decides.
        /// </summary>
        public override int CompareItems(ProcedureInfo left, ProcedureInfo right)
        {
            int c;
            if (left != null)
            {
                if (right != null)
                {
                    c = this.CompareNames(left.GetCatalogName(), right.GetCatalogName());
                    if (c != 0) { return (c); }
                    c = this.CompareNames(left.GetSchemaName(), right.GetSchemaName());
                    if (c != 0) { return (c); }
                    c = this.CompareNames(left.GetProcedureName(), right.GetProcedureName());
                    return c;
                }
                else { return 1; }
            }
            else
            {
                if (right != null) { return -1; } else { return 0; }
            }
        }
        protected internal override string GetItemName(ProcedureInfo value) { String s = value.GetProcedureName(); return s; }
        
        /// <summary>
        /// Always throws, with the bad index in the message.
        /// </summary>
        protected internal override void ThrowIndexOutOfRange(int ordinal)
        {
            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Invalid procedure index [{0}].", new Object[] { ordinal });
        }
        protected internal override void ThrowKeyNotFound(string id)
        {
            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Invalid procedure name '{0}'", new Object[] { id });
        }
        /// <summary>
        /// Search code 1001 keeps only procedures that are not hidden. Every other code uses the
        /// base rule.
        /// </summary>
        protected internal override bool MatchesRule(ProcedureInfo value, int ordinalSearch, string id, string propertyName)
        {
            bool match = (ordinalSearch == 1001) ? !value.IsHidden() : base.MatchesRule(value, ordinalSearch, id, propertyName);
            return match;
        }
    }

    /// <summary>
    /// List of ProcedureParameterInfo items whose ordering switches between column name and
    /// procedure-plus-position, depending on compareMode.
    /// </summary>
    internal class ParameterList : NamedItemList<ProcedureParameterInfo>
    {
        public ParameterList() : base(new ProcedureParameterInfo[] { }) { }
        public ParameterList(ProcedureParameterInfo[] parameters) : base(parameters) { }

        public ProcedureParameterInfo ParameterAt(int ordinal)
        {
            ProcedureParameterInfo parameter = base.GetItemAt(ordinal);
            return parameter;
        }
        public string GetParameterName(int ordinal)
        {
            string value = base.GetItemAt(ordinal).GetParameterName();
            return value;
        }
        public string GetCatalogName(int ordinal)
        {
            string value = base.GetItemAt(ordinal).GetCatalogName();
            return value;
        }
        /// <summary>
        /// Returns the schema name of the parameter at the ordinal and leaves the list unchanged.
        /// </summary>
        public string AddItem(int ordinal)
        {
            string value = base.GetItemAt(ordinal).GetSchemaName();
            return value;
        }
        /// <summary>
        /// Returns the procedure name of the parameter at the ordinal. ThrowIndexOutOfRange and
        /// ThrowKeyNotFound use it at position 0 to name the procedure.
        /// </summary>
        public string RemoveItem(int ordinal)
        {
            string value = base.GetItemAt(ordinal).GetProcedureName();
            return value;
        }
        public string GetColumnName(int ordinal)
        {
            string value = base.GetItemAt(ordinal).GetColumnName();
            return value;
        }
        /// <summary>
        /// Hides the inherited GetItemAt with a version that returns the parameter's data type
        /// code, so the class reaches the item itself through base.GetItemAt.
        /// </summary>
        public int GetItemAt(int ordinal)
        {
            int value = base.GetItemAt(ordinal).GetDataType();
            return value;
        }
        /// <summary>
        /// Returns the size of the parameter at the ordinal.
        /// </summary>
        public int IndexOfItem(int ordinal)
        {
            int value = base.GetItemAt(ordinal).GetSize();
            return value;
        }
        /// <summary>
        /// Returns the parameter's direction value.
        /// </summary>
        public int GetPrecision(int ordinal)
        {
            int value = base.GetItemAt(ordinal).GetDirection();
            return value;
        }
        /// <summary>
        /// Returns the parameter's position value.
        /// </summary>
        public int GetScale(int ordinal)
        {
            int value = base.GetItemAt(ordinal).GetPosition();
            return value;
        }
        public int GetOrdinal(int ordinal)
        {
            int value = base.GetItemAt(ordinal).GetOrdinal();
            return value;
        }
        
        /// <summary>
        /// Values accepted by SetCompareMode. CompareItems tests only for ModeOrdinal, so any other
        /// value compares by column name.
        /// </summary>
        public static readonly int ModeName = 1;
        public static readonly int ModeOrdinal = 2;
        /// <summary>
        /// New lists compare by column name until SetCompareMode changes this.
        /// </summary>
        private int compareMode = ModeName;

        public override String GetExtraInfoAt(int ordinal, string name) { String value = base.GetItemAt(ordinal).ResolveText(name); return value; }
        public override String GetExtraInfoByName(string id, string name) { String value = this.GetItemByName(id).ResolveText(name); return value; }
        public override String[] GetExtraInfoArrayAt(int ordinal, string name) { String[] value = base.GetItemAt(ordinal).ResolveNames(); return value; }
        public override String[] GetExtraInfoArrayByName(string id) { String[] value = this.GetItemByName(id).ResolveNames(); return value; }
        /// <summary>
        /// Null sorts before non-null, and two nulls are equal. Non-null items are compared by the
        /// rule that compareMode selects.
        /// </summary>
        public override int CompareItems(ProcedureParameterInfo left, ProcedureParameterInfo right)
        {
            int c;
            if (left != null)
            {
                if (right != null)
                {
                    // In ordinal mode, parameters are grouped by procedure name and then ordered
                    // by position within the procedure.
                    if (compareMode == ModeOrdinal)
                    {
                        c = this.CompareNames(left.GetProcedureName(), right.GetProcedureName());
                        if (c == 0)
                        {
                            // The position difference gives the sign. For example, positions 3 and
                            // 1 give 2, so the parameter at position 3 sorts after the one at
                            // position 1.
                            c = left.GetPosition() - right.GetPosition();
                        }
                        return c;
                    }
                    // In any other mode, only column names are compared, so parameters of
                    // different procedures with the same column name compare as equal.
                    c = this.CompareNames(left.GetColumnName(), right.GetColumnName());
                    return c;
                }
                else { return 1; }
            }
            else
            {
                if (right != null) { return -1; } else { return 0; }
            }
        }
        /// <summary>
        /// Maps the catalog, schema, procedure and column names case-insensitively. Direction is
        /// returned as its number in text form, and any other property name falls back to the
        /// procedure name.
        /// </summary>
        protected internal override  string GetItemField(ProcedureParameterInfo value, string propertyName)
        {
            String propertyValue;
            if (StringUtil2.EqualsIgnoreCase("CatalogName", propertyName))
            {
                propertyValue = value.GetCatalogName();
            }
            else if (StringUtil2.EqualsIgnoreCase("SchemaName", propertyName))
            {
                propertyValue = value.GetSchemaName();
            }
            else if (StringUtil2.EqualsIgnoreCase("ProcedureName", propertyName))
            {
                propertyValue = value.GetProcedureName();
            }
            else if (StringUtil2.EqualsIgnoreCase("ColumnName", propertyName))
            {
                propertyValue = value.GetColumnName();
            }
            else if (StringUtil2.EqualsIgnoreCase("Direction", propertyName))
            {
                propertyValue = ""+ value.GetDirection();
            }
            else
            {
                propertyValue = value.GetProcedureName();
            }
            return propertyValue;
        }


        /// <summary>
        /// Searches by column name alone, without a procedure filter.
        /// </summary>
        public int FindParameterIndexByName(String name) 
        {
            int c = this.FindParameterIndex(null, name);
            return c;
        }
        /// <summary>
        /// Returns the first position whose column name matches name, and whose procedure name also
        /// matches type when type is non-empty. Otherwise it returns -1, including after any
        /// exception during the scan.
        /// </summary>
        public int FindParameterIndex(string type, string name)
        {
            try
            {
                for (int i = 0; i < this.Count(); i++)
                {
                    ProcedureParameterInfo rsParam = base.GetItemAt(i);
                    // A null or empty type skips the procedure-name filter.
                    if (!StringUtil2.IsNullOrEmpty(type))
                    {
                        if (!StringHelper.Matches(type, rsParam.GetProcedureName()))
                        {
                            continue;
                        }
                    }
                    // A null name never matches, so FindParameterIndexByName(null) always returns
                    // -1.
                    if (name == null || !StringHelper.Matches(name, rsParam.GetColumnName()))
                    {
                        continue;
                    }
                    return i;
                }
            }
            catch (Exception)
            {
                // Does no matter, continue and return -1
            }
            return -1;
        }

        /// <summary>
        /// Returns the items as an array in their current list order. This method itself applies no
        /// comparer.
        /// </summary>
        public ProcedureParameterInfo[] Sort()
        {
            ProcedureParameterInfo[] parameters = this.Items.ToArray();
            return parameters;
        }
        /// <summary>
        /// Stores the value as compareMode. It affects every later CompareItems call on this list.
        /// </summary>
        public void SetCompareMode(int joinType)
        {
            compareMode = joinType;
        }


        /// <summary>
        /// Uses the parameter's column name as its lookup name.
        /// </summary>
        protected internal override string GetItemName(ProcedureParameterInfo value) { String s = value.GetColumnName(); return s; }
        /// <summary>
        /// Always throws. For a non-empty list the message names the procedure of the first
        /// parameter.
        /// </summary>
        protected internal override void ThrowIndexOutOfRange(int ordinal)
        {
            if (this.Count() <= 0)
            { throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Invalid parameter index [{0}].", new Object[] { ordinal }); }
            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Invalid parameter index [{0}] for procedure '{1}'.", new Object[] { ordinal, this.RemoveItem(0) });
        }
        protected internal override void ThrowKeyNotFound(string id)
        {
            if (this.Count() <= 0)
            { throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Invalid parameter name '{0}'.", new Object[] { id }); }
            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Invalid parameter name '{0}' for procedure '{1}'", new Object[] { id, this.RemoveItem(0) });
        }
    }

    /// <summary>
    /// List of TableInfo items ordered by catalog, schema and table name. By-name searches can
    /// match an InternalTableName alias before the table name.
    /// </summary>
    internal class TableList : NamedItemList<TableInfo>
    {
        public TableList(TableInfo[] tables) : base(tables) { }
        public TableList() : base(new TableInfo[] { }) { }
        
        public TableInfo TableAt(int ordinal)
        {
            TableInfo table = this.GetItemAt(ordinal);
            return table;
        }
        public TableInfo TableByName(string id)
        {
            TableInfo table = this.GetItemByName(id);
            return table;
        }

        public TableInfo[] ToArray()
        {
            TableInfo[] tables = this.Items.ToArray();
            return tables;
        }

        /// <summary>
        /// Returns the position of the first table whose catalog, schema and name compare equal to
        /// the given values under CompareItems, or -1.
        /// </summary>
        public int FindTableIndex(string catalogName, string schemaName, string name)
        {
            int count = this.Count();
            // A throwaway TableInfo that carries only the three search keys, so the same comparer
            // used for ordering does the matching.
            TableInfo tmpTable = new TableInfo(catalogName, schemaName, name, null, null, null, false, null);
            for (int i = 0; i < count; i++)
            {
                try
                {
                    TableInfo table = this.TableAt(i);
                    // An exception for one table skips that table and does not end the search.
                    if (this.CompareItems(tmpTable, table) == 0) { return i; }
                }
                catch (Exception) {
                    // Does no matter, continue and return -1
                }
            }
            return -1;
        }


        public override String GetExtraInfoAt(int ordinal, string name) { String value = this.GetItemAt(ordinal).ResolveText(name); return value; }
        public override String GetExtraInfoByName(string id, string name) { String value = this.GetItemByName(id).ResolveText(name); return value; }
        public override String[] GetExtraInfoArrayAt(int ordinal, string name) { String[] value = this.GetItemAt(ordinal).ResolveNames(); return value; }
        public override String[] GetExtraInfoArrayByName(string id) { String[] value = this.GetItemByName(id).ResolveNames(); return value; }
        /// <summary>
        /// Null sorts before non-null. Otherwise the first differing name among catalog, schema and
        /// table decides.
        /// </summary>
        public override int CompareItems(TableInfo left, TableInfo right)
        {
            int c;
            if (left != null)
            {
                if (right != null)
                {
                    c = this.CompareNames(left.GetCatalogName(), right.GetCatalogName());
                    if (c != 0) { return (c); }
                    c = this.CompareNames(left.GetSchemaName(), right.GetSchemaName());
                    if (c != 0) { return (c); }
                    c = this.CompareNames(left.GetName(), right.GetName());
                    return c;
                }
                else { return 1; }
            }
            else
            {
                if (right != null) { return -1; } else { return 0; }
            }
        }
        /// <summary>
        /// Uses the table name as the item's lookup name.
        /// </summary>
        protected internal override string GetItemName(TableInfo value) { String s = value.GetName(); return s; }
        
        /// <summary>
        /// Maps CatalogName, SchemaName, TableName, InternalTableName (read from extra text) and
        /// TableType case-insensitively. Any other property name falls back to the table name.
        /// </summary>
        protected internal override string GetItemField(TableInfo value, string propertyName)
        {
            String propertyValue;
            if (StringUtil2.EqualsIgnoreCase("CatalogName", propertyName))
            {
                propertyValue = value.GetCatalogName();
            }
            else if (StringUtil2.EqualsIgnoreCase("SchemaName", propertyName))
            {
                propertyValue = value.GetSchemaName();
            }
            else if (StringUtil2.EqualsIgnoreCase("TableName", propertyName))
            {
                propertyValue = value.GetName();
            }
            else if (StringUtil2.EqualsIgnoreCase("InternalTableName", propertyName))
            {
                propertyValue = value.ResolveText("InternalTableName");
            }
            else if (StringUtil2.EqualsIgnoreCase("TableType", propertyName))
            {
                propertyValue = value.GetTableType();
            }
            else
            {
                propertyValue = value.GetName();
            }
            return propertyValue;
        }
        /// <summary>
        /// Search code 1001 keeps tables that are not hidden. A TableName search is tried against
        /// the InternalTableName alias first, then against the table name.
        /// </summary>
        protected internal override bool MatchesRule(TableInfo value, int ordinalSearch, string id, string propertyName)
        {
            bool match;
            if (ordinalSearch == 1001)
            {
                match = !value.IsHidden();
            } else if ((propertyName != null) && propertyName.Equals("TableName")) {
                String alias = value.ResolveText("InternalTableName");
                // The alias step runs only when the InternalTableName text is non-null and
                // non-empty.
                if ((alias != null) && (alias.Length > 0))
                {
                    match = base.MatchesRule(value, ordinalSearch, id, "InternalTableName");
                    if (match)
                    {
                        // A match on the alias is enough. When the alias does not match, the
                        // search falls through to the ordinary TableName rule.
                        return true;
                    }
                } 
                match = base.MatchesRule(value, ordinalSearch, id, propertyName);
            } else
            {
                match = base.MatchesRule(value, ordinalSearch, id, propertyName);
            }
            return match;
        }

        /// <summary>
        /// Always throws, with the bad index in the message.
        /// </summary>
        protected internal override void ThrowIndexOutOfRange(int ordinal)
        {
            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Invalid table index [{0}].", new Object[] { ordinal });
        }
        protected internal override void ThrowKeyNotFound(string id)
        {
            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Invalid table name '{0}'", new Object[] { id });
        }
    }

    /// <summary>
    /// ForwardingTarget built from a handle and command text, with no behavior of its own.
    /// </summary>
    internal class QueryCommand : ForwardingTarget 
    {
        #region  Class Constructors

        public QueryCommand(LogWriterHandle conn, string text) : base(conn, text) { }

        #endregion
    }

    /// <summary>
    /// Query command with no handle that reports messages to a name holder and accepts a result
    /// only when the row count is within a limit.
    /// </summary>
    internal class CacheableQuery : QueryCommand
    {
        /// <summary>
        /// Receives messages through SetName. It is cleared by Detach, after which the command
        /// reports no target and accepts nothing.
        /// </summary>
        private INameHolder param;

        /// <summary>
        /// Passes a null handle to the base. The row-count limit is kept in the inherited verbosity
        /// field.
        /// </summary>
        public CacheableQuery(INameHolder param, int rowCountLimit, String sql) : base(null, sql)
        {
            this.param = param;
            // IsSupported reads this value as the largest row count it accepts.
            verbosity = rowCountLimit;
        }
        
        protected override bool HasTarget()
        {
            bool ret = param != null; 
            return ret;
        }
        /// <summary>
        /// Only the description reaches the holder, and errorCode is not used. This needs param to
        /// be set, so it is unusable after Detach.
        /// </summary>
        protected override void EmitMessage(int errorCode, string desc)
        {
            param.SetName(desc);
        }
        
        /// <summary>
        /// Rejects a known row count above the limit and rejects everything once param is gone. A
        /// row count of -1 bypasses the limit check.
        /// </summary>
        public override bool IsSupported(int rowCount, IChainBuilder row)
        {
            bool ret;
            // With a limit of 100, a row count of 150 is rejected, while 100 or -1 is accepted as
            // long as param is still set.
            if (rowCount != -1 && rowCount > verbosity) {
                ret = false;
            } else if (param == null) {
                ret = false;
            } else {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Returns the builder unchanged, so this command adds nothing to each record.
        /// </summary>
        protected override IChainBuilder PrepareRecord(IChainBuilder cache)
        {
            return cache;
        }

        public override void Detach()
        {
            // Cleared before the base detaches, so HasTarget and IsSupported already report false
            // by then.
            param = null;
            base.Detach();
        }
    }

    /// <summary>
    /// Message joiner that turns log message keys into their display text for the default language.
    /// Keys with no entry are returned unchanged.
    /// </summary>
    internal class LogMessages : ITextJoiner 
    {
        /// <summary>
        /// Shared instance that Format passes to MessageFormatter.
        /// </summary>
        public static LogMessages Instance = new LogMessages();

        /// <summary>
        /// Key-to-text table filled once in the constructor and only read afterwards.
        /// </summary>
        private readonly PropertyDictionary<string, string> k = new PropertyDictionary<string, string>();

        #region Constructors

        protected internal LogMessages() 
        {
            k.Put("Page successful: {0} results ({1} ms)", "Page successful: {0} results ({1} ms).");
            k.Put("Success: {0} results ({1} ms)", "Success: {0} results ({1} ms).");
            k.Put("Success: ({0} ms)", "Success: ({0} ms).");
            k.Put("NextPage: [{0}]", "NextPage: [{0}]. ");
            k.Put("Executed query: [{0}]", "Executed query: [{0}].");
            k.Put("Executing query: [{0}]", "Executing query: [{0}].");
            k.Put("Normalized query: [{0}]", "Normalized query: [{0}]");
            k.Put("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", "Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.");
            k.Put("Mode: [Schema Only]", " Mode: [Schema Only].");
            k.Put("Cache: {0} rows inserted or updated.", "Cache: {0} rows inserted or updated.");
            k.Put("Opened {0} connection. Version: {1}. Git: {2}.", "Opened {0} connection. Version: {1}.");
            k.Put("Edition: [{0}].", "Edition: [{0}].");
            k.Put("Connection String: {0}", "Connection String: {0}");

            k.Put("Executed  catalog query", "Executed catalog query,");
            k.Put("Executing catalog query", "Executing catalog query.");
            k.Put("Executed  schema query: [{0}]", "Executed schema query: [{0}],");
            k.Put("Executing schema query: [{0}]", "Executing schema query: [{0}].");
            k.Put("Executed  table schema query: Table: [{0}]", "Executed table schema query: Table: [{0}], ");
            k.Put("Executing table schema query: [{0}]", "Executing table schema query: [{0}]. ");
            k.Put("Executed  view schema query: [{0}]", "Executed view schema query: [{0}],");
            k.Put("Executing view schema query: [{0}]", "Executing view schema query: [{0}].");
            k.Put("Executed  column schema query: [{0}]", "Executed column schema query: [{0}], ");
            k.Put("Executing column schema query: [{0}]", "Executing column schema query: [{0}]. ");
            k.Put("Executed procedure schema query: [{0}]", "Executed procedure schema query: [{0}], ");
            k.Put("Executing procedure schema query: [{0}]", "Executing procedure schema query: [{0}], ");
            k.Put("Executed procedure parameters schema query: [{0}]", "Executed procedure parameters schema query: [{0}]. ");
            k.Put("Executing procedure parameters schema query: [{0}]", "Executing procedure parameters schema query: [{0}],");
            // These keys repeat the procedure entries above. What Join returns for them depends on
            // how PropertyDictionary.Put handles an existing key.
            k.Put("Executed procedure schema query: [{0}]", "Executed function schema query: [{0}], ");
            k.Put("Executing procedure schema query: [{0}]", "Executing function schema query: [{0}], ");
            k.Put("Executed procedure parameters schema query: [{0}]", "Executed function parameters schema query: [{0}]. ");
            k.Put("Executing procedure parameters schema query: [{0}]", "Executing function parameters schema query: [{0}],");
            k.Put("Executed  indexes schema query: [{0}]", "Executed indexes schema query: [{0}],");
            k.Put("Executing indexes schema query: [{0}]", "Executing indexes schema query: [{0}].");
            k.Put("Executing cache query: [{0}]", "Executing cache query: [{0}] ");
            k.Put("Executed  cache query: [{0}]", "Executed cache query: [{0}] ");
            k.Put("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).");
            k.Put("Args: [{0}].", "Args: [{0}].");
            k.Put("Error: {0}", "Error: {0}");
            k.Put("Cache failed: {0}", "Cache failed: {0}");
            k.Put("Warning: {0}", "Warning: {0}");
            k.Put("Invalid object name '{0}'", "Invalid object name '{0}'.");
            k.Put("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
            k.Put("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
            k.Put("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", "Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.");
            k.Put("Packet parsing error", "Packet parsing error");

            k.Put("Connection: PreLogin", "Connection: PreLogin");
            k.Put("Connection: TLS Negotiation Hello", "Connection: TLS Negotiation Hello");
            k.Put("Connection: TLS Key Exchange", "Connection: TLS Key Exchange");
            k.Put("Connection: Application Data", "Connection: Application Data");
            k.Put("Connection: Login", "Connection: Login");
            k.Put("SQL Batch: {0}", "SQL Batch: {0}");
            k.Put("System Query: {0}", "System query: {0}");
            k.Put("RPCBatch: {0}", "RPCBatch: {0}");
            k.Put("Parameter: {0}", "Parameter: {0}");
            k.Put("Parameter: {0} - {1}", "Parameter: {0} - {1}");
            k.Put("SMP Request Raw: ", "SMP Request Raw: ");
            k.Put("SMP Request: {0}", "SMP Request: {0}");
            k.Put("TDS Request Raw(Fragment):", "TDS Request Raw(Fragment): ");
            k.Put("TDS Request Raw:", "TDS Request Raw: ");
            k.Put("TDS Request: {0}", "TDS Request: {0} ");
            k.Put("The SYN SMP packet is missed", "The SYN SMP packet is missed ");
            k.Put("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "Param @{0}: DataType: {1}, Value: {2}.");
            k.Put("Batch Processor: Prepared Parameters: {0}.", "Batch Processor: Prepared Parameters: {0}.");
            k.Put("Batch Processor: Preparing statement: [{0}].", "Batch Processor: Preparing statement: [{0}].");
            k.Put("Get last modified datetime from '{0}' cache table.", "Get last modified datetime from '{0}' cache table.");
            k.Put("The [{0}] cache table is locked.", "The [{0}] cache table is locked.");
        }
        #endregion

        #region Public Methods
        
        /// <summary>
        /// Returns the mapped text only when language equals MessageFormatter.DefaultLanguage and
        /// the key has an entry. In every other case it returns message as given. A null language
        /// throws, because Equals is called on it.
        /// </summary>
        public String Join(String language, String message)
        {
            String ret = message;
            if (language.Equals(MessageFormatter.DefaultLanguage))
            {
                String translatedMessage = k.Get(message);
                if (translatedMessage != null)
                {
                    ret = translatedMessage;
                }
            }
            return ret;
        }
        
        /// <summary>
        /// Formats through MessageFormatter with the shared instance as joiner, so the key is
        /// looked up in the table before the values are filled in.
        /// </summary>
        public static String Format(string format, params object[] values) 
        {
            string message = MessageFormatter.Format(Instance, format, values);
            return message;
        }
        #endregion
    }

    internal class SyncLock
    {
        private static object lockObject = new object();
    }

    /// <summary>
    /// Keeps shared, reference-counted readers by name.
    /// </summary>
    internal sealed class EntryCache 
    {
        /// <summary>
        /// Cache readers keyed by name. Accessed only under a lock on this dictionary itself.
        /// </summary>
        readonly private PropertyDictionary<string, RefCountedReader> entries = new PropertyDictionary<string, RefCountedReader>();
        /// <summary>
        /// Placeholder readers for queries, kept separately and locked separately, so work on
        /// entries never blocks work on queries.
        /// </summary>
        readonly private PropertyDictionary<string, RefCountedReader> queries = new PropertyDictionary<string, RefCountedReader>();

        /// <summary>
        /// Returns the reader for name and adds one reference for this caller, creating a
        /// CachingRowReader on first use. Each call must be paired with one RemoveCacheEntry.
        /// </summary>
        public RefCountedReader GetOrAddEntry(string name, ToggleSettings statement, string cacheSchemaName, string nativeSchemaName)
        {
            RefCountedReader cache;
            lock (entries)
            {
                cache = entries.Get(name);
                // The statement and schema arguments are used only when the reader is created.
                // Later callers get the existing reader whatever they pass.
                if (cache == null)
                {
                    cache = new CachingRowReader(statement, cacheSchemaName, nativeSchemaName);
                    entries.Put(name, cache);
                }
                // The creating call counts too, so a new reader leaves this method with one
                // reference.
                cache.AddRef();
            }
            return cache;
        }
        /// <summary>
        /// Same get-or-create and count scheme as GetOrAddEntry, using a PlaceholderReader and the
        /// query dictionary.
        /// </summary>
        public RefCountedReader GetOrAddQuery(string name)
        {
            RefCountedReader cache;
            lock (queries)
            {
                cache = queries.Get(name);
                if (cache == null)
                {
                    cache = new PlaceholderReader();
                    queries.Put(name, cache);
                }
                cache.AddRef();
            }
            return cache;
        }

        public void RemoveCacheEntry(string name)
        {
            ReleaseEntry(name, entries);
        }
        public void RemoveQueryEntry(string name)
        {
            ReleaseEntry(name, queries);
        }

        /// <summary>
        /// Drops one reference under the dictionary's lock. A name that is not present is ignored.
        /// </summary>
        private static void ReleaseEntry(string name, PropertyDictionary<string, RefCountedReader> cacheList)
        {
            RefCountedReader cacheHandler;
            lock (cacheList)
            {
                cacheHandler = cacheList.Get(name);
                if (cacheHandler != null)
                {
                    // The entry is removed only when the count reaches zero. For example, two
                    // GetOrAddEntry calls followed by one release keep the reader, and the second
                    // release removes it. A later GetOrAdd then creates a new reader.
                    if (cacheHandler.Release() == 0)
                    {
                        cacheList.Remove(name);
                    }
                }
            }
        }
    }
}
