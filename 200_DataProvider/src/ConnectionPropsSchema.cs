/*
 * Builds the rows of the sys_connection_props system table, one per connection property reported
 * by the provider reader that DriverConfig.FindProvider returns for the requested platform.
 * InitializeColumns sets 19 column definitions at the indexes given by the static constants.
 * CreateRows fills each row by those same indexes, so a constant, its Columns slot and its cell
 * must stay in step. The IsSessionProperty restriction picks one of two paths in CreateRows. The
 * session path lists only entries whose reader field 13 passes StringUtil.tX; the general path
 * filters entries, masks values and copies the reader's descriptive fields. Both paths return an
 * empty list when no provider is found for the platform.
 */
using System;

namespace DataProvider
{
    /// <summary>sys_connection_props</summary>
    /// <remarks>Connection string properties for the selected platform.</remarks>
    internal sealed class ConnectionPropsSchema : SystemTableBase
    {
        /// <summary>
        /// Column indexes shared by InitializeColumns and CreateRows; they run from 0 to 18 without
        /// gaps, matching the 19-slot Columns array.
        /// </summary>
        public static readonly int NameColumn = 0;
        public static readonly int ShortDescriptionColumn = 1;
        public static readonly int TypeColumn = 2;
        public static readonly int ValuesColumn = 3;
        public static readonly int DefaultColumn = 4;
        public static readonly int CategoryColumn = 5;
        public static readonly int RequiredColumn = 6;
        public static readonly int ValueColumn = 7;
        public static readonly int IsSessionPropertyColumn = 8;
        public static readonly int SensitivityColumn = 9;
        public static readonly int PropertyNameColumn = 10;
        public static readonly int OrdinalColumn = 11;
        public static readonly int CatOrdinalColumn = 12;
        public static readonly int HierarchyColumn = 13;
        public static readonly int VisibleColumn = 14;
        public static readonly int EtcColumn = 15;
        public static readonly int PlatformColumn = 16;
        public static readonly int AliasColumn = 17;
        public static readonly int UserCredentialColumn = 18;

        public ConnectionPropsSchema()
            : base("sys_connection_props")
        {
        }

        public override void InitializeColumns()
        {
            // The array length must equal the number of column constants, so adding a column means
            // raising 19 and adding a constant with the next index.
            Columns = new ConnectionSettings5[19];
            // Sized columns get a third argument of 255 or 2000, while Required, Visible and
            // usercredential use CreatePlainColumn, which takes none.
            Columns[NameColumn] = CreateSizedColumn(NameColumn, "Name", 255);
            Columns[ShortDescriptionColumn] = CreateSizedColumn(ShortDescriptionColumn, "ShortDescription", 2000);
            Columns[TypeColumn] = CreateSizedColumn(TypeColumn, "Type", 255);
            Columns[ValuesColumn] = CreateSizedColumn(ValuesColumn, "Values", 2000);
            Columns[DefaultColumn] = CreateSizedColumn(DefaultColumn, "Default", 2000);
            Columns[CategoryColumn] = CreateSizedColumn(CategoryColumn, "Category", 255);
            Columns[RequiredColumn] = CreatePlainColumn(RequiredColumn, "Required");
            Columns[ValueColumn] = CreateSizedColumn(ValueColumn, "Value", 2000);
            Columns[IsSessionPropertyColumn] = CreateSizedColumn(IsSessionPropertyColumn, "IsSessionProperty", 255);
            Columns[SensitivityColumn] = CreateSizedColumn(SensitivityColumn, "Sensitivity", 255);
            Columns[PropertyNameColumn] = CreateSizedColumn(PropertyNameColumn, "PropertyName", 255);
            Columns[OrdinalColumn] = CreateDateColumn(OrdinalColumn, "Ordinal");
            Columns[CatOrdinalColumn] = CreateDateColumn(CatOrdinalColumn, "CatOrdinal");
            Columns[HierarchyColumn] = CreateSizedColumn(HierarchyColumn, "Hierarchy", 255);
            Columns[VisibleColumn] = CreatePlainColumn(VisibleColumn, "Visible");
            Columns[EtcColumn] = CreateSizedColumn(EtcColumn, "ETC", 2000);
            // The platform column is the only one built by CreatePseudoColumn, and CreateRows
            // writes no cell for it in either path.
            Columns[PlatformColumn] = CreatePseudoColumn(PlatformColumn, "platform", 20);
            Columns[AliasColumn] = CreateSizedColumn(AliasColumn, "alias", 2000);
            Columns[UserCredentialColumn] = CreatePlainColumn(UserCredentialColumn, "usercredential");
            // Base initialization runs only after every slot has been filled.
            base.InitializeColumns();
        }

