/*
 * Exposes connection properties as a schema rowset, built from the connector metadata that
 * DriverMetadata.FindConnector returns for a platform name. Initialize defines nineteen columns
 * whose positions are the static indexes below, and BuildRows writes each row through those same
 * indexes. When the IsSessionProperty restriction parses as true, only metadata entries flagged as
 * session properties are listed, with fixed descriptive text and the live setting value. Otherwise
 * every entry is considered: license properties are hidden unless allowed, profile, auth and
 * external-token values are masked, and an optional Visible restriction filters entries by flag
 * text.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// Used to get the driver's connection string properties
    /// </summary>
    internal sealed class ConnectionPropertiesSchema : SchemaRowsetBase
    {
        /// <summary>
        /// Passes the rowset name to the base class; the column definitions are built separately in
        /// Initialize.
        /// </summary>
        public ConnectionPropertiesSchema()
            : base("sys_connection_props")
        {
        }
        /// <summary>
        /// Column indexes, used from the getter functions.
        /// </summary>
        public static readonly int Name = 0;
        public static readonly int ShortDescription = 1;
        public static readonly int Type = 2;
        public static readonly int Values = 3;
        public static readonly int Default = 4;
        public static readonly int Category = 5;
        public static readonly int Required = 6;
        public static readonly int Value = 7;
        public static readonly int IsSessionProperty = 8;
        public static readonly int Sensitivity = 9;
        public static readonly int PropertyName = 10;
        public static readonly int Ordinal = 11;
        public static readonly int CatOrdinal = 12;
        public static readonly int Hierarchy = 13;
        public static readonly int Visible = 14;
        public static readonly int Etc = 15;
        /// <summary>
        /// Platform is a pseudo column: BuildRows reads it only as the platform restriction, and no
        /// row assigns a value to it.
        /// </summary>
        public static readonly int Platform = 16;
        public static readonly int Alias = 17;
        public static readonly int UserCredential = 18;

        /// <summary>
        /// Reports the restriction names for this rowset; the returned array holds exactly one
        /// entry.
        /// </summary>
        public override string[]
                  GetRequiredRestrictions()
        {
            return
                new string[]
            {
                "sys_connection_properties"
            };
        }
        public override void
                  Initialize()
        {
            // Array order follows the static indexes, because each entry is created with its own
            // index and BuildRows writes values by those positions. Required, Visible and
            // UserCredential use the integer factory, Ordinal and CatOrdinal the boolean factory,
            // and Platform the pseudo-column factory.
            this.Columns =
                new ColumnInfo2[] {
                    CreateColumn(QueryRewriting.ConnectionPropertiesSchema.Name, "Name", 255),
                    CreateColumn(QueryRewriting.ConnectionPropertiesSchema.ShortDescription, "ShortDescription", 2000),
                    CreateColumn(QueryRewriting.ConnectionPropertiesSchema.Type, "Type", 255),
                    CreateColumn(QueryRewriting.ConnectionPropertiesSchema.Values, "Values", 2000),
                    CreateColumn(QueryRewriting.ConnectionPropertiesSchema.Default, "Default", 2000),
                    CreateColumn(QueryRewriting.ConnectionPropertiesSchema.Category, "Category", 255),
                    CreateIntegerColumn(QueryRewriting.ConnectionPropertiesSchema.Required, "Required"),
                    CreateColumn(QueryRewriting.ConnectionPropertiesSchema.Value, "Value", 2000),
                    CreateColumn(QueryRewriting.ConnectionPropertiesSchema.IsSessionProperty, "IsSessionProperty", 255),
                    CreateColumn(QueryRewriting.ConnectionPropertiesSchema.Sensitivity, "Sensitivity", 255),
                    CreateColumn(QueryRewriting.ConnectionPropertiesSchema.PropertyName, "PropertyName", 255),
                    CreateBooleanColumn(QueryRewriting.ConnectionPropertiesSchema.Ordinal, "Ordinal"),
                    CreateBooleanColumn(QueryRewriting.ConnectionPropertiesSchema.CatOrdinal, "CatOrdinal"),
                    CreateColumn(QueryRewriting.ConnectionPropertiesSchema.Hierarchy, "Hierarchy", 255),
                    CreateIntegerColumn(QueryRewriting.ConnectionPropertiesSchema.Visible, "Visible"),
                    CreateColumn(QueryRewriting.ConnectionPropertiesSchema.Etc, "ETC", 2000),
                    CreatePseudoColumn(QueryRewriting.ConnectionPropertiesSchema.Platform, "platform", 20),
                    CreateColumn(QueryRewriting.ConnectionPropertiesSchema.Alias, "alias", 2000),
                    CreateIntegerColumn(QueryRewriting.ConnectionPropertiesSchema.UserCredential, "usercredential")
                };
            // Base setup runs last, once Columns holds all nineteen definitions.
            base.Initialize();
            return;
        }

        /// <summary>
        /// The caller is cast to ConnectionAdapter to reach the live Connection, so any other
        /// IQuerySource implementation makes the first line throw an InvalidCastException.
        /// </summary>
        public override ResultList<ResultRow>
                  BuildRows(
            IQuerySource row_iface_caller,
            ColumnSetNode special_params,
            BindParameterList result)
        {
            Connection godb =
                    (Connection)((ConnectionAdapter)row_iface_caller).GetConnection();
            ResultList<ResultRow>
                output =
                    new ResultList<ResultRow>();
            // Customized columns are passed as null here, unlike rowsets that call
            // GetCustomizedColumns; each row array is sized from colzOdbc.Length.
            ColumnInfo2[]
                colzOdbc =
                    MergeColumns(this.Columns, (XmlNodeBase[])null);
            ColumnIndex
                columnz =
                    BuildColumnIndex(colzOdbc);
            // The platform restriction selects which connector metadata is read. When it resolves
            // to an empty value the name ado is used, so a query with no platform restriction
            // still lists properties.
            string
                platform =
                    StringUtil2.DefaultIfEmpty(
                        ResolveName(special_params, "platform", result),
                        "ado"
                    );
            // ParseBool falls back to false, which sends the query to the full listing branch
            // below.
            bool
                sessionOnly =
                    StringUtil2.ParseBool(ResolveName(special_params, "IsSessionProperty", result), false);
            if(sessionOnly == true)
            {
                RowReader
                    codd =
                        QueryRewriting.DriverMetadata.FindConnector(platform);
                // An unknown platform yields no connector, and therefore an empty result rather
                // than an error.
                if(codd == null) return new ResultList<ResultRow>();
                while(codd.MoveNext())
                {
                    // Reader column 13 holds the session flag; the full listing copies that same
                    // column into IsSessionProperty. Entries whose flag does not parse as true are
                    // skipped.
                    if(StringUtil2.ParseBool(codd.GetValue(13), false) == false)
                        continue;
                    // The name read from reader column 0 fills both Name and PropertyName, and is
                    // the key for the setting lookup.
                    string
                        propName =
                            codd.GetValue(QueryRewriting.ConnectionPropertiesSchema.Name);
                    // In this branch the value is the connection's current setting, read with no
                    // masking step.
                    string
                        value =
                            godb.GetSettingString(propName);
                    RowValues
                        rowp =
                            new RowValues(colzOdbc.Length);
                    // Sized to the merged column count, so every column index written below is in
                    // range.
                    rowp.EnsureSize(colzOdbc.Length);
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Name, propName);
                    // Session entries carry fixed metadata: type String, empty choices, default
                    // and category, not required, not visible, no alias and no user credential.
                    // Only Name, PropertyName and Value vary from entry to entry.
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.ShortDescription, "This is a session property, used to save information about this connection.");
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Type, "String");
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Values, "");
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Default, "");
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Category, "");
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Required, "false");
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Value, value);
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.IsSessionProperty, "true");
                    // Sensitivity, Ordinal, CatOrdinal, Hierarchy and ETC stay null for session
                    // entries.
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Sensitivity, null);
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.PropertyName, propName);
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Ordinal, null);
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.CatOrdinal, null);
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Hierarchy, null);
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Visible, "false");
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Etc, null);
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Alias, "");
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.UserCredential, "false");
                    RowValues
                        extra =
                            null;
                    // Each row is wrapped with the shared column index in a RowSource. The extra
                    // values are null and the result source name is empty.
                    ResultRow
                        out_row =
                            new RowResult(new ResultSource("", new RowSource(false, columnz, rowp, extra)), true);
                    output.Add(out_row);
                }
            }
            else
            {
                // When the Visible restriction is given, its values become a list of accepted flag
                // texts that is checked per entry below. Null means no visibility filtering.
                string[]
                    visibleCols =
                        ResolveParameterValues(special_params,
                                         "Visible",
                                         result);
                RowReader
                    codd =
                        QueryRewriting.DriverMetadata.FindConnector(platform);
                if(codd == null) return new ResultList<ResultRow>();
                string[]
                    visibles =
                        null;
                // Only the apiserver platform, compared ignoring case, gets a list of license
                // properties that may still be shown. For any other platform visibles stays null,
                // so every license property is skipped.
                if(StringUtil2.EqualsIgnoreCase("apiserver", platform))
                {
                    visibles =
                        new string[] { "RTK" };
                }
                // Every connector entry is visited; the license, masking and visibility steps
                // below decide whether it becomes a row.
                while(codd.MoveNext())
                {
                    string
                        propName =
                            codd.GetValue(QueryRewriting.ConnectionPropertiesSchema.Name);
                    // License properties are dropped unless their name appears in visibles. On
                    // apiserver the single listed name passes, and any other license property is
                    // skipped.
                    if(godb.IsLicenseProperty(propName))
                    {
                        if(visibles == null || StringUtil2.IndexOf(
                               visibles,
                               propName) == -1)
                            continue;
                    }
                    string
                        value =
                            null;
                    /*
                    * Hide the sensitive values.
                   */
                    if(godb.IsProfileProperty(propName) || godb.IsAuthProperty(propName))
                    {
                        // Profile and auth properties get a fixed mask without the setting being
                        // read, so their stored value is never placed in the row.
                        value = "*****";
                    }
                    else
                    {
                        value =
                            godb.GetSettingString(propName);
                        if(godb.IsExternalTokenSetting(
                               propName,
                               value))
                            value = "externalToken://*****";
                    }
                    if(visibleCols != null)
                    {
                        // An entry passes when the text of its ReadFlag result, true or false, is
                        // among the Visible restriction values; otherwise it is kept only if its
                        // name is in visibles. For example, with Visible restricted to false, an
                        // entry whose ReadFlag is true is skipped unless whitelisted.
                        if(StringUtil2.IndexOf(
                               visibleCols,
                               codd.ReadFlag() ? "true" : "false") == -1)
                        {
                            if(visibles == null || StringUtil2.IndexOf(
                                   visibles,
                                   propName) == -1)
                                continue;
                        }
                    }

                    RowValues
                        rowp =
                            new RowValues(colzOdbc.Length);
                    rowp.EnsureSize(colzOdbc.Length);
                    // fill in the values list
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Name, codd.GetValue(1));
                    // Row values come from fixed reader columns that do not follow this class's
                    // index order. For example, Name is read from column 1, Default from column 3
                    // and Values from column 4.
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.ShortDescription, codd.GetValue(5));
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Type, codd.GetValue(2));
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Values, codd.GetValue(4));
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Default, codd.GetValue(3));
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Category, codd.GetValue(7));
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Required, codd.GetValue(6));
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Value, value);
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.IsSessionProperty, codd.GetValue(13));
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Sensitivity, codd.GetValue(9));
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.PropertyName, propName);
                    string
                        tmpordinal =
                            codd.GetValue(10);
                    // An empty ordinal text becomes null, so the column reports no value instead
                    // of an empty string. CatOrdinal below is treated the same way.
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Ordinal, (StringUtil2.IsNullOrEmpty(tmpordinal)) ? null : tmpordinal);
                    string
                        tmpcatord =
                            codd.GetValue(11);
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.CatOrdinal, (StringUtil2.IsNullOrEmpty(tmpcatord)) ? null : tmpcatord);
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Hierarchy, codd.GetValue(12));
                    // Visible, ETC, alias and usercredential are copied from reader columns 8, 14,
                    // 15 and 18.
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Visible, codd.GetValue(8));
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Etc, codd.GetValue(14));
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.Alias, codd.GetValue(15));
                    rowp.SetValue(QueryRewriting.ConnectionPropertiesSchema.UserCredential, codd.GetValue(18));
                    RowValues
                        extra =
                            null;
                    ResultRow
                        out_row =
                            new RowResult(new ResultSource("", new RowSource(false, columnz, rowp, extra)), true);
                    output.Add(out_row);
                }
            }
            // Rows keep the reader's order; nothing in this method sorts them.
            return output;
        }
    }
}
