/*
 * Serves the sys_connection_props schema table, with one row of connection property metadata for
 * each setting that ConfigLookup.G returns for a platform. InitializeColumns fixes the column
 * order, and the static index fields address that same order. ReadRows writes each row's cells by
 * those indexes. The IsSessionProperty restriction chooses one of two modes. The session-only mode
 * emits constant descriptive cells plus the connection's value for each session setting. The full
 * mode copies the setting's metadata, masks some values, and applies an exemption list and a
 * Visible filter.
 */
namespace Compression
{
    internal sealed class ConnectionPropsSchema : SchemaTableBase
    {
        /// <summary>
        /// Each index is both the slot in Columns that InitializeColumns fills and the cell
        /// position that ReadRows writes, so one field keeps the layout and the row cells aligned.
        /// </summary>
        public static readonly int NameIndex = 0;
        public static readonly int ShortDescriptionIndex = 1;
        public static readonly int TypeIndex = 2;
        public static readonly int ValuesIndex = 3;
        public static readonly int DefaultIndex = 4;
        public static readonly int CategoryIndex = 5;
        public static readonly int RequiredIndex = 6;
        public static readonly int ValueIndex = 7;
        public static readonly int IsSessionPropertyIndex = 8;
        public static readonly int SensitivityIndex = 9;
        public static readonly int PropertyNameIndex = 10;
        public static readonly int OrdinalIndex = 11;
        public static readonly int CatOrdinalIndex = 12;
        public static readonly int HierarchyIndex = 13;
        public static readonly int VisibleIndex = 14;
        public static readonly int EtcIndex = 15;
        public static readonly int PlatformIndex = 16;
        public static readonly int AliasIndex = 17;
        public static readonly int UserCredentialIndex = 18;

        public ConnectionPropsSchema() : base("sys_connection_props")
        {
        }

        public override void InitializeColumns()
        {
            // The size 19 covers indexes 0 through 18. A new column needs a new index field, a
            // larger array and an assignment here; otherwise its slot stays null.
            this.Columns = new ColumnInfo[19];
            this.Columns[NameIndex] = this.CreateVarcharColumn(NameIndex, "Name", 255);
            this.Columns[ShortDescriptionIndex] = this.CreateVarcharColumn(ShortDescriptionIndex, "ShortDescription", 2000);
            this.Columns[TypeIndex] = this.CreateVarcharColumn(TypeIndex, "Type", 255);
            this.Columns[ValuesIndex] = this.CreateVarcharColumn(ValuesIndex, "Values", 2000);
            this.Columns[DefaultIndex] = this.CreateVarcharColumn(DefaultIndex, "Default", 2000);
            this.Columns[CategoryIndex] = this.CreateVarcharColumn(CategoryIndex, "Category", 255);
            this.Columns[RequiredIndex] = CreateFlagColumn(RequiredIndex, "Required");
            this.Columns[ValueIndex] = this.CreateVarcharColumn(ValueIndex, "Value", 2000);
            this.Columns[IsSessionPropertyIndex] = this.CreateVarcharColumn(IsSessionPropertyIndex, "IsSessionProperty", 255);
            this.Columns[SensitivityIndex] = this.CreateVarcharColumn(SensitivityIndex, "Sensitivity", 255);
            this.Columns[PropertyNameIndex] = this.CreateVarcharColumn(PropertyNameIndex, "PropertyName", 255);
            this.Columns[OrdinalIndex] = this.CreateIntegerColumn(OrdinalIndex, "Ordinal");
            this.Columns[CatOrdinalIndex] = this.CreateIntegerColumn(CatOrdinalIndex, "CatOrdinal");
            this.Columns[HierarchyIndex] = this.CreateVarcharColumn(HierarchyIndex, "Hierarchy", 255);
            this.Columns[VisibleIndex] = CreateFlagColumn(VisibleIndex, "Visible");
            this.Columns[EtcIndex] = this.CreateVarcharColumn(EtcIndex, "ETC", 2000);
            // Platform is the only column created with CreatePseudoColumn. ReadRows reads the
            // platform restriction but writes no cell at this index.
            this.Columns[PlatformIndex] = CreatePseudoColumn(PlatformIndex, "platform", 20);
            this.Columns[AliasIndex] = this.CreateVarcharColumn(AliasIndex, "alias", 2000);
            this.Columns[UserCredentialIndex] = CreateFlagColumn(UserCredentialIndex, "usercredential");
            // The base call runs after every slot is assigned, so whatever it does with Columns
            // sees the complete array.
            base.InitializeColumns();
        }

