/*
 * Builds the rows of the sys_connection_props system table from the connection property list that
 * AppSettings.X returns for a platform. BuildRows takes the connection from the provider context,
 * reads the platform restriction and two flag restrictions, and then walks the property list while
 * W() returns true, in one of two modes. When the IsSessionProperty restriction is true, it emits
 * only entries whose field 13 is true. Those rows get fixed descriptive text and a value that is
 * masked unless spawn.IsEvdeFenAppAllowed() is true. Otherwise it emits a filtered list, with
 * every column copied from the entry.
 */
using System;

namespace DataProviderSettings {

    internal sealed class ConnectionPropertiesSchema : SystemTable
    {
        /// <summary>
        /// The column array is sized as FixedColumnCount plus extraColumns.Length. Because
        /// extraColumns is empty, that is 16 slots, one for each assignment below.
        /// InitializeColumns runs only after every slot is filled.
        /// </summary>
        public ConnectionPropertiesSchema() : base("sys_connection_props")
        {
            //------------------------------------
            // COLUMNS
            //------------------------------------

            FixedColumnCount = 16;

            extraColumns = new ColumnFactory[] {
            };

            columns = new ColumnInfo[FixedColumnCount + extraColumns.Length];
            columns[0] = CreateVarcharColumn(0,"Name",255);
            columns[1] = CreateVarcharColumn(1,"ShortDescription",2000);
            columns[2] = CreateVarcharColumn(2,"Type",255);
            columns[3] = CreateVarcharColumn(3,"Values",2000);
            columns[4] = CreateVarcharColumn(4,"Default",2000);
            columns[5] = CreateVarcharColumn(5,"Category",255);
            columns[6] = CreateBoolColumn(6,"Required");
            columns[7] = CreateVarcharColumn(7,"Value",255);
            columns[8] = CreateVarcharColumn(8,"IsSessionProperty",255);
            columns[9] = CreateVarcharColumn(9,"Sensitivity",255);
            columns[10] = CreateVarcharColumn(10,"PropertyName",255);
            columns[11] = CreateIntColumn(11,"Ordinal");
            columns[12] = CreateIntColumn(12,"CatOrdinal");
            columns[13] = CreateVarcharColumn(13,"Hierarchy",255);
            columns[14] = CreateBoolColumn(14,"Visible");
            columns[15] = CreateVarcharColumn(15,"ETC",2000);

            InitializeColumns();
        }
        /// <summary>
        /// These are the positions of the columns set in the constructor. The R calls in BuildRows
        /// address cells by these values, so a column added or moved in the constructor must be
        /// matched here.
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

