/*
 * Fetches an object's field description as JSON over HTTP and turns each field into a column
 * metadata row. Execute builds a GET to DescribeUrl with the session id as bearer token and tells
 * the parser which JSON paths hold records. It then registers this object as handler, so the
 * parser calls WriteFieldDefinition for each field. That method maps the SOAP type to a data type,
 * derives a column size and a read-only flag, and picks the column name through MakeUniqueName
 * against usedColumnNames.
 */
using System;

namespace SalesforceConnector {
    internal class DescribeFieldsOperation : SalesforceDataLoader, IOperation, IRecordHandler {
        public void Execute(IStatementContext context) {
            Initialize(context);
            HttpRequestBuilder request = new HttpRequestBuilder(this.requestSettings, QueryMetadata.AO(context));
            request.ce(this.requestSettings.RP("DescribeUrl"));
            request.Oq("Bearer " + this.requestSettings.RP("SessionId"));
            request.ON("application/json");
            request.e("application/json");
            request.hL(connectionSettings);
            RecordParser parser = new RecordParser(context);
            ObjectList<string> paths = new ObjectList<string>();
            // Both the top-level object and each entry of its fields array are registered as
            // record paths.
            paths.Add("/json");
            paths.Add("/json/fields");
            parser.gv(paths);
            parser.H(this);
            ResponseStreamer streamer = SoapRequestBase.CreateWriter(request, parser, context);
            streamer.SendGet();
        }

        public void WriteFieldDefinition(IStatementContext context) {
            IResultRow row = context.xo();
            bool isString = false;
            string text = row.RP("name");
            string soatype = row.RP("soaptype");
            string type = row.RP("type");
            string precision = row.RP("precision");
            string scale = row.RP("scale");
            string digits = row.RP("digits");
            string update = row.RP("updateable");
            string create = row.RP("createable");
            string maskType = row.RP("maskType");
            string str = row.RP("length");
            // Every raw value needed below is read into locals before RF(null) is applied to the
            // row.
            row.RF(null);
            context.Fj("ColumnName", SalesforceDataLoader.MakeUniqueName(usedColumnNames, text));
            // Only a name that passes StringHelper.A against "ID" is marked key, indexed and
            // unique; every other field gets IsKey "false" only.
            if (StringHelper.A(text, "ID")) {
                context.Fj("IsKey", "true");
                context.Fj("isindexed", "true");
                context.Fj("IsUnique", "true");
            } else {
                context.Fj("IsKey", "false");
            }
            if (StringHelper.A(soatype, "xsd:double")) {
                context.Fj("DataTypeName", "double");
                context.Fj("NumericPrecision", precision);
                context.Fj("NumericScale", scale);
                // Currency fields keep the double's precision and scale, but their DataTypeName is
                // replaced by decimal.
                if ("currency".Equals(type)) {
                    context.Fj("iscurrency", "true");
                    context.Fj("DataTypeName", "decimal");
                }
            } else if (StringHelper.A(soatype, "xsd:boolean")) {
                context.Fj("DataTypeName", "boolean");
            } else if (StringHelper.A(soatype, "xsd:int")) {
                context.Fj("DataTypeName", "int");
                context.Fj("NumericPrecision", digits);
                context.Fj("NumericScale", scale);
            } else if (StringHelper.A(soatype, "xsd:date")) {
                context.Fj("DataTypeName", "date");
            } else if (StringHelper.A(soatype, "xsd:datetime")) {
                context.Fj("DataTypeName", "datetime");
            } else if (StringHelper.A(soatype, "xsd:time")) {
                context.Fj("DataTypeName", "time");
                context.Fj("DataTypeName", "time");
            } else {
                // Any SOAP type not matched above falls back to string. isString then lets a zero
                // length become 2000 further down.
                context.Fj("DataTypeName", "string");
                isString = true;
            }
            // A length and a mask type together apply minimum sizes: ssn or sin at least 11,
            // creditCard at least 19, nino at least 13. For example, a masked ssn with length 9
            // gets ColumnSize 11, while other mask types keep their length.
            if (!DataUtils.sg(str) && !DataUtils.sg(maskType)) {
                int num = DataUtils.Ae(str, 2000);
                if (maskType.Equals("ssn") || maskType.Equals("sin")) {
                    if (num < 11) {
                        num = 11;
                    }
                } else if (maskType.Equals("creditCard")) {
                    if (num < 19) {
                        num = 19;
                    }
                } else if (maskType.Equals("nino")) {
                    if (num < 13) {
                        num = 13;
                    }
                }
                context.Fj("ColumnSize", string.Concat(num));
            } else if ("0".Equals(str)) {
                if ("xsd:base64Binary".Equals(soatype)) {
                    context.Fj("ColumnSize", "7000000");
                } else if (isString) {
                    context.Fj("ColumnSize", "2000");
                }
            } else if (StringHelper.A(type, "picklist")) {
                context.Fj("ColumnSize", string.Concat(255));
            } else {
                context.Fj("ColumnSize", str);
            }
            // IsReadOnly is "false" for updateable fields; otherwise it is derived from the
            // negated createable value. So updateable false with createable true still gives a
            // writable column.
            if (DataUtils.Ar(update, false)) {
                context.Fj("IsReadOnly", "false");
            } else {
                context.Fj("IsReadOnly", DataUtils.sx(!DataUtils.Ar(create, false)));
            }
            context.Fj("IsCreateable", create);
            context.xI();
        }

        public string GetOperationName() {
            string text = null;
            return text;
        }

        /// <summary>
        /// Passed to MakeUniqueName for each field of this one describe call.
        /// </summary>
        private readonly ObjectList<string> usedColumnNames = new ObjectList<string>();
    }
}