        public override RecordList2<AttributeCollection2> CreateRows(IStatementBuilder builder, SelectStatement statement, TypedValueList restrictions)
        {
            // Both casts throw InvalidCastException when builder is not a ConnectionWrapper2 or
            // when QN does not return a ConnectionContext.
            ConnectionContext connection = (ConnectionContext)((ConnectionWrapper2)builder).QN();
            RecordList2<AttributeCollection2> list = new RecordList2<AttributeCollection2>();
            // No reference columns are merged for this table, so rows are sized by its own 19
            // columns.
            var columns = MergeColumns(Columns, null);
            CookieJar columnMap = BuildColumnMap(columns);
            // The platform restriction and the literal "ado" go through StringUtil.tQ. The result
            // names the provider for FindProvider and is also matched against "apiserver" further
            // down.
            string platformFilter = StringUtil.tQ(GetSearchPattern(statement, "platform", restrictions), "ado");
            // Because the fallback passed is false, the general path runs unless the
            // IsSessionProperty restriction makes StringUtil.tX return true.
            bool isSessionPropsQuery = StringUtil.tX(GetSearchPattern(statement, "IsSessionProperty", restrictions), false);

            if (isSessionPropsQuery)
            {
                RecordReader2 reader = DriverConfig.FindProvider(platformFilter);
                // A missing provider yields a new empty list rather than null.
                if (reader == null)
                    return new RecordList2<AttributeCollection2>();

                while (reader.MoveNext())
                {
                    // Reader field 13 marks session properties, and entries without that mark are
                    // skipped, so this path lists session properties only.
                    if (!StringUtil.tX(reader.ValueAt(13), false))
                        continue;

                    string propName = reader.ValueAt(0);
                    // The value comes from the connection rather than from the reader, so it
                    // reflects what this connection currently holds.
                    string value = connection.GetConnectionOption(propName);
                    TypeMappingList row = new TypeMappingList(columns.Length);
                    // Apart from the name, the value and the fixed flags, the descriptive cells
                    // get constant text or null, because the reader's metadata is not consulted in
                    // this path.
                    row.j(columns.Length);
                    // Name
                    row.C(NameColumn, propName);
                    // ShortDescription
                    row.C(ShortDescriptionColumn, "This is a session property, used to save information about this connection.");
                    // Type
                    row.C(TypeColumn, "String");
                    // Values
                    row.C(ValuesColumn, "");
                    // Default
                    row.C(DefaultColumn, "");
                    // Category
                    row.C(CategoryColumn, "");
                    // Required
                    row.C(RequiredColumn, "false");
                    // Value
                    row.C(ValueColumn, value);
                    // IsSessionProperty
                    row.C(IsSessionPropertyColumn, "true");
                    // Sensitivity
                    row.C(SensitivityColumn, null);
                    // PropertyName
                    row.C(PropertyNameColumn, propName);
                    // Ordinal
                    row.C(OrdinalColumn, null);
                    // CatOrdinal
                    row.C(CatOrdinalColumn, null);
                    // Hierarchy
                    row.C(HierarchyColumn, null);
                    // Visible
                    row.C(VisibleColumn, "false");
                    // ETC
                    row.C(EtcColumn, null);
                    // alias
                    row.C(AliasColumn, "");
                    // usercredential
                    row.C(UserCredentialColumn, "false");

                    // Every row is wrapped with the shared column map, so cells are found by the
                    // same names on each row.
                    AttributeCollection2 desRow = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, row, (TypeMappingList)null)), true);
                    list.Add(desRow);
                }
            }
            else
            {
                // Resolved once, before the reader loop; a null result means there is no Visible
                // restriction and turns off the visibility filter below.
                string[] visibleProps = ResolveParameters(statement, "Visible", restrictions);

                RecordReader2 reader = DriverConfig.FindProvider(platformFilter);
                if (reader == null)
                    return new RecordList2<AttributeCollection2>();

                string[] showValuePropsList = null;
                // An allow-list exists only for a platform that StringUtil.tA matches with
                // "apiserver". Names on it bypass both the sensitive-property skip and the Visible
                // filter.
                if (StringUtil.tA("apiserver", platformFilter)) {
                    showValuePropsList = new string[] { "RTK" };
                }

                while (reader.MoveNext())
                {
                    string propName = reader.ValueAt(0);
                    // The same field 13 that marks session properties decides here whether the raw
                    // value is shown unmasked.
                    bool isSecret = StringUtil.tX(reader.ValueAt(13), false);

                    // Skip sensitive properties unless they are in the list of
                    // properties whose value is always shown.
                    if (connection.IsSensitiveProperty(propName))
                    {
                        // A -1 from StringUtil.tJ means the name is not on the allow-list, so the
                        // sensitive property is dropped; when there is no list, every sensitive
                        // property is dropped.
                        if (showValuePropsList == null || StringUtil.tJ(showValuePropsList, propName) == -1)
                            continue;
                    }

                    // Mask reserved and required properties.
                    string value;
                    // The order of these tests matters: a field-13 property keeps its raw value
                    // even when it is also reserved or required, because that test comes first.
                    // For example, a reserved property without the field-13 mark shows "*****",
                    // while the same property with the mark shows its real option value.
                    if (isSecret)
                        value = connection.GetConnectionOption(propName);
                    else if (connection.IsReservedProperty(propName) || connection.IsRequiredConnectionProperty(propName))
                        value = "*****";
                    else
                    {
                        value = connection.GetConnectionOption(propName);
                        // When connection.F accepts the name and value pair, the real value is
                        // replaced by a fixed placeholder that keeps only a marker prefix.
                        if (connection.F(propName, value))
                            value = "externalToken://*****";
                    }

                    // The reader's flag becomes the text "true" or "false" and is looked up among
                    // the requested Visible values; a miss skips the row unless the name is on the
                    // allow-list. Example: with the restriction Visible = 'true', a flag of false
                    // gives "false", which is not found, so the row is dropped.
                    if (visibleProps != null && StringUtil.tJ(visibleProps, reader.ReadFlag() ? "true" : "false") == -1)
                    {
                        if (showValuePropsList == null || StringUtil.tJ(showValuePropsList, propName) == -1)
                            continue;
                    }

                    TypeMappingList row = new TypeMappingList(columns.Length);
                    // The display name comes from reader field 1, while the lookup key propName
                    // from field 0 fills PropertyName. The reader's field order differs from the
                    // column order, so each ValueAt index must stay paired with its column.
                    row.j(columns.Length);
                    // Name
                    row.C(NameColumn, reader.ValueAt(1));
                    // ShortDescription
                    row.C(ShortDescriptionColumn, reader.ValueAt(5));
                    // Type
                    row.C(TypeColumn, reader.ValueAt(2));
                    // Values
                    row.C(ValuesColumn, reader.ValueAt(4));
                    // Default
                    row.C(DefaultColumn, reader.ValueAt(3));
                    // Category
                    row.C(CategoryColumn, reader.ValueAt(7));
                    // Required
                    row.C(RequiredColumn, reader.ValueAt(6));
                    // Value
                    row.C(ValueColumn, value);
                    // IsSessionProperty
                    row.C(IsSessionPropertyColumn, reader.ValueAt(13));
                    // Sensitivity
                    row.C(SensitivityColumn, reader.ValueAt(9));
                    // PropertyName
                    row.C(PropertyNameColumn, propName);
                    // Ordinal
                    string ord = reader.ValueAt(10);
                    // When StringUtil.vO flags the ordinal text, the cell is left null instead of
                    // holding the raw text; CatOrdinal below is handled the same way.
                    row.C(OrdinalColumn, StringUtil.vO(ord) ? null : ord);
                    // CatOrdinal
                    string catOrd = reader.ValueAt(11);
                    row.C(CatOrdinalColumn, StringUtil.vO(catOrd) ? null : catOrd);
                    // Hierarchy
                    row.C(HierarchyColumn, reader.ValueAt(12));
                    // Visible
                    row.C(VisibleColumn, reader.ValueAt(8));
                    // ETC
                    row.C(EtcColumn, reader.ValueAt(14));
                    // alias
                    row.C(AliasColumn, reader.ValueAt(15));
                    // usercredential
                    row.C(UserCredentialColumn, reader.ValueAt(18));

                    AttributeCollection2 desRow = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, row, (TypeMappingList)null)), true);
                    list.Add(desRow);
                }
            }
            
            // Rows keep the reader's order, and no sorting is applied.
            return list;
        }
    }
}