        public override RowList<IValueTree> BuildRows(ProviderContext proc, RestrictionBag where, ColumnBinder order)
        {
            // The cast assumes the context passed in is a ConnectionMetadataProvider whose context
            // is a SageConnection. Any other type throws InvalidCastException before any row is
            // built.
            SageConnection spawn = (SageConnection)((ConnectionMetadataProvider)proc).GetContext();

            RowList<IValueTree> outEntities = new RowList<IValueTree>();

            //------------------------------------
            // INPUT COLUMNS
            //------------------------------------

            String platform = KeywordHelper.nL(ResolveName(where, "platform", order), "ado");

            //------------------------------------
            // GENERATING
            //------------------------------------

            bool includeinvisible = KeywordHelper.nT(ResolveName(where, "IsSessionProperty", order), false);

            // This flag comes from the restriction named IsSessionProperty, not from
            // includeinvisible. The includeinvisible restriction is read separately further down,
            // for the second mode.
            if (includeinvisible)
            {
                // This is read once, before the loop. Every session row in one call is therefore
                // either shown with its stored setting or masked with the same "*****" text.
                bool chInSettings = spawn.IsEvdeFenAppAllowed();

                ConnectionPropertyInfo akConnectionProperties = AppSettings.X(platform);

                // When there is no property list for the platform, the call returns an empty
                // result rather than an error.
                if (akConnectionProperties == null)
                    return new RowList<IValueTree>();

                while (akConnectionProperties.W())
                {
                    // Entries whose field 13 does not come out true through nT, with false as the
                    // default, are skipped. This mode therefore lists only those entries.
                    if (!KeywordHelper.nT(akConnectionProperties.p(13), false))
                        continue;

                    String cPropertyName = akConnectionProperties.p(0);

                    String cValue;
                    if (chInSettings)
                        cValue = spawn.GetStringSetting(cPropertyName);
                    else
                        cValue = "*****";

                    // Every one of the 16 positions is written below, several of them with null or
                    // empty strings.
                    RowValues bd = new RowValues(columns.Length);
                    bd.M(columns.Length);
                    bd.R(NameIndex, cPropertyName);
                    // Description, type and the boolean columns are literals here, not values
                    // taken from the entry. Name and PropertyName both carry field 0.
                    bd.R(ShortDescriptionIndex, "This is a session property, used to save information about this connection.");
                    bd.R(TypeIndex, "String");
                    bd.R(ValuesIndex, "");
                    bd.R(DefaultIndex, "");
                    bd.R(CategoryIndex, "");
                    bd.R(RequiredIndex, "false");
                    bd.R(ValueIndex, cValue);
                    bd.R(IsSessionPropertyIndex, "true");
                    bd.R(SensitivityIndex, null);
                    bd.R(PropertyNameIndex, cPropertyName);
                    bd.R(OrdinalIndex, null);
                    bd.R(CatOrdinalIndex, null);
                    bd.R(HierarchyIndex, null);
                    bd.R(VisibleIndex, "false");
                    bd.R(EtcIndex, null);

                    outEntities.Add(new DataRowWrapper(new RowSource("", new RowOptions(false, columnIndex, bd, null)), true));
                }
                return outEntities;
            }

            // This is the second mode. The includeinvisible restriction, with a default of false,
            // decides whether entries for which X() returns false are kept.
            bool cIncludeInvisible = KeywordHelper.nT(ResolveName(where, "includeinvisible", order), false);

            ConnectionPropertyInfo cuapConnectionProperties = AppSettings.X(platform);
            if (cuapConnectionProperties == null)
                return new RowList<IValueTree>();

            // For the apiserver platform the list holds "RTK". In both checks below, a property
            // found in this list is kept instead of skipped, so RTK stays in the output even when
            // it is a license option. When the list is null, nothing is kept by this route.
            String[] aExcludeList = null;
            if (KeywordHelper.nF("apiserver", platform))
                aExcludeList = new string[] { "RTK" };

            while (cuapConnectionProperties.W())
            {
                String cPropertyName = cuapConnectionProperties.p(0);
                bool isSessionProperty = KeywordHelper.nT(cuapConnectionProperties.p(13), false);

                // License options are dropped unless they are named in aExcludeList.
                if (spawn.IsLicenseOption(cPropertyName))
                {
                    if (!(aExcludeList != null && KeywordHelper.na(aExcludeList, (cPropertyName)) != -1))
                        continue;
                }

                String cValue;
                // Hidden or secret options are masked unless field 13 marks them as session
                // properties, in which case the stored setting is shown. The setting is read
                // before the visibility check, so it is fetched even for rows that the next check
                // skips.
                if (!isSessionProperty && (spawn.IsHiddenOption(cPropertyName) || spawn.IsSecretOption(cPropertyName)))
                {
                    cValue = "*****";
                }
                else
                {
                    cValue = spawn.GetStringSetting(cPropertyName);
                }

                // Without includeinvisible, entries for which X() returns false are dropped, again
                // except names in aExcludeList.
                if (!cIncludeInvisible && !cuapConnectionProperties.X())
                {
                    if (!(aExcludeList != null && KeywordHelper.na(aExcludeList, (cPropertyName)) != -1))
                        continue;
                }

                RowValues bd = new RowValues(columns.Length);
                bd.M(columns.Length);
                // Entry fields are not in column order. Name gets field 1 while PropertyName gets
                // field 0, and Values gets field 4 while Default gets field 3.
                bd.R(NameIndex, cuapConnectionProperties.p(1));
                bd.R(ShortDescriptionIndex, cuapConnectionProperties.p(5));
                bd.R(TypeIndex, cuapConnectionProperties.p(2));
                bd.R(ValuesIndex, cuapConnectionProperties.p(4));
                bd.R(DefaultIndex, cuapConnectionProperties.p(3));
                bd.R(CategoryIndex, cuapConnectionProperties.p(7));
                bd.R(RequiredIndex, cuapConnectionProperties.p(6));
                bd.R(ValueIndex, cValue);
                bd.R(IsSessionPropertyIndex, cuapConnectionProperties.p(13));
                bd.R(SensitivityIndex, cuapConnectionProperties.p(9));
                bd.R(PropertyNameIndex, cPropertyName);
                    // Ordinal and CatOrdinal are stored as null when Qk returns true for the raw
                    // field text; otherwise the text itself is stored.
                    String cOrdinal = cuapConnectionProperties.p(10);
                bd.R(OrdinalIndex, KeywordHelper.Qk(cOrdinal) ? null : cOrdinal);
                    String cCatOrdinal = cuapConnectionProperties.p(11);
                bd.R(CatOrdinalIndex, KeywordHelper.Qk(cCatOrdinal) ? null : cCatOrdinal);
                bd.R(HierarchyIndex, cuapConnectionProperties.p(12));
                bd.R(VisibleIndex, cuapConnectionProperties.p(8));
                bd.R(EtcIndex, cuapConnectionProperties.p(14));

                outEntities.Add(new DataRowWrapper(new RowSource("", new RowOptions(false, columnIndex, bd, null)), true));
            }
            return outEntities;
        }
    }
}