        public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
        {
            // The handle must be a ConnectionWrapper and Rd() must return a DriverConnection;
            // otherwise either cast throws InvalidCastException.
            DriverConnection connection = (DriverConnection)((ConnectionWrapper)handle).Rd();
            RowList<BatchResponse> rows = new RowList<BatchResponse>();
            // Null is passed for references. The length of the returned array, not of
            // this.Columns, sizes every row built below.
            ColumnInfo[] columns = AppendReferenceColumns(this.Columns, null);
            ColumnSchema columnSchema = this.BuildColumnIndex(columns);
            // The platform value chosen here is the key for ConfigLookup.G in both branches.
            string platform = StringUtil.Hn(ResolveExactName(restrictions, "platform", context), "ado");
            // This flag chooses the branch. The session branch emits rows only for settings whose
            // m(13) passes HL. The other branch goes through every setting and applies its own
            // filters.
            bool sessionOnly = StringUtil.HL(ResolveExactName(restrictions, "IsSessionProperty", context), false);
            if (sessionOnly)
            {
                ProviderSetting setting = ConfigLookup.G(platform);
                // A platform with no setting object gives an empty list rather than null. Every
                // path in this method returns a list.
                if (setting == null)
                {
                    RowList<BatchResponse> empty = new RowList<BatchResponse>();
                    return empty;
                }
                // The loop runs while setting.m() returns true. In both branches the indexed m(n)
                // calls feed the same columns: m(0) is written as PropertyName and m(13) as
                // IsSessionProperty.
                while (setting.m())
                {
                    // Settings for which HL(m(13), false) is false are skipped, so this branch
                    // only lists settings flagged as session properties.
                    if (!StringUtil.HL(setting.m(13), false))
                        continue;
                    string name = setting.m(0);
                    // The Value cell comes from connection.FI(name) rather than from the setting
                    // object.
                    string value = connection.FI(name);
                    BatchPartList values = new BatchPartList(columns.Length);
                    values.i(columns.Length);
                    values.v(NameIndex, name);
                    // Apart from Name, Value and PropertyName, every cell written in a session row
                    // is a constant. Name and PropertyName both hold m(0).
                    values.v(ShortDescriptionIndex, "This is a session property, used to save information about this connection.");
                    values.v(TypeIndex, "String");
                    values.v(ValuesIndex, "");
                    values.v(DefaultIndex, "");
                    values.v(CategoryIndex, "");
                    values.v(RequiredIndex, "false");
                    values.v(ValueIndex, value);
                    values.v(IsSessionPropertyIndex, "true");
                    values.v(SensitivityIndex, null);
                    values.v(PropertyNameIndex, name);
                    values.v(OrdinalIndex, null);
                    values.v(CatOrdinalIndex, null);
                    values.v(HierarchyIndex, null);
                    values.v(VisibleIndex, "false");
                    values.v(EtcIndex, null);
                    values.v(AliasIndex, "");
                    values.v(UserCredentialIndex, "false");
                    // All rows share the single columnSchema built above. The row is wrapped the
                    // same way in both branches and in the other schema classes.
                    BatchResponse row = new RowResult(new RowData("", new RowMetadata(false, columnSchema, values, null)), true);
                    rows.Add(row);
                }
            }
            else
            {
                // This is read once before the loop. A null result turns off the Visible check
                // further down.
                string[] visibleFilter = ResolveParameterValues(restrictions, "Visible", context);
                ProviderSetting setting = ConfigLookup.G(platform);
                if (setting == null)
                {
                    RowList<BatchResponse> empty = new RowList<BatchResponse>();
                    return empty;
                }
                // alwaysListed is non-null only when HV("apiserver", platform) is true, and then
                // it holds the single name "RTK". A name for which Hc does not return -1 against
                // it escapes both skips in the loop.
                string[] alwaysListed = null;
                if (StringUtil.HV("apiserver", platform))
                {
                    string[] names = new string[1];
                    names[0] = "RTK";
                    alwaysListed = names;
                }
                while (setting.m())
                {
                    string name = setting.m(0);
                    bool isSession = StringUtil.HL(setting.m(13), false);
                    // A name for which jQ is true is skipped unless it is in alwaysListed. When
                    // alwaysListed is null, every such name is skipped.
                    if (connection.jQ(name))
                        if (alwaysListed == null || StringUtil.Hc(alwaysListed, name) == -1)
                            continue;
                    string value;
                    if (isSession)
                    {
                        value = connection.FI(name);
                    }
                    else if (connection.ji(name) || connection.jb(name))
                    {
                        value = "*****";
                    }
                    else
                    {
                        value = connection.FI(name);
                        if (connection.u(name, value))
                            value = "externalToken://*****";
                    }
                    // The filter compares e(), rendered as "true" or "false", with the restriction
                    // values, while the Visible cell itself is written from m(8). Value is
                    // computed before this check, so FI can run for a row that is then dropped.
                    if (visibleFilter != null && StringUtil.Hc(visibleFilter, setting.e() ? "true" : "false") == -1)
                        if (alwaysListed == null || StringUtil.Hc(alwaysListed, name) == -1)
                            continue;
                    BatchPartList values = new BatchPartList(columns.Length);
                    values.i(columns.Length);
                    values.v(NameIndex, setting.m(1));
                    values.v(ShortDescriptionIndex, setting.m(5));
                    values.v(TypeIndex, setting.m(2));
                    values.v(ValuesIndex, setting.m(4));
                    values.v(DefaultIndex, setting.m(3));
                    values.v(CategoryIndex, setting.m(7));
                    values.v(RequiredIndex, setting.m(6));
                    values.v(ValueIndex, value);
                    values.v(IsSessionPropertyIndex, setting.m(13));
                    values.v(SensitivityIndex, setting.m(9));
                    values.v(PropertyNameIndex, name);
                    string ordinal = setting.m(10);
                    // When StringUtil.Ts is true for the raw string, the integer Ordinal and
                    // CatOrdinal cells get null instead of that string.
                    values.v(OrdinalIndex, StringUtil.Ts(ordinal) ? null : ordinal);
                    string catOrdinal = setting.m(11);
                    values.v(CatOrdinalIndex, StringUtil.Ts(catOrdinal) ? null : catOrdinal);
                    values.v(HierarchyIndex, setting.m(12));
                    values.v(VisibleIndex, setting.m(8));
                    values.v(EtcIndex, setting.m(14));
                    values.v(AliasIndex, setting.m(15));
                    // UserCredential is taken from m(18). This branch writes no Platform cell.
                    values.v(UserCredentialIndex, setting.m(18));
                    BatchResponse row = new RowResult(new RowData("", new RowMetadata(false, columnSchema, values, null)), true);
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
}
