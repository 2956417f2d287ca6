/*
 * Turns a parsed SQL statement plus a set of bound values into a HeaderCollection that maps column
 * names to value text. BuildCriteria works out a numeric command type from the session's command
 * kind. FillProperties then feeds the statement's column items and its criteria expression through
 * AddColumnProps. AddColumnProps finds column metadata, converts each value, and hands the text to
 * AddToColumnsPropsBag, which may rename the key or merge it with an earlier value. A separate
 * command class checks its setup inputs, downloads license text over a channel and writes it to a
 * protected file.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace QueryEngine
{
    internal class QueryCriteriaBuilder
    {
        DataConnection ConnectionDomFactory;
        SqlText CommandState;
        /// <summary>
        /// Suffix for mapped names. BuildCriteria resets it to 1, and AddToColumnsPropsBag
        /// increments it once per stored entry while UseMappedNames is on.
        /// </summary>
        int rewritenNameCounter;
        /// <summary>
        /// Filled lazily by GetLinkedColumns and never cleared by BuildCriteria, so it keeps the
        /// result built for the first session that needed it for as long as this instance lives.
        /// </summary>
        SynchronizedTable<string, ColumnCollection2> linkedColumns;
        HeaderCollection CommandProperties = new HeaderCollection();
        /// <summary>
        /// Set through SetUseInfoValues. When true, AddColumnProps skips any column whose
        /// "info:value" facet is accepted by StringUtil.yv.
        /// </summary>
        bool checkInputDataType = false;
        public QueryCriteriaBuilder(DataConnection bznossqlconn)
        {
            ConnectionDomFactory = bznossqlconn;
        }
        public void SetUseInfoValues(bool enable)
        {
            checkInputDataType = enable;
        }
        /// <summary>
        /// Resets the per-call state first, so each call returns a fresh collection. That
        /// collection stays empty when GetId() is 4, when the session's q() is true, or when B() is
        /// null.
        /// </summary>
        public HeaderCollection BuildCriteria(SessionContext jqqPreparedStatement, DataValueCollection bzogenericsqlds7)
        {
            CommandState = jqqPreparedStatement.GetSession();
            rewritenNameCounter = 1;
            CommandProperties = new HeaderCollection();
            int commandType = 0;
            if (jqqPreparedStatement.GetId() != 4
                && !CommandState.q())
            {
                if (CommandState.a() == CommandKind.Select)
                {
                    // A Select is rejected when ColumnBinder.xP fails or when
                    // RestrictSelectCommands is on, and that switch defaults to true. A Select
                    // that gets past this keeps command type 0, so only its criteria are
                    // collected.
                    if (!ColumnBinder.xP(ConnectionDomFactory, jqqPreparedStatement) ||
                        FeatureSwitches.Current2.i(SettingKey.RestrictSelectCommands, true))
                        throw ErrorFactory.q("ConnectionException", "Invalid statement for the command type specified.");
                }
                // Maps Update to 2, Insert or Upsert to 1, Delete to 3 and Execute to 4. Every
                // other kind stays 0, which makes FillProperties skip the column items.
                if (CommandState.a() == CommandKind.Update)
                    commandType = 2;
                else if (CommandState.a() == CommandKind.Insert
                    || CommandState.a() == CommandKind.Upsert)
                    commandType = 1;
                else if (CommandState.a() == CommandKind.Delete)
                    commandType = 3;
                else if (CommandState.a() == CommandKind.Execute)
                    commandType = 4;
                if (CommandState.B() != null)
                {
                    FillProperties(CommandProperties, CommandState.B(), bzogenericsqlds7, commandType);
                }
            }
            return CommandProperties;
        }
        /// <summary>
        /// Collects entries from the column items of bF() first and from the criteria expression
        /// bx() second. Both passes write into the same props, so a later clear in
        /// IsCriteriaExpOneColumn also drops the column-item entries.
        /// </summary>
        private void FillProperties(HeaderCollection props, IQueryNode exp, DataValueCollection bzogenericsqlds, int commandType)
        {
            bool isBarycentric1 = exp is InsertStatement && ((InsertStatement)exp).a() != null;
            bool isBarycentric2 = exp is CollateExpression && ((CollateExpression)exp).J() != null;
            bool isBarycentric3 = exp is DeleteStatement2 && ((DeleteStatement2)exp).GetQuery() != null;
            // Adds nothing for an InsertStatement with a() set, a CollateExpression with J() set,
            // or a DeleteStatement2 with GetQuery() set.
            if (isBarycentric1 || isBarycentric2 || isBarycentric3)
            {
                return;
            }
            if (exp.bF() != null && commandType != 0)
            {
                ColumnCollection2 targetTable = null;
                using (ItemSequence<ColumnBase> setExps = exp.bF().n())
                {
                    while (setExps.MoveNext())
                    {
                        ColumnBase setExp = setExps.Current;
                        // Only for Update (type 2) with KeepRawColumnNames off is each column
                        // checked against the target table before it is used.
                        if (commandType == 2 && !FeatureSwitches.Current2.i(SettingKey.KeepRawColumnNames, false))
                        {
                            // The target table metadata is fetched once, on the first item, and
                            // then reused for the rest of the loop.
                            if (targetTable == null)
                            {
                                QueryField target = exp.bs();
                                targetTable = ConnectionDomFactory.n(target.GetSchemaName(), target.GetTableName(), target.GetColumnName(), false, true);
                            }
                            ValidateColumn(ConnectionDomFactory, setExp, targetTable);
                        }
                        // Column items are added with checkOnly true, so repeated names gather
                        // their values into a list instead of overwriting each other.
                        if (setExp is ResultColumn)
                            AddColumnProps(props, (ResultColumn)setExp, null, bzogenericsqlds, true);
                    }
                }
            }
            if (exp.bx() != null)
            {
                // The connection setting picks the mode. The loose mode takes every comparison
                // leaf. The strict mode takes only AND-joined equalities and gives up on any other
                // connective.
                if (ConnectionDomFactory.Vz("EnableLooseCriteriaEvaluation", false))
                    AddLinkedColumns(props, exp.bx(), bzogenericsqlds);
                else
                    IsCriteriaExpOneColumn(props, exp.bx(), bzogenericsqlds);
            }
        }
        /// <summary>
        /// Walks the tree depth-first, unwrapping a ConditionWrapper and visiting both sides of
        /// each binary node. Every leaf whose left operand is a ResultColumn is added with M() as
        /// its value, whatever its operator. Because checkOnly is false, a later leaf with the same
        /// name overwrites an earlier one.
        /// </summary>
        private void AddLinkedColumns(HeaderCollection props, ExpressionBase exp, DataValueCollection bzogenericsqlds)
        {
            if (exp is ConditionWrapper)
            {
                AddLinkedColumns(props, ((ConditionWrapper)exp).GetInner(), bzogenericsqlds);
            }
            else if (exp is LeafExpression)
            {
                if (((LeafExpression)exp).L() is ResultColumn)
                {
                    AddColumnProps(props, (ResultColumn)((LeafExpression)exp).L(), ((LeafExpression)exp).M(), bzogenericsqlds, false);
                }
            }
            else if (exp is BinaryExpression)
            {
                AddLinkedColumns(props, ((BinaryExpression)exp).v(), bzogenericsqlds);
                AddLinkedColumns(props, ((BinaryExpression)exp).t(), bzogenericsqlds);
            }
        }
        /// <summary>
        /// Returns false and empties props as soon as a binary node with a connective other than
        /// And is met. For example, "a=1 AND b=2" adds a and b. "a=1 AND (b=2 OR c=3)" first adds
        /// a, then clears everything and returns false.
        /// </summary>
        private bool IsCriteriaExpOneColumn(HeaderCollection props, ExpressionBase exp, DataValueCollection bzogenericsqlds)
        {
            if (exp is LeafExpression)
            {
                LeafExpression bzoCompOp = (LeafExpression)exp;
                // Only equality leaves with a ResultColumn on the left add an entry. Any other
                // leaf still returns true, so it does not stop the walk.
                if (bzoCompOp.g() == AtomKind.Equal)
                {
                    if (bzoCompOp.L() is ResultColumn)
                    {
                        AddColumnProps(props, (ResultColumn)((LeafExpression)exp).L(), ((LeafExpression)exp).M(), bzogenericsqlds, false);
                        return true;
                    }
                    return true;
                }
                return true;
            }
            if (exp is BinaryExpression)
            {
                BinaryExpression bzoLogicalOp = (BinaryExpression)exp;
                // The clear removes every entry gathered so far, including those from earlier AND
                // branches and from the column items.
                if (bzoLogicalOp.a() != Connective.And)
                {
                    props.Clear();
                    return false;
                }
                else
                {
                    // The right side is visited only when the left side succeeded, so entries to
                    // the right of a failing subtree are never added.
                    if (IsCriteriaExpOneColumn(props, bzoLogicalOp.v(), bzogenericsqlds))
                    {
                        if (IsCriteriaExpOneColumn(props, bzoLogicalOp.t(), bzogenericsqlds))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            // Any other expression form, including a ConditionWrapper, returns true without adding
            // anything.
            return true;
        }
        /// <summary>
        /// Resolves the key name and column metadata, then fills in the value according to the
        /// expression form. A bound value, looked up by its key, is tried first. Next comes a list
        /// of items, which is rendered as "(v1,v2,...)". Last comes a ColumnRef whose be() supplies
        /// the text directly.
        /// </summary>
        private void AddColumnProps(HeaderCollection props, ResultColumn setExp, ExpressionBase exp, DataValueCollection bzogenericsqlds, bool checkOnly)
        {
            // The lower-cased value of B().M() serves both as the table argument for internal-name
            // lookup and as the metadata key when the column has no table of its own.
            string sTableOwner = CommandState.B().M().ToLower();
            string aTableName = setExp.h();
            string name = aTableName;
            if (FeatureSwitches.Current2.M(SettingKey.UseInternalColumnNames))
            {
                ColumnCollection2 table = ConnectionDomFactory.n(null, null, sTableOwner, false, true);
                string matchingColumn = trimHashsign(aTableName);
                if (table.O(matchingColumn))
                    name = table.GetExtraInfo(matchingColumn, "internalcolumnname");
                // Falls back to the raw column name when no internal name is found or the found
                // name is empty.
                if (name == null || name.Length <= 0)
                {
                    name = aTableName;
                }
            }
            // Column items pass a null exp, so their value expression comes from the column
            // itself.
            if (exp == null)
                exp = setExp.GetExpression();
            DataValueConverter myDbConvertUtil = ConnectionDomFactory.Ky();
            DataValueConverter myDataConvertUtil = ConnectionDomFactory.KT();
            ColumnCollection2 xTableMetaData = null;
            if (setExp.GetTable() != null)
                xTableMetaData = GetLinkedColumns().GetItem(setExp.GetTable().C());
            else
                xTableMetaData = GetLinkedColumns().GetItem(sTableOwner);
            // Default metadata used when the linked tables do not know this column.
            ColumnMetadata myColumnMetaData = new ColumnMetadata(setExp.h(), 16, 2000);
            if (xTableMetaData != null && xTableMetaData.O(setExp.h()))
                myColumnMetaData = xTableMetaData.GetColumnByName(setExp.h());
            // Returning here adds no entry at all for this column.
            if (checkInputDataType && StringUtil.yv(myColumnMetaData.GetFacetValue("info:value"))) return;
            if (ColumnRefHelper.J(exp))
            {
                var columnValueSource = GetValueSource(bzogenericsqlds, ((ColumnRef)exp).X());
                // The duplicate check tests the raw name aTableName, not the rewritten key. A
                // bound value of null adds nothing.
                if (columnValueSource != null && columnValueSource.GetValue() != null && !props.ContainsKey(aTableName))
                {
                    object rawColumnValue = columnValueSource.GetValue();
                    string columnValue;
                    if (rawColumnValue is string)
                    {
                        // String values convert only for the listed precision codes. They are
                        // parsed with the KT() converter, then formatted with the Ky() converter.
                        // Other strings pass through as they are, and non-strings are formatted
                        // directly.
                        if (7 == myColumnMetaData.GetPrecision() || 8 == myColumnMetaData.GetPrecision() || 15 == myColumnMetaData.GetPrecision()
                                || 6 == myColumnMetaData.GetPrecision() || 5 == myColumnMetaData.GetPrecision())
                        {
                            object temp = myDataConvertUtil.ConvertValue((string)rawColumnValue, myColumnMetaData.GetPrecision(), myColumnMetaData.GetStoreIndex());
                            columnValue = myDbConvertUtil.FormatValue(temp);
                        }
                        else
                        {
                            columnValue = (string)rawColumnValue;
                        }
                    }
                    else
                    {
                        columnValue = myDbConvertUtil.FormatValue(columnValueSource.GetValue());
                    }
                    if (columnValue != null)
                    {
                        AddToColumnsPropsBag(props, name, columnValue, checkOnly);
                    }
                }
            }
            else if (exp is ExpressionList)
            {
                // Builds the comma-separated list. For example, the items 5 and x with kinds
                // Integer and String give "(5,'x')".
                TextBuilder columnsStringBuilder = new TextBuilder();
                ExpressionBase[] temp26 = ((ExpressionList)exp).GetItems();
                for (int i = 0; i < temp26.Length; i++)
                {
                    ExpressionBase arg = temp26[i];
                    if (columnsStringBuilder.k() > 0)
                        columnsStringBuilder.NV(",");
                    // When a bound value is missing, the kind stays Unknown and the slot
                    // contributes empty, unquoted text, as in "(,5)".
                    ValueKind arg1 = ValueKind.Unknown;
                    string columnValue = "";
                    if (ColumnRefHelper.J(arg))
                    {
                        var columnValueSource = GetValueSource(bzogenericsqlds, ((ColumnRef)arg).X());
                        if (columnValueSource != null && columnValueSource.GetValue() != null && !props.ContainsKey(aTableName))
                        {
                            arg1 = ColumnBinder.C(myColumnMetaData.GetPrecision());

                            object rawColumnValue = columnValueSource.GetValue();
                            if (rawColumnValue is string)
                            {
                                if (7 == myColumnMetaData.GetPrecision() || 8 == myColumnMetaData.GetPrecision() || 15 == myColumnMetaData.GetPrecision()
                                    || 6 == myColumnMetaData.GetPrecision() || 5 == myColumnMetaData.GetPrecision())
                                {
                                    object temp = myDataConvertUtil.ConvertValue((string)rawColumnValue, myColumnMetaData.GetPrecision(), myColumnMetaData.GetStoreIndex());
                                    columnValue = myDbConvertUtil.FormatValue(temp);
                                }
                                else
                                {
                                    columnValue = (string)rawColumnValue;
                                }
                            }
                            else
                            {
                                columnValue = myDbConvertUtil.FormatValue(rawColumnValue);
                            }
                        }
                    }
                    else
                    {
                        ColumnMeta celValue = arg.be();
                        arg1 = celValue.n();
                        string celStrValue = celValue.i("");
                        if (ValueKind.DateTime == arg1)
                        {
                            object temp = DataValueConverter.Default.ConvertValue(celStrValue, myColumnMetaData.GetPrecision(), myColumnMetaData.GetStoreIndex());
                            columnValue = myDbConvertUtil.FormatValue(temp);
                        }
                        else
                        {
                            columnValue = celStrValue;
                        }
                    }
                    // Only String and Date kinds are wrapped in single quotes. DateTime and every
                    // other kind go in unquoted.
                    if (arg1 == ValueKind.String || arg1 == ValueKind.Date)
                    {
                        columnsStringBuilder.NV("'").NV(columnValue).NV("'");
                    }
                    else
                    {
                        columnsStringBuilder.NV(columnValue);
                    }
                }
                AddToColumnsPropsBag(props, name, "(" + columnsStringBuilder.ToString() + ")", checkOnly);
            }
            else if (exp is ColumnRef)
            {
                // Reached only for a ColumnRef that ColumnRefHelper.J rejected. A Null kind from
                // be() adds nothing.
                ColumnMeta cellExp = exp == null ? null : exp.be();
                if (cellExp != null && cellExp.n() != ValueKind.Null)
                {
                    // For precision codes 7, 8 and 15, a DateTime kind is parsed with
                    // DataValueConverter.Default and every other kind with the KT() converter.
                    // Both results are formatted by Ky().
                    if (7 == myColumnMetaData.GetPrecision() || 8 == myColumnMetaData.GetPrecision() || 15 == myColumnMetaData.GetPrecision())
                    {
                        string columnValue;
                        if (cellExp.n() == ValueKind.DateTime)
                        {
                            object temp = DataValueConverter.Default.ConvertValue(cellExp.i((string)null), myColumnMetaData.GetPrecision(), myColumnMetaData.GetStoreIndex());
                            columnValue = myDbConvertUtil.FormatValue(temp);
                        }
                        else
                        {
                            object temp = myDataConvertUtil.ConvertValue(cellExp.i((string)null), myColumnMetaData.GetPrecision(), myColumnMetaData.GetStoreIndex());
                            columnValue = myDbConvertUtil.FormatValue(temp);
                        }
                        if (columnValue != null)
                        {
                            AddToColumnsPropsBag(props, name, columnValue, checkOnly);
                        }
                    }
                    else if (6 == myColumnMetaData.GetPrecision() || 5 == myColumnMetaData.GetPrecision())
                    {
                        // For precision codes 5 and 6, a SinkException from the conversion is
                        // rethrown unless IgnoreConversionErrors is set. With that setting, the
                        // raw text is formatted instead.
                        string columnValue;
                        string celStrValue = cellExp.i((string)null);
                        object temp;
                        try
                        {
                            temp = myDataConvertUtil.ConvertValue(celStrValue, myColumnMetaData.GetPrecision(), myColumnMetaData.GetStoreIndex());
                        }
                        catch (SinkException anndbException)
                        {
                            if (ConnectionDomFactory.Gy(SettingKey.IgnoreConversionErrors, false))
                            {
                                temp = celStrValue;
                            }
                            else
                            {
                                throw anndbException;
                            }
                        }
                        columnValue = myDbConvertUtil.FormatValue(temp);
                        if (columnValue != null)
                        {
                            AddToColumnsPropsBag(props, name, columnValue, checkOnly);
                        }
                    }
                    else
                    {
                        // Every other precision uses the text from be() unchanged.
                        string columnValue = cellExp.i((string)null);
                        if (columnValue != null)
                        {
                            AddToColumnsPropsBag(props, name, columnValue, checkOnly);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Starts from an empty table, so a failing Kj call leaves an empty but non-null cache, and
        /// lookups then return no metadata.
        /// </summary>
        private SynchronizedTable<string, ColumnCollection2> GetLinkedColumns()
        {
            if (linkedColumns == null)
            {
                linkedColumns = new SynchronizedTable<string, ColumnCollection2>();
                if (CommandState.B() != null)
                {
                    try
                    {
                        linkedColumns = ConnectionDomFactory.Kj(CommandState.B());
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            return linkedColumns;
        }
        /// <summary>
        /// Throws when the table lacks the column. Unless allowreadonlycolumnsinupdate is set on
        /// the connection, it also throws when IsUniqueByName is true for it.
        /// </summary>
        private static void ValidateColumn(DataConnection jdbzotemxdbconnection, ColumnBase expr, ColumnCollection2 tablemetadatainterface)
        {
            if (!tablemetadatainterface.O(expr.h()))
            {
                throw ErrorFactory.q("ColumnDoesNotExistException", "The column [{0}] does not exist", expr.h());
            }
            if (!jdbzotemxdbconnection.Vz("allowreadonlycolumnsinupdate", false))
            {
                if (tablemetadatainterface.IsUniqueByName(expr.h()))
                {
                    throw ErrorFactory.q("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", expr.h());
                }
            }
        }
        private static DataValue GetValueSource(DataValueCollection bzogenericsqlds7, string key)
        {
            DataValue valueSource = ColumnBinder.i(bzogenericsqlds7, key);
            return valueSource;
        }
        /// <summary>
        /// Names without '#' are returned unchanged. Otherwise the result is StringUtil2.C taken up
        /// to the first '#'. When StringUtil.yv accepts that part, the whole name goes through
        /// StringUtil.Fd with "#" and "_" instead.
        /// </summary>
        private static string trimHashsign(string columnName)
        {
            if (columnName.Contains("#"))
            {
                string temp = StringUtil2.C(columnName, 0, columnName.IndexOf('#'));
                if (StringUtil.yv(temp))
                {
                    temp = StringUtil.Fd(columnName, "#", "_");
                }
                return temp;
            }
            return columnName;
        }
        /// <summary>
        /// Stores one value under its rewritten key. With checkOnly true and the key already
        /// present, the values are merged into a TypedList&lt;string&gt;. For example, "5" and then
        /// "7" under Price leave the list ["5","7"]. Otherwise the value replaces whatever was
        /// there.
        /// </summary>
        private void AddToColumnsPropsBag(HeaderCollection bzotemiibag, string childColumn, string newValue, bool checkOnly)
        {
            // KeepRawColumnNames keeps '#' in the key. Without it, the key goes through
            // trimHashsign.
            var rewrittenName = FeatureSwitches.Current2.M(SettingKey.KeepRawColumnNames) ? childColumn : trimHashsign(childColumn);
            // Each call gets a new key, such as mappedname1 and then mappedname2, recorded under
            // "map:" plus that key. Because every key is new, the merge branch does not fire while
            // this switch is on.
            if (FeatureSwitches.Current2.M(SettingKey.UseMappedNames))
            {
                bzotemiibag.C("map:mappedname" + rewritenNameCounter, rewrittenName);
                rewrittenName = "mappedname" + rewritenNameCounter++;
            }
            if (bzotemiibag.ContainsKey(rewrittenName) && checkOnly)
            {
                object existingValue = bzotemiibag.M(rewrittenName);
                if (existingValue is TypedList<string>)
                {
                    ((TypedList<string>)existingValue).Add(newValue);
                }
                else
                {
                    // An existing single string is converted into a list that holds the old value
                    // followed by the new one.
                    string fragment = (string)existingValue;
                    bzotemiibag.Remove(rewrittenName);
                    TypedList<string> sqlFragmentsList = new TypedList<string>();
                    sqlFragmentsList.Add(fragment);
                    sqlFragmentsList.Add(newValue);
                    bzotemiibag.C(rewrittenName, sqlFragmentsList);
                }
            }
            else
            {
                bzotemiibag.C(rewrittenName, newValue);
            }
        }
    }

    /// <summary>
    /// Activates a license: it reads setup values, builds a request query, downloads the response
    /// and saves it as a protected .lic file.
    /// </summary>
    internal sealed class LicenseDownloader : ICommand
    {
        public string GetNoValue()
        {
            string key = null;
            return key;
        }
        /// <summary>
        /// Every input check runs before any network call, so a bad request fails without
        /// downloading anything.
        /// </summary>
        public void ActivateLicense(RequestContext2 BzmSetupData)
        {
            string username = BzmSetupData.Qz("Name");
            string email = BzmSetupData.Qz("Email");
            string productkey = BzmSetupData.Qz("ProductKey");
            string fileLocation = BzmSetupData.Qz("FileLocation");
            // A product key accepted by StringUtil.yv selects the trial path, which then requires
            // Name and Email. A key-based license needs neither.
            bool isTrialLicense = StringUtil.yv(productkey);
            if (isTrialLicense)
            {
                if (StringUtil.yv(username))
                {
                    throw ErrorFactory.q("", "The 'Name' is required.");
                }
                if (StringUtil.yv(email))
                {
                    throw ErrorFactory.q("", "The 'Email' is required.");
                }
            }
            // FileLocation is always required, must satisfy StringUtil.cc and must not satisfy
            // StringUtil.cf.
            if (StringUtil.yv(fileLocation))
            {
                throw ErrorFactory.q("", "The 'FileLocation' is required.");
            }
            if (!StringUtil.cc(fileLocation))
            {
                throw ErrorFactory.q("", "The location doesn't exist. '{0}'", fileLocation);
            }
            if (StringUtil.cf(fileLocation))
            {
                throw ErrorFactory.q("", "The FileLocation should be a directory name.");
            }
            string productId = ProviderConfig.ProductCode;
            string productVersion = ProviderConfig.BuildNumber;
            string fileBaseName = ProviderConfig.ProviderNamespace;
            string lang = ProviderConfig.GetDefaultValue("Lang");
            // An empty or "en" language uses the base host. Any other language appends "/" plus
            // that language.
            string defaultLicDomain = StringUtil.yv(lang) || StringUtil.Qn("en", lang)
                ? "lic.vendor.example" : "lic.vendor.example/" + lang;
            string licenseType = isTrialLicense ? "trial license" : "license";
            string nodeId = LicenseCrypto.C();
            TextBuilder geturlfoundBuffer = new TextBuilder();
            // The query carries the product code, the LicenseCrypto node id, the build number, the
            // name (as both uid and name) and the email.
            geturlfoundBuffer.NV("").NV(defaultLicDomain).NV("/lic/").NV("?prod=").NV(productId)
                .NV("&nodeid=").NV(nodeId).NV("").NV(productVersion).NV("&uid=").NV(username)
                .NV("&name=").NV(username).NV("&email=").NV(email).NV("&canemail=").NV("0")
                .NV("&c=").NV("1").NV("&setup=").NV("true");
            // A trial request adds its own action flags. A keyed request sends the product key as
            // sno together with a different action.
            if (isTrialLicense)
            {
                geturlfoundBuffer.NV("&a=").NV("itrial");
                geturlfoundBuffer.NV("&exp=").NV("0");
            }
            else
            {
                geturlfoundBuffer.NV("&sno=").NV(productkey);
                geturlfoundBuffer.NV("").NV("true");
                geturlfoundBuffer.NV("&a=").NV("xset");
            }
            // Any failure while configuring or running the download is rethrown with the license
            // type and the original exception.
            var licenseManager = new ExtendedChannelBase((IFeedValueListener)null, this);
            try
            {
                licenseManager.qo("EncodeURL=true");
                licenseManager.oq(1);
                licenseManager.oS(true);
                licenseManager.qP(geturlfoundBuffer.ToString());
            }
            catch (System.Exception licensingDownloadFailure)
            {
                throw ErrorFactory.q("", "Unable to download {0} file: {1}", licenseType,
                    StringUtil.vb(licensingDownloadFailure), licensingDownloadFailure);
            }
            // The downloaded bytes are decoded with StringUtil.vr. Any response not starting with
            // "REGEDIT4" is rejected, and the response text is included in the error.
            byte[] licenseData = licenseManager.jj();
            string licenseString = StringUtil.vr(licenseData);
            if (!licenseString.StartsWith("REGEDIT4"))
            {
                throw ErrorFactory.q("", "Invalid {0} data: {1}", licenseType, licenseString);
            }
            // The file name is ProviderConfig.ProviderNamespace plus ".lic", placed inside
            // FileLocation.
            string finalLicensePath = StringUtil.R(fileLocation, fileBaseName + ".lic");
            try
            {
                // The text is written through ProtectedFileIO with EncryptionSettings.Default, and
                // write failures are rethrown with the license type.
                ProtectedFileIO.WriteProtectedText(EncryptionSettings.Default, licenseString, finalLicensePath, 2, false);
            }
            catch (System.Exception finalLicenseError)
            {
                throw ErrorFactory.q("", "Unable to write {0} file: {1}", licenseType,
                    StringUtil.vb(finalLicenseError), finalLicenseError);
            }
        }
    }
}
