/*
 * Lists stored procedure parameters as a schema rowset, optionally merged with function
 * parameters. BuildRows resolves the catalog, schema, procedure and column restrictions and
 * decides whether to include result columns and functions. It then calls GetProcedureParameters
 * and, when functions are requested, GetFunctionColumns, combining both lists in a ParameterList
 * sorted in ordinal mode. Each parameter becomes a row at the twenty-four static indexes from
 * Initialize, and several flags are read through ResolveText and written as lowercase true or
 * false. Exceptions that IsIgnorableError flags are rethrown, driver failures give an empty
 * result, and other errors leave the affected list null.
 */
using System;
using System.Data;

namespace QueryRewriting
{
    /// <summary>
    /// ProcedureParameters rowset.
    /// </summary>
    internal sealed class ProcedureParametersSchema : SchemaRowsetBase
    {
        /// <summary>
        /// Create the ProcedureParametersSchema instance.
        /// </summary>
        public ProcedureParametersSchema() : base("sys_procedureparameters")
        { }
        /// <summary>
        /// Column indexes, used from the getter functions.
        /// </summary>
        public static readonly int CatalogNameOrdinal = 0;
        public static readonly int SchemaNameOrdinal = 1;
        public static readonly int ProcedureNameOrdinal = 2;
        public static readonly int ColumnNameOrdinal = 3;
        public static readonly int DirectionOrdinal = 4;
        public static readonly int DataTypeOrdinal = 5;
        public static readonly int DataTypeNameOrdinal = 6;
        public static readonly int NumericPrecisionOrdinal = 7;
        public static readonly int LengthOrdinal = 8;
        public static readonly int NumericScaleOrdinal = 9;
        public static readonly int IsNullableOrdinal = 10;
        public static readonly int IsRequiredOrdinal = 11;
        public static readonly int IsArrayOrdinal = 12;
        public static readonly int DescriptionOrdinal = 13;
        public static readonly int OrdinalOrdinal = 14;
        public static readonly int ValuesOrdinal = 15;
        public static readonly int SupportsStreamsOrdinal = 16;
        public static readonly int IsPathOrdinal = 17;
        public static readonly int DefaultOrdinal = 18;
        /// <summary>
        /// IsOdbcTypeCode, IncludeResultColumns and IncludeFunctions are read as restrictions in
        /// BuildRows and are never set in a row.
        /// </summary>
        public static readonly int IsOdbcTypeCodeOrdinal = 19;
        public static readonly int IncludeResultColumnsOrdinal = 20;
        public static readonly int SpecificNameOrdinal = 21;
        public static readonly int IsEvdeFenProvidedOrdinal = 22;
        public static readonly int IncludeFunctionsOrdinal = 23;
        /// <summary>
        /// Initialize the column definitions.
        /// </summary>
        public override void Initialize()
        {
            // The array length is IncludeFunctionsOrdinal plus one, and slots 0 to 23 are all
            // assigned below, including the query-only columns.
            base.Columns = new ColumnInfo2[QueryRewriting.ProcedureParametersSchema.IncludeFunctionsOrdinal + 1];
            base.Columns[QueryRewriting.ProcedureParametersSchema.CatalogNameOrdinal] = base.CreateColumn(QueryRewriting.ProcedureParametersSchema.CatalogNameOrdinal, "CatalogName", 255);
            base.Columns[QueryRewriting.ProcedureParametersSchema.SchemaNameOrdinal] = base.CreateColumn(QueryRewriting.ProcedureParametersSchema.SchemaNameOrdinal, "SchemaName", 255);
            base.Columns[QueryRewriting.ProcedureParametersSchema.ProcedureNameOrdinal] = base.CreateColumn(QueryRewriting.ProcedureParametersSchema.ProcedureNameOrdinal, "ProcedureName", 512);
            base.Columns[QueryRewriting.ProcedureParametersSchema.ColumnNameOrdinal] = base.CreateColumn(
                QueryRewriting.ProcedureParametersSchema.ColumnNameOrdinal,
                "ColumnName",
                512);
            base.Columns[QueryRewriting.ProcedureParametersSchema.DirectionOrdinal] = base.CreateBooleanColumn(QueryRewriting.ProcedureParametersSchema.DirectionOrdinal, "Direction");
            base.Columns[QueryRewriting.ProcedureParametersSchema.DataTypeOrdinal] = base.CreateBooleanColumn(QueryRewriting.ProcedureParametersSchema.DataTypeOrdinal, "DataType");
            base.Columns[QueryRewriting.ProcedureParametersSchema.DataTypeNameOrdinal] = base.CreateColumn(
                QueryRewriting.ProcedureParametersSchema.DataTypeNameOrdinal,
                "DataTypeName",
                32);
            base.Columns[QueryRewriting.ProcedureParametersSchema.NumericPrecisionOrdinal] = base.CreateBooleanColumn(
                QueryRewriting.ProcedureParametersSchema.NumericPrecisionOrdinal,
                "NumericPrecision");
            base.Columns[QueryRewriting.ProcedureParametersSchema.LengthOrdinal] = base.CreateBooleanColumn(
                QueryRewriting.ProcedureParametersSchema.LengthOrdinal,
                "Length");
            base.Columns[QueryRewriting.ProcedureParametersSchema.NumericScaleOrdinal] = base.CreateBooleanColumn(
                QueryRewriting.ProcedureParametersSchema.NumericScaleOrdinal,
                "NumericScale");
            base.Columns[QueryRewriting.ProcedureParametersSchema.IsNullableOrdinal] = base.CreateIntegerColumn(QueryRewriting.ProcedureParametersSchema.IsNullableOrdinal, "IsNullable");
            base.Columns[QueryRewriting.ProcedureParametersSchema.IsRequiredOrdinal] = base.CreateIntegerColumn(
                QueryRewriting.ProcedureParametersSchema.IsRequiredOrdinal,
                "IsRequired");
            base.Columns[QueryRewriting.ProcedureParametersSchema.IsArrayOrdinal] = base.CreateIntegerColumn(QueryRewriting.ProcedureParametersSchema.IsArrayOrdinal, "IsArray");
            base.Columns[QueryRewriting.ProcedureParametersSchema.DescriptionOrdinal] = base.CreateColumn(
                QueryRewriting.ProcedureParametersSchema.DescriptionOrdinal,
                "Description",
                512
            );
            base.Columns[QueryRewriting.ProcedureParametersSchema.OrdinalOrdinal] = base.CreateBooleanColumn(
                 QueryRewriting.ProcedureParametersSchema.OrdinalOrdinal,
                "Ordinal"
            );
            base.Columns[QueryRewriting.ProcedureParametersSchema.ValuesOrdinal] = base.CreateColumn(
                    QueryRewriting.ProcedureParametersSchema.ValuesOrdinal,
                    "Values",
                    2000
                );
            base.Columns[QueryRewriting.ProcedureParametersSchema.SupportsStreamsOrdinal] = base.CreateIntegerColumn(
                    QueryRewriting.ProcedureParametersSchema.SupportsStreamsOrdinal,
                    "SupportsStreams"
                );
            base.Columns[QueryRewriting.ProcedureParametersSchema.IsPathOrdinal] = base.CreateIntegerColumn(QueryRewriting.ProcedureParametersSchema.IsPathOrdinal, "IsPath");
            base.Columns[QueryRewriting.ProcedureParametersSchema.DefaultOrdinal] = base.CreateColumn(
                    QueryRewriting.ProcedureParametersSchema.DefaultOrdinal,
                    "Default",
                    2000
                );
            // implementation-specific columns:
            base.Columns[QueryRewriting.ProcedureParametersSchema.IsOdbcTypeCodeOrdinal] = base.CreateFlaggedIntegerColumn(
                    QueryRewriting.ProcedureParametersSchema.IsOdbcTypeCodeOrdinal,
                    "IsOdbcTypeCode",
                    true
                );
            base.Columns[QueryRewriting.ProcedureParametersSchema.IncludeResultColumnsOrdinal] = base.CreateFlaggedIntegerColumn(
                    QueryRewriting.ProcedureParametersSchema.IncludeResultColumnsOrdinal,
                    "IncludeResultColumns",
                    true
                );
            base.Columns[QueryRewriting.ProcedureParametersSchema.SpecificNameOrdinal] = base.CreateColumn(
                      QueryRewriting.ProcedureParametersSchema.SpecificNameOrdinal,
                      "SpecificName",
                      255
                );
            // pseudocolumns (used as optional query parameters)
            base.Columns[QueryRewriting.ProcedureParametersSchema.IsEvdeFenProvidedOrdinal] = base.CreateIntegerColumn(QueryRewriting.ProcedureParametersSchema.IsEvdeFenProvidedOrdinal, "IsEvdeFenProvided");
            // IncludeFunctions, like IsOdbcTypeCode and IncludeResultColumns, is created by
            // CreateFlaggedIntegerColumn with true; IsEvdeFenProvided uses the plain integer
            // factory.
            base.Columns[QueryRewriting.ProcedureParametersSchema.IncludeFunctionsOrdinal] = base.CreateFlaggedIntegerColumn(
                    QueryRewriting.ProcedureParametersSchema.IncludeFunctionsOrdinal,
                    "IncludeFunctions",
                    true
                );
            base.Initialize();
            return;
        }
        /// <summary>
        /// Returns the ProcedureParameters key, which the function parameters rowset also returns.
        /// </summary>
        protected internal override OptionKey?
                  GetSchemaId()
        {
            return OptionKey.ProcedureParameters;
        }

