using System;
using System.Data;
using System.Data.SqlTypes;
using System.Text.RegularExpressions;
using System.Web;
namespace DataProvider {
    /// <summary>Provides a common set of functionality between column and table filters when using the GetSchema method.</summary>
    internal class SqlFilterBuilder {
        protected internal readonly ColumnInfoCollection Metadata;
        private readonly Expression filter;
        private RecordList2<UnsupportedFilterNode> unsupportedFilters;
        /// <summary>Transforms the filter into a format recognizable by Amazon S3.</summary>
        protected internal virtual string WriteExpression(Expression expression, bool negate) {
            SqlBuilder builder = new SqlBuilder();
            bool flag = !(expression is BinaryPredicate);
            if (!flag) {
                BinaryPredicate binary = (BinaryPredicate) expression;
                builder.NM("(");
                string left = WriteExpression(binary.GetLeft(), negate);
                string right = WriteExpression(binary.GetRight(), negate);
                CompareOperator op = binary.GetOperator();
                flag = !(op == CompareOperator.And);
                if (!flag) {
                    flag = left != null || right != null;
                    if (!flag) return null;
                    flag = !(left == null);
                    if (!flag) builder.NM(right);
                    else {
                        flag = !(right == null);
                        if (!flag) builder.NM(left);
                        else builder.NM(left).NM(" AND ").NM(right);
                    }
                }
                else {
                    flag = !(op == CompareOperator.Or);
                    if (!flag) {
                        flag = left != null && right != null;
                        if (!flag) return null;
                        builder.NM(left).NM(" OR ").NM(right);
                        }
                    else return null;
                }
                builder.NM(")");
            }
            else {
                flag = !(expression is PredicateWrapper2);
                if (!flag) {
                    string inner = WriteExpression(((PredicateWrapper2) expression).d(), true);
                    flag = inner == null;
                    if (!flag) builder.NM(inner);
                }
                else {
                    flag = !(expression is ComparePredicate);
                    if (!flag) {
                        SqlBuilder comparison = WriteComparison((ComparePredicate) expression, negate);
                        flag = comparison == null;
                        if (!flag) builder.NM(comparison);
                        else unsupportedFilters.Add(new UnsupportedFilterNode(expression, ArgumentKind.MissingHandling));
                    }
                    else unsupportedFilters.Add(new UnsupportedFilterNode(expression, ArgumentKind.MissingHandling));
                }
            }
            string result = builder.I() == 0 ? null : builder.ToString();
            return result;
        }
        /// <summary>Transforms the filter into a format recognizable by Amazon S3.</summary>
        protected internal virtual SqlBuilder WriteComparison(ComparePredicate comparison, bool negate) {
            SqlBuilder builder = new SqlBuilder();
            ComparisonKind kind = comparison.d();
            string op = GetOperatorText(kind, negate);
            ExecutionState field = new ExecutionState();
            ExecutionState value = new ExecutionState();
            string name, values;
            bool flag = op == null || !ConnectionHelper.ApplyConditionMetadata(comparison, field, value, Metadata, kind, "");
            if (!flag) {
                name = field.GetBinding().ResolveName("other:internalname");
                values = WriteValues(value, field.GetBinding());
                builder.NM(name).NM(" ").NM(op);
                flag = kind == ComparisonKind.IsNull || kind == ComparisonKind.IsNotNull;
                if (!flag) builder.NM(" ").NM(values);
            }
            SqlBuilder result = builder.I() == 0 ? null : builder;
            return result;
        }
        /// <summary>Transforms the filter into a format recognizable by Amazon S3.</summary>
        protected internal virtual string WriteValues(ExecutionState state, ConnectionSettings5 column) {
            SqlBuilder builder = new SqlBuilder();
            RecordList2<string> list = state.GetValues();
            bool quoted = IsQuotedType(column);
            bool convert = RequiresEscaping(column);
            string text;
            bool flag = !(list == null);
            if (!flag) {
                text = convert ? EscapeValue(state.GetTitle()) : state.GetTitle();
                builder.NM(quoted ? "'" : "").NM(quoted ? QuoteLiteral(text) : text).NM(quoted ? "'" : "");
            }
            else {
                builder.NM("(");
                int index = 0;
                for (; index < list.Length(); index++) {
                    text = convert ? EscapeValue(list.GetAt(index)) : list.GetAt(index);
                    flag = index == 0;
                    if (!flag) {
                        builder.NM(",");
                    }
                    builder.NM(quoted ? "'" : "").NM(quoted ? QuoteLiteral(text) : text).NM(quoted ? "'" : "");
                }
                builder.NM(")");
                }
            string result = builder.ToString();
            return result;
        }
        public override string ToString() {
            try {
                return WriteExpression(filter, false);
            }
            catch(DetailedException) {
                return null;
            }
        }
        /// <summary>Transforms the filter into a format recognizable by Amazon S3.</summary>
        protected internal static string GetOperatorText(ComparisonKind kind, bool negate) {
            string text;
            bool flag = !(kind == ComparisonKind.Equal);
            if (!flag) {
                text = negate ? "<>" : "=";
            }
            else {
                flag = !(kind == ComparisonKind.NotEqual);
                if (!flag) {
                    text = negate ? "=" : "<>";
                }
                else {
                    flag = !(kind == ComparisonKind.LessThanEqual);
                    if (!flag) {
                        text = negate ? ">" : "<=";
                    }
                    else {
                        flag = !(kind == ComparisonKind.LessThan);
                        if (!flag) {
                            text = negate ? ">=" : "<";
                        }
                        else {
                            flag = !(kind == ComparisonKind.GreaterThanEqual);
                            if (!flag) {
                                text = negate ? "<" : ">=";
                            }
                            else {
                                flag = !(kind == ComparisonKind.GreaterThan);
                                if (!flag) {
                                    text = negate ? "<=" : ">";
                                }
                                else {
                                    flag = !(kind == ComparisonKind.IsNull);
                                    if (!flag) {
                                        text = negate ? "IS NOT NULL" : "IS NULL";
                                    }
                                    else {
                                        flag = !(kind == ComparisonKind.IsNotNull);
                                        if (!flag) {
                                            text = negate ? "IS NULL" : "IS NOT NULL";
                                        }
                                        else {
                                            flag = !(kind == ComparisonKind.InList);
                                            if (!flag) {
                                                text = negate ? "NOT IN" : "IN";
                                            }
                                            else {
                                                flag = !(kind == ComparisonKind.NotInList);
                                                if (!flag) {
                                                    text = negate ? "IN" : "NOT IN";
                                                }
                                                else {
                                                    text = null;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return text;
        }
        protected internal static bool IsQuotedType(ConnectionSettings5 column) {
            bool result = column.GetPort() == 16 || column.GetPort() == 6 || column.GetPort() == 5;
            return result;
        }
        protected internal static string EscapeValue(string value) {
            DateTimeParser date = DateTimeParser.j(value, false, true);
            string result = date.eJ("");
            return result;
        }
        protected internal static bool RequiresEscaping(ConnectionSettings5 column) {
            bool result = column.GetPort() == 5 || column.GetPort() == 6;
            return result;
        }
        /// <summary>Doubles single quotes so the value stays inside its literal.</summary>
        private static string QuoteLiteral(string value) {
            string result = value == null ? null : value.Replace("'", "''");
            return result;
        }
    }

    /// <summary>Provides a common set of functionality between column and table filters when using the GetSchema method.</summary>
    internal class LuceneFilterBuilder {
        protected internal readonly ColumnInfoCollection Metadata;
        private readonly Expression filter;
        private RecordList2<UnsupportedFilterNode> unsupportedFilters;
        /// <summary>Transforms the filter into a format recognizable by Amazon S3.</summary>
        protected internal virtual string WriteExpression(Expression expression) {
            SqlBuilder builder = new SqlBuilder();
            bool flag = !(expression is BinaryPredicate);
            if (!flag) {
                BinaryPredicate binary = (BinaryPredicate) expression;
                builder.NM("(");
                string left = WriteExpression(binary.GetLeft());
                string right = WriteExpression(binary.GetRight());
                CompareOperator op = binary.GetOperator();
                flag = !(op == CompareOperator.And);
                if (!flag) {
                    flag = left != null || right != null;
                    if (!flag) return null;
                    flag = !(left == null);
                    if (!flag) builder.NM(right);
                    else {
                        flag = !(right == null);
                        if (!flag) builder.NM(left);
                        else builder.NM(left).NM(" AND ").NM(right);
                    }
                }
                else {
                    flag = !(op == CompareOperator.Or);
                    if (!flag) {
                        flag = left != null && right != null;
                        if (!flag) return null;
                        builder.NM(left).NM(" OR ").NM(right);
                    }
                    else return null;
                }
                builder.NM(")");
            }
            else {
                flag = !(expression is ComparePredicate);
                if (!flag) {
                    SqlBuilder comparison = WriteComparison((ComparePredicate) expression);
                    flag = comparison == null;
                    if (!flag) builder.NM(comparison);
                    else unsupportedFilters.Add(new UnsupportedFilterNode(expression, ArgumentKind.MissingHandling));
                }
                else unsupportedFilters.Add(new UnsupportedFilterNode(expression, ArgumentKind.MissingHandling));
            }
            string result = builder.I() == 0 ? null : builder.ToString();
            return result;
        }
        /// <summary>Transforms the filter into a format recognizable by Amazon S3.</summary>
        protected internal virtual SqlBuilder WriteComparison(ComparePredicate comparison) {
            SqlBuilder builder = new SqlBuilder();
            ComparisonKind kind = comparison.d();
            ExecutionState field = new ExecutionState();
            ExecutionState value = new ExecutionState();
            bool filterable;
            bool flag = !ConnectionHelper.ApplyConditionMetadata(comparison, field, value, Metadata, kind, "");
            if (!flag) {
                int type = field.GetBinding().GetPort();
                filterable = StringUtil.tX(field.GetBinding().ResolveName("other:filterableinlucine"), true);
                flag = filterable && IsFilterableOperator(kind, type, field.GetBinding().AllowBatch());
                if (!flag) return null;
                string name = field.GetBinding().ResolveName("other:internalname");
                string term = WriteFieldTerm(value, type, kind);
                flag = type != 16 || kind == ComparisonKind.InList;
                if (!flag) builder.NM(name).NM(":").NM("\"").NM(term).NM("\"");
                else builder.NM(name).NM(":").NM(term);
            }
            SqlBuilder result = builder.I() == 0 ? null : builder;
            return result;
        }
        /// <summary>
        /// Determines if Lucene syntax or regular syntax is
        /// to be applied to the column based on some basic rules.
        /// </summary>
        protected internal bool IsFilterableOperator(ComparisonKind kind, int type, bool allowBatch) {
            bool result;
            bool flag = type != 16 && !allowBatch;
            if (!flag) {
                bool supported;
                switch(kind) {
                    case ComparisonKind.Equal:
                    case ComparisonKind.InList:
                        supported = true;
                        break;
                    default:
                        supported = kind == ComparisonKind.IsNotNull;
                        break;
                }
                result = supported;
                }
            else {
                flag = !(type == 6);
                if (!flag) {
                    bool supported;
                    switch(kind) {
                        case ComparisonKind.Equal:
                        case ComparisonKind.InList:
                            supported = true;
                            break;
                        default:
                            if(kind != ComparisonKind.GreaterThan && kind != ComparisonKind.GreaterThanEqual && kind != ComparisonKind.LessThan && kind != ComparisonKind.LessThanEqual) {
                                supported = kind == ComparisonKind.IsNotNull;
                                }
                            else supported = true;
                            break;
                        }
                    result = supported;
                    }
                else result = kind == ComparisonKind.Equal || kind == ComparisonKind.IsNotNull;
                }
            return result;
        }
        /// <summary>Transforms the filter into a format recognizable by Amazon S3.</summary>
        protected internal string WriteFieldTerm(ExecutionState value, int type, ComparisonKind kind) {
            SqlBuilder builder = new SqlBuilder();
            bool isDate;
            bool flag = value.GetValues() == null;
            if (!flag) {
                isDate = type == 6;
                WriteValueList(value, builder, isDate);
            }
            else {
                    flag = !(type == 6);
                    if (!flag) {
                        string text = value.GetTitle();
                        flag = !(kind == ComparisonKind.GreaterThan);
                        if (!flag) {
                            builder.NM("[").NM(FormatRangeValue(text, type, true, true)).NM(" TO ").NM("*]");
                        }
                        else {
                            flag = !(kind == ComparisonKind.GreaterThanEqual);
                            if (!flag) {
                                builder.NM("[").NM(FormatRangeValue(text, type, true, false)).NM(" TO ").NM("*]");
                            }
                            else {
                                flag = !(kind == ComparisonKind.LessThanEqual);
                                if (!flag) {
                                    builder.NM("[*").NM(" TO ").NM(FormatRangeValue(text, type, false, false)).NM("]");
                                }
                                else {
                                    flag = !(kind == ComparisonKind.LessThan);
                                    if (!flag) {
                                        builder.NM("[*").NM(" TO ").NM(FormatRangeValue(text, type, false, true)).NM("]");
                                    }
                                    else {
                                        flag = !(kind == ComparisonKind.Equal);
                                        if (!flag) {
                                            builder.NM(FormatDate(text, false, false));
                                        }
                                        else {
                                            flag = !(kind == ComparisonKind.IsNotNull);
                                            if (!flag) {
                                                builder.NM("[* TO *]");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    else {
                        flag = !(kind == ComparisonKind.IsNotNull);
                        if (!flag) {
                            builder.NM("[* TO *]");
                        }
                        else builder.NM(value.GetTitle());
                        }
                }
            string result = builder.ToString();
            return result;
        }
        /// <summary>Transforms the filter into a format recognizable by Amazon S3.</summary>
        private static void WriteValueList(ExecutionState value, SqlBuilder builder, bool isDate) {
            int count = value.GetValues().Length();
            bool flag = !(count == 1);
            if (!flag) {
                builder.NM("\"").NM(isDate ? FormatDate(value.GetValues().GetAt(0), false, false) : value.GetValues().GetAt(0)).NM("\"");
                }
            else {
                builder.NM("(");
                int index = 0;
                for (; index < value.GetValues().Length(); index++) {
                    string item = value.GetValues().GetAt(index);
                    flag = index == 0;
                    if (!flag) {
                        builder.NM(" OR ");
                    }
                    builder.NM("\"").NM(isDate ? FormatDate(item, false, false) : item).NM("\"");
                    }
                builder.NM(")");
                }
        }
        public override string ToString() {
            try {
                return WriteExpression(filter);
                }
            catch(DetailedException) {
                return null;
                }
        }
        /// <summary>Transforms the filter into a format recognizable by Amazon S3.</summary>
        private static string FormatRangeValue(string value, int type, bool lower, bool exclusive) {
            string result;
            bool flag = !(type == 6);
            if (!flag) {
                result = FormatDate(value, lower, exclusive);
            }
            else result = value;
            return result;
        }
        private static string FormatDate(string value, bool lower, bool exclusive) {
            DateTimeParser date = DateTimeParser.j(value, false, true);
            DateTimeParser utc = date.bM();
            bool flag = !exclusive;
            if (!flag) {
                date.K(lower ? 1 : -1);
                }
            SqlBuilder builder = new SqlBuilder();
            builder.NM((object) utc.p()).NM(PadTwoDigits(utc.l())).NM(PadTwoDigits(utc.d())).NM(PadTwoDigits(utc.Ew())).NM(PadTwoDigits(utc.Eg())).NM(PadTwoDigits(utc.EQ()));
            string result = builder.ToString();
            return result;
        }
        /// <summary>Converts the given parameter to string.</summary>
        private static string PadTwoDigits(int value) {
            string text = Convert.ToString(value);
            string result = text.Length == 1 ? "0" + text : text;
            return result;
        }
    }
    /// <summary>Defines a missing filter for when our filter is transformed to make it compatible with Amazon S3.</summary>
    internal class UnsupportedFilterNode {
        /// <summary>Represents the filter that could not transformed due to incompatible standards with Amazon S3.</summary>
        public object Node;
        /// <summary>Represents the logic that will be used when sending the missing filter to the SQL engine instead.</summary>
        public ArgumentKind Kind;
        /// <summary>Initialize a missing filter.</summary>
        public UnsupportedFilterNode(object node, ArgumentKind kind) {
            Node = node;
            Kind = kind;
        }
    }
    /// <summary>Provides a common set of functionality between SchemaColumns and SchemaPseudoColumns when using the GetSchema method.</summary>
    internal abstract class ColumnMetadataOperation : S3OperationBase, IIdentified, IEventSink, SLh {
        protected internal bool IncludeCustomFields;
        public abstract void PrepareRequest();
        public abstract void Track(AttributeCollection2 record);
        /// <summary>Used to retrieve a path portion for single objects which will be appended on the base URL used by the connector.
        /// </summary>
        public string GetIdentifier() {
            string identifier = null;
            return identifier;
        }
        /// <summary>Will set all the constant class variables used in the rest of the class depending on the passed in parameters.
        /// </summary>
        public virtual void Accept(RequestContext requestContext) {
            Initialize4(requestContext);
            SendRequest();
        }
        /// <summary>Will set all the constant class variables used in the rest of the class depending on the passed in parameters.
        /// </summary>
        public virtual void Initialize4(RequestContext requestContext) {
            base.Initialize(requestContext);
            IncludeCustomFields = StringUtil.tX(connection.VV("IncludeCustomFields"), true);
            httpVerb = "get";
            resourcePath = "/";
        }
        /// <summary>Will execute the entire find process from beginning to end.
        /// </summary>
        public virtual void SendRequest() {
            PrepareRequest();
            LoadColumnDefinitions();
            bool flag = !IncludeCustomFields;
            if (!flag) {
                opSettings.TZ(base.operationName);
                opSettings.A(resourcePath);
                opSettings.U(httpVerb);
                ApplyOperationSettings(base.operationFactory, settings, this, opSettings);
            }
            WriteColumnRecords();
        }
        /// <summary>Hits the metadata service and loads all the docObjs.
        /// </summary>
        public virtual void LoadColumnDefinitions() {
            CookieJar lookup = CreateRecord();
            string scriptName = (string) lookup.Y(this.tableName.ToLower());
            bool flag = StringUtil.vO(scriptName);
            if (!flag) {
                try {
                    ScriptContext script = new ScriptContext(connection, null);
                    RecordList2<AttributeCollection2> rows = script.ExecuteScript(script.ResolveScript(scriptName));
                    ItemEnumerator<AttributeCollection2> enumerator = rows.CreateEnumerator();
                    try {
                        for (; enumerator.MoveNext(); ) {
                            AttributeCollection2 row = enumerator.Current;
                            string type = row.Lf("info:type");
                            flag = type == null || !StringSlicer.I(type, "data") && !StringSlicer.I(type, "input");
                            if (!flag) {
                                FieldDescriptor column = new FieldDescriptor(row.Lf("info:name"), this.tableName, connection.Vu(), connection.RZ());
                                MapColumnDefinition(row, column);
                                Columns.Add(column);
                            }
                        }
                    } finally {
                        flag = enumerator == null;
                        if (!flag) {
                            ((IDisposable) enumerator).Dispose();
                        }
                    }
                }
                catch(Exception ) {
                }
            }
        }
        /// <summary>Metadata of a column when set from the metadata service will be put into a SchemaColumn object.
        /// </summary>
        public virtual FieldDescriptor MapColumnDefinition(AttributeCollection2 row, FieldDescriptor column) {
            column.IsPrimary = StringUtil.tX(row.Lf("info:iskey"), false);
            column.DataType = StringUtil.tQ(row.Lf("info:datatype"), "string");
            column.Description = StringUtil.tQ(row.Lf("info:description"), "");
            column.ReadOnly = StringUtil.tX(row.Lf("info:filterable"), false);
            column.Format = StringUtil.tQ(row.Lf("other:internalname"), "");
            column.Tooltip = StringUtil.tQ(row.Lf("other:filtername"), "");
            column.Summary = StringUtil.tQ(row.Lf("other:aggregate"), "");
            column.Ordinal = StringUtil.tk(row.Lf("info:columnsize"), -1);
            column.IsVisible = StringUtil.tX(row.Lf("info:isreadonly"), false);
            column.IsRequired = StringUtil.tX(row.Lf("info:required"), false);
            column.Group = StringUtil.tQ(row.Lf("info:references"), "");
            SqlBuilder values = new SqlBuilder();
            bool flag;
            int index = 0;
            for (; index < row.LS("info:value"); index++) {
                flag = index <= 0;
                if (!flag) {
                    values.NM(",");
                }
                values.NM(row.Xi("info:value", index));
            }
            flag = values.I() <= 0;
            if (!flag) {
                column.I(values.ToString());
            }
            column.IsHidden = StringUtil.tA(row.Lf("info:type"), "input");
            column.Footer = StringUtil.tQ(row.Lf("info:precision"), "");
            column.Prefix = StringUtil.tQ(row.Lf("info:scale"), "");
            string[] keys = row.LZ("other:*");
            int position = 0;
            for (; position < keys.Length; position++) {
                string key = keys[position];
                column.AddOption(key, row.Lf(key));
            }
            FieldDescriptor result = column;
            return result;
        }
        /// <summary>Used to retrieve all the schema columns from Amazon S3.
        /// </summary>
        public virtual CookieJar CreateRecord() {
            CookieJar record = new CookieJar();
            return record;
        }
        /// <summary>Processes all the docObjs.
        /// </summary>
        public virtual void WriteColumnRecords() {
            AttributeCollection2 record = context.OV();
            bool flag = Columns.Length() <= 0 || !record.OJ();
            if (!flag) {
                record.ND(new CookieJar());
            }
            ItemEnumerator<FieldDescriptor> enumerator = Columns.CreateEnumerator();
            try {
                for (; enumerator.MoveNext(); ) {
                    FieldDescriptor column = enumerator.Current;
                    WriteColumnDefinition(column);
                }
            } finally {
                flag = enumerator == null;
                if (!flag) {
                    ((IDisposable) enumerator).Dispose();
                }
            }
        }
        /// <summary>Reads a single SchemaColumn object and puts it's metadata onto the datarow for proper output.
        /// </summary>
        public virtual void WriteColumnDefinition(FieldDescriptor column) {
            bool flag = !StringUtil.vO(column.GetColumnName());
            if (!flag) {
                column.SetColumnName(this.tableName);
            }
            flag = !StringUtil.vO(column.GetCaption());
            if (!flag) {
                column.SetCaption(connection.Vu());
            }
            flag = !StringUtil.vO(column.GetTitle());
            if (!flag) {
                column.SetTitle(connection.RZ());
            }
            context.hS("TableName", column.GetColumnName());
            context.hS("BaseSchemaName", column.GetCaption());
            context.hS("BaseCatalogName", column.GetTitle());
            context.hS("IsKey", Convert.ToString(column.HasPrimaryKey()));
            context.hS("IsReadOnly", Convert.ToString(column.GetVisible()));
            context.hS("IsRequired", Convert.ToString(column.GetRequired()));
            context.hS("IsHidden", Convert.ToString(column.GetSortable()));
            context.hS("ColumnName", column.GetId());
            context.hS("DataTypeName", column.GetDataType());
            context.hS("IsPseudoColumn", Convert.ToString(column.GetHidden()));
            context.hS("other:internalname", column.GetFormat());
            context.hS("other:filterable", Convert.ToString(column.GetReadOnly()));
            context.hS("other:filtername", column.GetTooltip());
            context.hS("other:aggregate", column.GetSummary());
            context.hS("Description", column.GetDescription());
            context.hS("Values", column.p());
            context.hS("References", column.GetGroup());
            context.hS("NumericPrecision", column.GetFooter());
            context.hS("NumericScale", column.GetPrefix());
            flag = column.GetOrdinal() <= -1;
            if (!flag) {
                context.hS("ColumnSize", Convert.ToString(column.GetOrdinal()));
            }
            ConnectionStringEnumerator options = column.GetOptions().W();
            for (; options.ie(); ) {
                string key = (string) options.ib();
                context.hS(key, (string) column.GetOptions().Y(key));
            }
            context.Oh();
        }
        /// <summary>Represents a list of all columns and all the metadata for the columns being returned from Amazon S3.
        /// </summary>
        protected internal RecordList2<FieldDescriptor> Columns = new RecordList2<FieldDescriptor>();
        protected ColumnMetadataOperation () {}
    }
    /// <summary>Provides a common set of functionality between SchemaTables and SchemaResources when using the GetSchema method.</summary>
    internal abstract class TableListOperation : S3OperationBase, IIdentified, IEventSink {
        public abstract void PrepareRequest();
        public abstract void Track(AttributeCollection2 record);
        /// <summary>Will set all the constant class variables used in the rest of the class depending on the passed in parameters.
        /// </summary>
        public virtual void Accept(RequestContext requestContext) {
            bool flag = ConnectionHelper.IsTableType(requestContext);
            if (!flag) {
                return;
            }
            Initialize3(requestContext);
            this.SendRequest();
            WriteTableRecords();
        }
        /// <summary>Will set all the constant class variables used in the rest of the class depending on the passed in parameters.
        /// </summary>
        public virtual void Initialize3(RequestContext requestContext) {
            base.Initialize(requestContext);
            httpVerb = "get";
            resourcePath = "/";
        }
        /// <summary>Will execute the entire find process from beginning to end.
        /// </summary>
        public virtual void SendRequest() {
            PrepareRequest();
            opSettings.TZ(operationName);
            opSettings.A(resourcePath);
            opSettings.U(httpVerb);
            ApplyOperationSettings(base.operationFactory, settings, this, opSettings);
        }
        /// <summary>Processes all the docObjs.
        /// </summary>
        public virtual void WriteTableRecords() {
            AttributeCollection2 record = context.OV();
            bool flag = Tables.Length() <= 0 || !record.OJ();
            if (!flag) {
                record.ND(new CookieJar());
            }
            ItemEnumerator<FieldMapping> enumerator = Tables.CreateEnumerator();
            try {
                for (; enumerator.MoveNext(); ) {
                    FieldMapping table = enumerator.Current;
                    flag = !StringUtil.vO(table.GetValue());
                    if (!flag) {
                        table.SetValue(connection.Vu());
                    }
                    flag = !StringUtil.vO(table.GetExpression());
                    if (!flag) {
                        table.SetExpression(connection.RZ());
                    }
                    context.hS("BaseCatalogName", table.GetExpression());
                    context.hS("BaseSchemaName", table.GetValue());
                    context.hS("TableName", table.GetName());
                    context.hS("Description", table.GetLabel());
                    context.hS("TableType", "TABLE");
                    ConnectionStringEnumerator options = table.GetOptions().W();
                    for (; options.ie(); ) {
                        string key = (string) options.ib();
                        context.hS(key, (string) table.GetOptions().Y(key));
                    }
                    context.Oh();
                }
            } finally {
                flag = enumerator == null;
                if (!flag) {
                    ((IDisposable) enumerator).Dispose();
                }
            }
        }
        /// <summary>Used to retrieve a path portion for single objects which will be appended on the base URL used by the connector.
        /// </summary>
        public string GetIdentifier() {
            string identifier = null;
            return identifier;
        }
        /// <summary>Represents a list of all tables and all the metadata for the tables being returned from Amazon S3.
        /// </summary>
        protected internal RecordList2<FieldMapping> Tables = new RecordList2<FieldMapping>();
        protected TableListOperation () {}
    }
    /// <summary>Provides a common set of functionality between SchemaViews and SchemasBuckets when using the GetSchema method.</summary>
    internal abstract class ViewListOperation : S3OperationBase, IIdentified, IEventSink, SLh {
        public abstract void PrepareRequest();
        public abstract void Track(AttributeCollection2 record);
        /// <summary>Will set all the constant class variables used in the rest of the class depending on the passed in parameters.
        /// </summary>
        public virtual void Accept(RequestContext requestContext) {
            bool flag = ConnectionHelper.IsViewType(requestContext);
            if (!flag) {
                return;
            }
            Initialize7(requestContext);
            SendRequest();
            WriteViews();
        }
        /// <summary>Will set all the constant class variables used in the rest of the class depending on the passed in parameters.
        /// </summary>
        public virtual void Initialize7(RequestContext requestContext) {
            base.Initialize(requestContext);
            httpVerb = "get";
            resourcePath = "/";
        }
        /// <summary>Will execute the entire find process from beginning to end.
        /// </summary>
        public virtual void SendRequest() {
            PrepareRequest();
            opSettings.TZ(operationName);
            opSettings.A(resourcePath);
            opSettings.U(httpVerb);
            ApplyOperationSettings(operationFactory, settings, this, opSettings);
        }
        /// <summary>Used to retrieve a path portion for single objects which will be appended on the base URL used by the connector.
        /// </summary>
        public string GetIdentifier() {
            string identifier = null;
            return identifier;
        }
        /// <summary>Processes all the docObjs.
        /// </summary>
        public virtual void WriteViews() {
            AttributeCollection2 record = context.OV();
            bool flag = Views.Length() <= 0 || !record.OJ();
            if (!flag) {
                record.ND(new CookieJar());
            }
            ItemEnumerator<FieldMapping> enumerator = Views.CreateEnumerator();
            try {
                for (; enumerator.MoveNext(); ) {
                    FieldMapping view = enumerator.Current;
                    flag = !StringUtil.vO(view.GetValue());
                    if (!flag) {
                        view.SetValue(connection.Vu());
                    }
                    flag = !StringUtil.vO(view.GetExpression());
                    if (!flag) {
                        view.SetExpression(connection.RZ());
                    }
                    context.hS("BaseCatalogName", view.GetExpression());
                    context.hS("BaseSchemaName", view.GetValue());
                    context.hS("TableName", view.GetName());
                    context.hS("Description", view.GetLabel());
                    context.hS("TableType", "VIEW");
                    ConnectionStringEnumerator options = view.GetOptions().W();
                    for (; options.ie(); ) {
                        string key = (string) options.ib();
                        context.hS(key, (string) view.GetOptions().Y(key));
                    }
                    context.Oh();
                }
            } finally {
                flag = enumerator == null;
                if (!flag) {
                    ((IDisposable) enumerator).Dispose();
                }
            }
        }
        /// <summary>Represents a list of all views and all the metadata for the views being returned from Amazon S3.
        /// </summary>
        protected internal RecordList2<FieldMapping> Views = new RecordList2<FieldMapping>();
        protected ViewListOperation () {}
    }
    /// <summary>Provides a common set of functionality between SchemaUsers and SchemaStatuses when using the GetSchema method.</summary>
    internal abstract class ActionOperationBase : S3OperationBase, IIdentified {
        public abstract void PrepareRequest();
        /// <summary>Will set all the constant class variables used in the rest of the class depending on the passed in parameters.
        /// </summary>
        public virtual void Accept(RequestContext requestContext) {
            Initialize6(requestContext);
            SendRequest();
        }
        /// <summary>Will set all the constant class variables used in the rest of the class depending on the passed in parameters.
        /// </summary>
        public virtual void Initialize6(RequestContext requestContext) {
            Initialize(requestContext);
            resourcePath = "/";
            httpVerb = "get";
        }
        /// <summary>Will execute the entire find process from beginning to end.
        /// </summary>
        public virtual void SendRequest() {
            PrepareRequest();
            opSettings.TZ(operationName);
            opSettings.A(resourcePath);
            opSettings.U(httpVerb);
            ApplyOperationSettingsAndFetch(operationFactory, settings, opSettings);
        }
        /// <summary>Used to retrieve a path portion for single objects which will be appended on the base URL used by the connector.
        /// </summary>
        public string GetIdentifier() {
            string identifier = "";
            return identifier;
        }
        protected ActionOperationBase () {}
    }
    /// <summary>Base class used by Deletes, Inserts, and Updates for Amazon S3.</summary>
    internal abstract class UpdateOperationBase : S3OperationBase, IIdentified, IEventSink, SLD {
        protected internal BulkRowsTableManager Store;
        protected internal string EntityKey;
        public abstract void PrepareRequest();
        /// <exception cref="ParseException">Wraps miscellaneous exceptions caught during execution.</exception>
        public virtual void Accept(RequestContext requestContext) {
            InitializePatch(requestContext);
            ApplyUpdate();
        }
        /// <summary>Will set all the constant class variables used in the rest of the class depending on the passed in parameters.
        /// </summary>
        public virtual void InitializePatch(RequestContext requestContext) {
            Initialize(requestContext);
            httpVerb = "patch";
            resourcePath = "/";
        }
        /// <summary>Will execute the entire find process from beginning to end.
        /// </summary>
        /// <exception cref="ParseException">Wraps miscellaneous exceptions caught during execution.</exception>
        public virtual void ApplyUpdate() {
            ColumnSchemaRow entity = this.ResolveEntity(query);
            if (!(entity == null)) {
                EntityKey = ((ColumnSchemaRow) query.AsCase().m()).F();
                Store = connection.VS();
                DataReaderBase reader;
                try {
                    reader = StringUtil.vO(EntityKey) ? null : Store.OpenReader(QualifiedName.Begin(EntityKey).GetAlias());
                }
                catch(Exception ex) {
                    throw new ParseException(StringUtil.xB(ex));
                }
                ApplyEntity(reader);
            }
            else PrepareRequest();
            bool flag = !StringUtil.vO(operationName);
            if (!flag) {
                return;
            }
            if (!(base.operationFactory == null)) {
                opSettings.TZ(operationName);
                opSettings.A(resourcePath);
                opSettings.U(httpVerb);
                ApplyOperationSettings(base.operationFactory, settings, this, opSettings);
            }
            if (!(Store == null)) {
                ConnectionHelper.BuildColumnResultSet(Fields, Store, this.Records);
            }
            else if (pendingRequests.Length() > 0) {
                BatchResultWriter.WriteAffectedCount(base.context, pendingRequests.Length());
                BatchResultWriter.WriteRecords(base.context, pendingRequests);
            }
            else if (AllowEmpty) {
                BatchResultWriter.WriteAffectedCount(base.context, 1);
            }
        }
        /// <summary>Checks and gets the record ID from the statement when a WHERE condition exists when doing an operation and the record ID is known.
        /// </summary>
        public virtual ColumnSchemaRow ResolveEntity(ParsedStatement statement) {
            ColumnSchemaRow node = statement.GetNode();
            ColumnSchemaRow result = node is UpdateStatement2 ? statement.AsCase().m() : null;
            return result;
        }
        /// <summary>Processes all the entitiesToModify for an Update statement.
        /// </summary>
        /// <exception cref="DetailedException">Sends errors from the server back to the driver.</exception>
        public virtual void ApplyEntity(DataReaderBase reader) {
            throw new DetailedException("Generic Update", "You must override this method.");
        }
        /// <summary>Used for remapping to the original docObjs (resources) going to the server, once they are returned back from the xRet variable.
        /// </summary>
        /// <exception cref="DetailedException">Sends errors from the server back to the driver.</exception>
        public virtual void UpdateRecord(AttributeCollection2 record) {
            throw new DetailedException("Generic Update", "You must override this method.");
        }
        /// <summary>Determines if a docObj needs to be remapped or if it will just process and output data normally.
        /// </summary>
        /// <exception cref="DetailedException">Sends errors from the server back to the driver.</exception>
        public virtual void Track(AttributeCollection2 record) {
            bool flag = Store == null;
            if (!flag) {
                UpdateRecord(record);
            }
            else {
                FinishRecord(record);
            }
        }
        /// <summary>Processes a single result as docObj (a single resource) that will either be set normally of remapped back to the original result set.
        /// </summary>
        public virtual void FinishRecord(AttributeCollection2 record) {
            base.context.Oh();
        }
        /// <summary>Used to retrieve a path portion for single objects which will be appended on the base URL used by the connector.
        /// </summary>
        public string GetIdentifier() {
            string identifier = null;
            return identifier;
        }
        /// <summary>Object that is returned by xRet (json deserialized) which is then made into a simple format to process seamlessly.
        /// </summary>
        protected internal ResultList<AttributeCollection2> Records = new ResultList<AttributeCollection2>();
        protected internal ConnectionSettings5[] Fields = null;
        protected internal bool AllowEmpty = false;
        protected UpdateOperationBase () {}
    }
}
