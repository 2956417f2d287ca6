namespace rys250J
{
    /// <summary>
    /// Provides a factory service for creating SAP provider services.
    /// </summary>
    internal class iSS {
        
        /// <summary>
        /// The table which stores map of operations
        /// </summary>
        public static rkB<System.String,System.Type> I;
        
        /// <summary>
        /// Set to null in the static constructor and not assigned anywhere else in this class.
        /// </summary>
        public static rkB<System.String,System.Type> T;
        
        /// <summary>
        /// The table which stores map of default attributes.
        /// </summary>
        public static rit C;
        
        /// <summary>
        /// The innermost Qko gets null as its inner provider, Qkj wraps it, and ct is always the
        /// outermost layer returned.
        /// </summary>
        public static tc V(YL config, rii mode) {
            tc baseProvider;
            Qkj filterProvider;
            rLV replicateProvider;
            ct provider;
            tc result;
            // Mode rii.Q inserts rLV between Qkj and ct, giving ct(rLV(Qkj(Qko))); any other mode
            // gives ct(Qkj(Qko)).
            if ((mode == rii.Q)) {
                baseProvider = new Qko(config, null);
                filterProvider = new Qkj(config, baseProvider);
                replicateProvider = new rLV(config, filterProvider);
                provider = new ct(config, replicateProvider);
                result = provider;
            }
            else {
                baseProvider = new Qko(config, null);
                filterProvider = new Qkj(config, baseProvider);
                provider = new ct(config, filterProvider);
                result = provider;
            }
            return result;
        }
        
        static iSS() {
            iSS.I = new rkB<System.String,System.Type>();
            iSS.T = null;
            iSS.C = new rit();
            iSS.C.T(rij.ValueConverter, QSk.Y);
            // Two .NET custom formats: a full timestamp with a literal T and seven
            // fractional-second digits, then a date-only form.
            iSS.C.T(rij.DateTimeFormats, new System.String[] {
                        "yyyy-MM-dd\'T\'HH:mm:ss.fffffff",
                        "yyyy-MM-dd"});
            iSS.C.T(rij.QuoteIdentifiers, false);
            iSS.C.T(rij.SchemaScripts, new System.String[] {
                        "CreateTableSchema.RSB",
                        "CreateQuerySchema.RSB",
                        "CreateFunctionSchema.RSB"});
            iSS.C.T(rij.SupportedAggregates, new System.String[] {
                        "COUNT"});
            // The result handler is given as a Type, not an instance.
            iSS.C.T(rij.ResultHandlerType, typeof(icX));
            iSS.C.T(rij.HostProperties, new System.String[] {
                        "Host",
                        "GatewayHost"});
            iSS.C.T(rij.ReplicateDateTimeColumns, new System.String[] {
                        "ReplicateDateTimeColumn"});
            iSS.C.T(rij.IncrementalCheckColumns, new System.String[] {
                        "ReplicateDateTimeColumn"});
            iSS.C.T(rij.SupportsReplication, true);
            iSS.C.T(rij.SupportsTransactions, true);
            iSS.C.T(rij.SqlDialect, cm.bot);
            // Each entry joins two names with '=', e.g. SAPDataType paired with NativeType; the
            // table and column maps below use the same form.
            iSS.C.T(rij.ParameterAttributeMap, new System.String[] {
                        "SAPParameterType=ParameterType",
                        "SAPDataType=NativeType",
                        "SAPParameterStructInfo=StructInfo"});
            iSS.C.T(rij.CacheMetadata, true);
            iSS.C.T(rij.BinaryFormat, "HEXTEXT");
            iSS.C.T(rij.UseServerSideFiltering, true);
            iSS.C.T(rij.TableAttributeMap, new System.String[] {
                        "SAPTableType=saptabletype",
                        "SAPTableClass=tableClass"});
            iSS.C.T(rij.ColumnAttributeMap, new System.String[] {
                        "SAPDataType=datatype",
                        "SAPColLength=leng"});
            // Keys are upper-case dotted operation names; all but COREOPS.CREATESCHEMA share one
            // prefix, and each maps to the type registered for that operation.
            iSS.I.e("MELMETRO.SAPADOOPS.CREATEFUNCTIONSCHEMA", typeof(iUr));
            iSS.I.e("MELMETRO.SAPADOOPS.CREATEQUERYSCHEMA", typeof(iUi));
            iSS.I.e("MELMETRO.SAPADOOPS.CREATESCHEMA", typeof(iUe));
            iSS.I.e("MELMETRO.SAPADOOPS.EXECUTEFUNCTION", typeof(iUh));
            iSS.I.e("MELMETRO.SAPADOOPS.EXECUTEOPERATION", typeof(iUX));
            iSS.I.e("MELMETRO.SAPADOOPS.EXECUTEQUERY", typeof(iUP));
            iSS.I.e("MELMETRO.SAPADOOPS.RFCGETTABLE", typeof(iUV));
            iSS.I.e("MELMETRO.SAPADOOPS.LISTVIEWS", typeof(iUA));
            iSS.I.e("MELMETRO.SAPADOOPS.LISTCOLUMNS", typeof(iUg));
            iSS.I.e("MELMETRO.SAPADOOPS.RETRIEVEDATA", typeof(icB));
            iSS.I.e("MELMETRO.SAPADOOPS.LISTPROCEDURES", typeof(iUW));
            iSS.I.e("MELMETRO.SAPADOOPS.LISTPROCEDUREPARAMETERS", typeof(iUY));
            iSS.I.e("MELMETRO.SAPADOOPS.GETDELETED", typeof(iUt));
            iSS.I.e("COREOPS.CREATESCHEMA", typeof(Sd));
            iSS.I.e("MELMETRO.SAPADOOPS.TRANSACTION", typeof(icd));
            iSS.I.e("MELMETRO.SAPADOOPS.PUSHIDOC", typeof(iUS));
            iSS.I.e("MELMETRO.SAPADOOPS.CLEARCACHE", typeof(iSc));
        }
    }
}