        /// <summary>
        /// Fetch the contents of the rowset.
        /// </summary>
        public override ResultList<ResultRow> BuildRows(
            IQuerySource wgc,
            ColumnSetNode coK,
            BindParameterList pi)
        {
            Connection godb = (Connection)((ConnectionAdapter)wgc).GetConnection();
            // Read the input parameters from the WHERE clause.
            string spcatName =
                    ResolveName(coK, "CatalogName", pi);
            string spscmName =
                    ResolveName(coK, "SchemaName", pi);
            string spprcName =
                    ResolveName(coK, "ProcedureName", pi);
            // The column filter is applied to each parameter after fetching; it is not sent to the
            // connection.
            SchemaRowsetBase.LikeFilter colname =
                    ResolveFilter(coK, "ColumnName", pi);

            // Boolean values are "true" or "false".
            bool isOdbcTypeCode =
                         StringUtil2.ParseBool(ResolveName(coK, "IsOdbcTypeCode", pi), false);
            // Read the external resultset schema argument.
            bool include =
                    godb.GetSettingBool(
                        "IncludeSpResultColumns",
                        false);
            // The connection setting IncludeSpResultColumns supplies the default, so a query with
            // no IncludeResultColumns restriction follows the connection, and an explicit
            // restriction overrides it. For example, with the setting true and no restriction,
            // result columns are included.
            bool genericIncludeRslt =
                    StringUtil2.ParseBool(ResolveName(coK,
                     "IncludeResultColumns", pi), include);
            // Functions are added only when IncludeFunctions parses as true; when it is absent,
            // only procedures are listed.
            bool genericIncludeFunc =
                    StringUtil2.ParseBool(ResolveName(coK, "IncludeFunctions", pi), false);
            // These flags go to GetProcedureParameters. Only Locked changes with the query; the
            // others are fixed.
            NotificationFlags options =
                new NotificationFlags();
            options.Active = true;
            options.Visible = false;
            options.Locked = false;
            options.Dirty = true;
            options.Bypass = true;
            options.Unique = true;
            /*
                    ** If we are also to include the columns in the result set
                    **  fetch these as well.
                   */
            if(genericIncludeRslt)
            {
                // Locked is switched on only when result columns are requested, as the note above
                // says.
                options.Locked = true;
            }
            ProcedureParameterInfo[]
                sprocs =
                    null;
            try
            {
                sprocs =
                    godb.GetProcedureParameters(
                       spcatName,
                       spscmName,
                       spprcName,
                       options
                    );
            }
            catch(Exception ancv)
            {
                // Exceptions for which IsIgnorableError returns true are rethrown before the
                // driver-failure check runs.
                if(this.IsIgnorableError(
                       wgc, ancv))
                    throw;

                // A driver failure ends the whole call with an empty result, even when functions
                // were also requested. Any other swallowed exception leaves sprocs null, and the
                // function step still runs.
                if(ExceptionConverter.IsDriverFailure(ancv))
                {
                    return new ResultList<ResultRow>();
                }
            }

            if(genericIncludeFunc)
            {
                // These are the same four flag values the function parameters rowset uses for its
                // own GetFunctionColumns call.
                QueryFlags toptions =
                    new QueryFlags();
                toptions.Pinned = true;
                toptions.Cleanable = false;
                toptions.Logging = true;
                toptions.Truncate = true;

                ProcedureParameterInfo[]
                    funcs =
                        null;

                // Find the functions with the specified name and add their parameters to the results.
                try
                {
                    // Functions are looked up with the same catalog, schema and name used for
                    // procedures.
                    funcs =
                        godb.GetFunctionColumns(
                           spcatName,
                           spscmName,
                           spprcName,
                           toptions
                        );
                }
                catch(Exception ancv)
                {
                    // Errors are handled as in the procedure call: rethrown when IsIgnorableError
                    // is true, an empty result on driver failure, and otherwise funcs stays null.
                    if(this.IsIgnorableError(
                           wgc, ancv))
                        throw;

                    if(ExceptionConverter.IsDriverFailure(ancv))
                    {
                        return new ResultList<ResultRow>();
                    }
                }

                // Procedure parameters are added first, then function parameters; a null or empty
                // list adds nothing.
                ParameterList
                    dualPrmCursor =
                        new ParameterList();
                if((sprocs != null) && (sprocs.Length > 0))
                {
                    dualPrmCursor.AddItems(sprocs);
                }
                if((funcs != null) && (funcs.Length > 0))
                {
                    dualPrmCursor.AddItems(funcs);
                }

                // When both lists were null or empty, sprocs keeps its earlier value, so a null
                // procedure list still yields an empty result. When only functions were found, the
                // sorted function parameters replace a null sprocs and are listed.
                if(!dualPrmCursor.IsEmpty())
                {
                    // sort the result columns
                    dualPrmCursor.SetCompareMode(ParameterList.ModeOrdinal);
                    ((NamedItemList<ProcedureParameterInfo>)dualPrmCursor).Sort();
                    // The array returned by Sort in ordinal compare mode replaces sprocs, so rows
                    // follow that order rather than the order the connection returned.
                    sprocs = dualPrmCursor.Sort();
                }
            }
            /*
                    ** If we had an error then we don't have a list, return an EMPTY result set
                   */
            if(sprocs == null)
                return new ResultList<ResultRow>();
            /*
                    ** Get the parameters from the procedures
                   */
            ResultList<ResultRow>
                output =
                    new ResultList<ResultRow>();
            XmlNodeBase[]
                colzUser =
                    base.GetCustomizedColumns(wgc);
            ColumnInfo2[]
                colzOdbc =
                    MergeColumns(base.Columns, colzUser);
            // Get the standard package of column indices.
            ColumnIndex
                columnz =
                    BuildColumnIndex(colzOdbc);
            for(int i = 0; i < sprocs.Length; i++)
            {
                /*
                         ** For each parameter transfer the informaton into the
                         **  output results set
                        */
                ProcedureParameterInfo
                    prm =
                        sprocs[i];
                // The row is allocated before the column-name filter, so a skipped parameter
                // simply discards it.
                RowValues
                    resultRow =
                        new RowValues(colzOdbc.Length);
                resultRow.EnsureSize(colzOdbc.Length);
                /*
                         ** Match the actual column name if looking for a single column.
                        */
                if(colname.Pattern != null)
                {
                    // Pattern takes precedence. Without it, a non-null EscapedPattern must equal
                    // the name, ignoring case, and with neither set all parameters pass.
                    if(StringUtil2.MatchesPattern(colname.Pattern, prm.GetColumnName()) == false)
                        continue;
                    /* no match */
                }
                else if(colname.EscapedPattern != null)
                {
                    if(StringUtil2.EqualsIgnoreCase(colname.EscapedPattern, prm.GetColumnName()) == false)
                        continue;
                    /* no match */
                }
                /*
                         ** Fill out the values list.
                        */
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.CatalogNameOrdinal,
                    prm.GetCatalogName());
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.SchemaNameOrdinal,
                    prm.GetSchemaName());
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.ProcedureNameOrdinal,
                    prm.GetProcedureName());
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.ColumnNameOrdinal,
                    prm.GetColumnName());
                // Direction receives the raw GetColumnType value as text; the function rowset
                // passes the same value through NormalizeKind first.
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.DirectionOrdinal,
                    "" + prm.GetColumnType());
                // MapToSqlType is applied only when the IsOdbcTypeCode restriction parses as true.
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.DataTypeOrdinal,
                    "" + (
                        isOdbcTypeCode ?
                        MapToSqlType(prm.GetDataType()) : prm.GetDataType()));
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.DataTypeNameOrdinal,
                    prm.GetDataTypeName());
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.NumericPrecisionOrdinal,
                    "" + prm.GetPrecision());
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.LengthOrdinal,
                    "" + prm.GetLength());
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.NumericScaleOrdinal,
                    "" + prm.GetScale());
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.IsNullableOrdinal,
                    "" + prm.GetNullable());
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.IsRequiredOrdinal,
                    "" + prm.GetRequired());
                // IsArray, IsPath and IsEvdeFenProvided are parsed from resolved text with a false
                // default and written as lowercase true or false, while numeric fields use
                // concatenation.
                bool isArray =
                        StringUtil2.ParseBool(prm.ResolveText("IsArray"), false);
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.IsArrayOrdinal,
                    isArray ? "true" : "false");

                /* Description */
                string desc =
                        prm.GetDescription();
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.DescriptionOrdinal,
                    desc
                );
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.OrdinalOrdinal,
                    "" + prm.GetOrdinal());
                // Values and Default below are copied exactly as ResolveText returns them, with no
                // parsing or default.
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.ValuesOrdinal,
                    prm.ResolveText("values"));
                // Streams are supported when either stream input or stream output is.
                bool streamInputFlag =
                    StringUtil2.ParseBool(prm.ResolveText("StreamInput"), false);
                bool streamOutputFlag =
                    StringUtil2.ParseBool(prm.ResolveText("StreamOutput"), false);
                // SupportsStreams is true when either stream flag is true. For example,
                // StreamInput true with StreamOutput missing gives true, and both missing gives
                // false.
                string mergedSS =
                    (streamInputFlag || streamOutputFlag) ? "true" : "false";
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.SupportsStreamsOrdinal,
                    mergedSS);
                bool isPath =
                        StringUtil2.ParseBool(prm.ResolveText("IsPath"), false);
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.IsPathOrdinal,
                    isPath ? "true" : "false");
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.DefaultOrdinal,
                    prm.ResolveText("default"));
                /*
                 * support specific name
                 */
                string speName =
                        prm.GetSpecificName();
                // A parameter without a specific name reports its procedure name instead, so
                // SpecificName is null only when both are.
                if(speName == null)
                    speName = prm.GetProcedureName();
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.SpecificNameOrdinal,
                    speName);

                bool isEvdeFenProvided =
                        StringUtil2.ParseBool(prm.ResolveText("IsEvdeFenProvided"),
                         false);
                resultRow.SetValue(
                    QueryRewriting.ProcedureParametersSchema.IsEvdeFenProvidedOrdinal,
                    isEvdeFenProvided ?
                    "true" : "false");
                // Customized columns are resolved from the parameter through its ITextResolver
                // view; the cast throws if the parameter does not implement it.
                base.FillCustomValues(colzUser, resultRow, (ITextResolver)prm);
                RowValues
                    extra =
                        null;
                ResultRow
                    out_row =
                        new RowResult(new ResultSource("", new RowSource(false, columnz, resultRow, extra)), true);
                output.Add(out_row);
            }
            // Rows come out in the order of sprocs, which is the ordinal sort when functions were
            // requested and found.
            return output;
        }
    }
}
